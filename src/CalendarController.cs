/*
 * Tracks which local calendar days the player opened the game on, and whether today's daily reward
 * was collected, as YES/NO flags keyed by year and day of year. Building it registers today and
 * works out the current streak of consecutive days.
 */
using UnityEngine;
using Ellavex;

public class CalendarController
{
    public int daysInARow;

    public CalendarController()
    {
        calculateCalendar();
    }

    void calculateCalendar()
    {
        registerNow();
        calculateDaysInARow();
    }

    /// <summary>
    /// Keys use local day of year, so a new day starts at local midnight, not at UTC midnight.
    /// </summary>
    string dayKey(int year, int day)
    {
        return "registered_" + year + "_" + day;
    }

    string collectedDayKey(int year, int day)
    {
        return "collected_" + year + "_" + day;
    }

    string todayCollectedKey()
    {
        var now = CloudTime.UtcTime().ToLocalTime();
		return collectedDayKey(now.Year, now.DayOfYear);
    }

    public bool hasCollectedTodaysDailyReward()
    {
        string collectedToday = EconomyController.playerStringForKey(todayCollectedKey());
		return collectedToday.parseBool();
    }

	public void collectTodaysDailyReward()
	{
		EconomyController.setPlayerStringForKey(todayCollectedKey(), "YES");
	}

	public void uncollectTodaysDailyReward()
	{
	}

    void registerNow()
    {
		var oNow = CloudTime.UtcTime();
		var now  = oNow.ToLocalTime();
		
		registerDay(now.Year, now.DayOfYear);
    }

    public void registerDayFromNow(int dayOffset)
    {
		var oNow = CloudTime.UtcTime();
		var now  = oNow.ToLocalTime();
		int nowDay = now.DayOfYear;
		int nowYear = now.Year;
		// No wrap to another year: day 200 with offset -3 stores day 197, and day 2 with offset -5
		// stores day -3 in the same year.
		nowDay += dayOffset;
		MDebug.LogPink("" + ("REGISTER FAKEY: " + nowYear + " " + nowDay));
		registerDay(nowYear, nowDay);
        calculateDaysInARow();
    }

    public void clearRecentRegistrations()
    {
		var oNow = CloudTime.UtcTime();
		var now  = oNow.ToLocalTime();

        int nowDay = now.DayOfYear;
        int nowYear = now.Year;

        // Looks at today and the 19 days before it, all under the current year number.
        for (int i = 0; i < 20; i++)
        {

            int theDay = nowDay - i;
            string didRegisterOnDay = EconomyController.playerStringForKey(dayKey(nowYear, theDay));
            if (didRegisterOnDay.parseBool())
            {
                EconomyController.setPlayerStringForKey(dayKey(nowYear, theDay), "NO");
            }
        }
        calculateDaysInARow();
    }

    void registerDay(int year, int day)
    {
        EconomyController.setPlayerStringForKey(dayKey(year, day), "YES");
    }

    /// <summary>
    /// Counts backward from today until a day has no registration. Example: registered on day 1 and
    /// on day 365 of a non-leap previous year gives 2.
    /// </summary>
    void calculateDaysInARow()
    {
		var oNow = CloudTime.UtcTime();
		var now  = oNow.ToLocalTime();
        int theYear = now.Year;
        int theDay = now.DayOfYear;
        bool didRegisterOnThisDay = didRegisterOnDay(theYear, theDay);

        daysInARow = 0;
        while (didRegisterOnThisDay)
        {
            daysInARow++;

            theDay--;
            // Going back past day 1 moves to the last day of the previous year: 366 in a leap
            // year, otherwise 365.
            if (theDay <= 0)
            {
                theYear--;
                theDay = 366;
                didRegisterOnThisDay = didRegisterOnDay(theYear, theDay);
                if (!System.DateTime.IsLeapYear(theYear))
                {
                    //a year that is not a leap year has no 366th day
                    theDay = 365;
                }
            }
            didRegisterOnThisDay = didRegisterOnDay(theYear, theDay);
        }
    }

    bool didRegisterOnDay(int year, int day)
    {
        bool registered = EconomyController.playerStringForKey(dayKey(year, day)).parseBool();
        return registered;
    }
}
