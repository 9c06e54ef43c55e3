/*
 * Keeps the joined segments as one comma-separated string under segc in the player's storage. A
 * segment is added only once, and joining is reported. Every report carries the full saved segment
 * string. Reports are dropped when analytics is absent, not bootstrapped, or switched off.
 */
using System.Collections.Generic;

// Player segments for analytics: the segments a player joined are saved under "segc" (synced to the
// cloud) and each segment or behaviour is reported as an analytics event.
public static class SegmentController {
    const string segmentsKey = "segc";

    /// <summary>
    /// Trims each name and skips blank entries, so an empty string gives an empty list.
    /// </summary>
    static List<string> savedSegments () {
        string saved = EconomyController.playerStringForKey(segmentsKey, string.Empty);
        List<string> segments = new List<string>();
        foreach (string segment in saved.Split(',')) {
            if (segment.Trim().Length > 0) {
                segments.Add(segment.Trim());
            }
        }
        return segments;
    }

    public static void setPlayerInSegment (PlayerSegment segment) {
        List<string> segments = savedSegments();
        // Joining a segment twice does nothing and reports nothing.
        if (segments.Contains(segment.ToString())) {
            return;
        }
        segments.Add(segment.ToString());
        EconomyController.setPlayerStringForKey(segmentsKey, string.Join(",", segments));
        MDebug.LogPurple("[SEGMENT] player joined segment " + segment);
        report("playerJoinedSegment", "segment", segment.ToString());
    }

    static void report (string eventName, string key = null, object value = null) {
        ShootySkiesAnalyticsController analytics = ShootySkiesAnalyticsController.instance;
        if (analytics == null || !analytics.bootstrapCompleted || !analytics.sendAnalytics) {
            return;
        }
        Dictionary<string, object> data = new Dictionary<string, object>();
        // Read after the save in setPlayerInSegment, so the join event already lists the new
        // segment.
        data["segments"] = EconomyController.playerStringForKey(segmentsKey, string.Empty);
        if (key != null) {
            data[key] = value;
        }
        analytics.logEvent(eventName, data);
    }

    public static void achievedNewHighscore (int score) {
        report("segmentNewHighscore", "score", score);
    }

    public static void openedAchievementScreen () {
        report("segmentOpenedAchievementScreen");
    }

    public static void achievementWasClaimed () {
        report("segmentAchievementWasClaimed");
    }

    public static void openedGoldenTicketScreen () {
        report("segmentOpenedGoldenTicketScreen");
    }

    public static void purchasedGoldenTicketPack () {
        report("segmentPurchasedGoldenTicketPack");
    }

    public static void rentedBoostWithCoins () {
        report("segmentRentedBoostWithCoins");
    }

    public static void watchedBoostAd () {
        report("segmentWatchedBoostAd");
    }

    public static void watchedContinueAd () {
        report("segmentWatchedContinueAd");
    }

    public static void watchedDailyMissionsContinueAd () {
        report("segmentWatchedDailyMissionsContinueAd");
    }

    public static void watchedEarnCoinsAd () {
        report("segmentWatchedEarnCoinsAd");
    }

    public static void completedDailyMission () {
        report("segmentCompletedDailyMission");
    }
}
