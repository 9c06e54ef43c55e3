/*
 * On each activation, compares the local clock with midnight of the configured year, month and
 * day. The first list stays active only while that moment is still ahead; the second list is
 * active only once it has been reached.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EnableGameObjectAtTime : MonoBehaviour
{
    public List<GameObject> enableBeforeDate;
    public List<GameObject> enableAfterDate;

    public int day = 1;
    public int month = 11;
    public int year = 2015;

    void OnEnable()
    {
        CheckTime();
    }

    void CheckTime()
    {
        DateTime maxDate = new DateTime(year, month, day);
        DateTime currentDate = System.DateTime.Now;

        //check if we're still before the date
        TimeSpan ts = maxDate - currentDate;

        double totalMinutes = ts.TotalMinutes;

        // This is strictly positive only before the date, so from the exact moment onward the
        // after-date list is the active one.
        bool isEnabled = (totalMinutes > 0);
        SetEnabled(isEnabled);
    }

    void SetEnabled(bool isEnabled)
    {
        for (int i = 0; i < enableBeforeDate.Count; ++i)
        {
            enableBeforeDate[i].SetActive(isEnabled);
        }

        for (int i = 0; i < enableAfterDate.Count; i++)
        {
            enableAfterDate[i].SetActive(!isEnabled);
        }
    }
}
