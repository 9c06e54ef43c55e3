using UnityEngine;
using System;

public class SwapPooledGameObjectAtTime : MonoBehaviour
{
    public ParticleSystem enableBeforeDate;
    public ParticleSystem enableAfterDate;

    public int day = 1;
    public int month = 11;
    public int year = 2015;

    void OnEnable()
    {
        CheckTime();
    }

    void CheckTime()
    {
#if UNITY_EDITOR
        return;
#endif
        DateTime maxDate = new DateTime(year, month, day);
        DateTime currentDate = System.DateTime.Now;

        //check if we're still before the date
        TimeSpan ts = maxDate - currentDate;

        double totalMinutes = ts.TotalMinutes;

        bool isEnabled = (totalMinutes > 0);
        SetEnabled(isEnabled);
    }

    void SetEnabled(bool isEnabled)
    {
        enableBeforeDate.gameObject.SetActive(isEnabled);
        enableAfterDate.gameObject.SetActive(!isEnabled);
    }
}
