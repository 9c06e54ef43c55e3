/*
 * Hands out seeded PRNG instances by string key, so random sequences can be reproduced. Keys are
 * hashed with StringUlongHash into a cache. A new generator is seeded with its key's hash, unless
 * the key is the default or is listed in keysToDefaultToUnknownSeed, in which case it gets a
 * random seed. The Initialize methods reseed a cached generator from a hash of the date (with key
 * and extra strings), from the key alone, or from Unity's random. A separate defaultRandom
 * generator backs value and range.
 */
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine;

public class DeterministicController : MonoBehaviour
{
    static DeterministicController sharedInstance = null;
    /// <summary>
    /// Looked up once with FindObjectOfType and cached; logs an error and returns null when none
    /// exists.
    /// </summary>
    public static DeterministicController instance { get {
            if(sharedInstance == null)
            {
                sharedInstance = FindObjectOfType<DeterministicController>();
                if(sharedInstance == null)
                {
                    MDebug.LogError("Could not locate a DeterministicController object. You have to have exactly one DeterministicController in the scene.");
                    return null;
                }
            }
            return sharedInstance;
        }
    }

    /// <summary>
    /// Kept outside the generators dictionary, so RandomForKey("default") returns a different
    /// instance from this one.
    /// </summary>
    PRNG _defaultRandom;
    
    internal string defaultPRNGKey = "default";
    public List<string> keysToDefaultToUnknownSeed = new List<string>();
    /// <summary>
    /// Indexed by key hash, so two keys with the same hash share one generator.
    /// </summary>
    private Dictionary<ulong, PRNG> generators = new Dictionary<ulong, PRNG>();

    public PRNG defaultRandom
    {
        get
        {
            if(_defaultRandom == null)
            {
                _defaultRandom = new PRNG(true, randomUnknownSeed, defaultPRNGKey); 
            }
            return _defaultRandom;
        }
    }
    
    void bootstrap()
    {
    }

    public float value
    {
        get
        {
            return defaultRandom.value;
        }
    }
    
    public float range(float min, float max)
    {
        return defaultRandom.Range(min, max);
    }
    
    public int range(int min, int max)
    {
        return defaultRandom.Range(min, max);
    }

    private static ulong randomUnknownSeed
    {
        get
        {
            // Product of two ints in [0, int.MaxValue); the maximum, about 4.6e18, fits in a
            // ulong, and a zero from either draw gives seed 0.
            return (ulong)UnityEngine.Random.Range(0, int.MaxValue) * (ulong)UnityEngine.Random.Range(0, int.MaxValue);
        }
    }
    
    /// <summary>
    /// Builds a zero-padded date string, year as 4 digits and month and day as 2 (month 3 becomes
    /// "03"), then the key, then each extra value preceded by a tab.
    /// </summary>
    private static string ConcatValues(int year, int month, int day, string key, string[] extraValues)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(year.ToString("D4"));
	    sb.Append(month.ToString("D2"));
        sb.Append(day.ToString("D2"));
        sb.Append(key);
        for(int i = 0; i < extraValues.Length; i++)
        {
            sb.Append('\t');
            sb.Append(extraValues[i]);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Leaves out the key, so callers with the same date and extras get the same seed whatever key
    /// they use.
    /// </summary>
    private static string ConcatValues(int year, int month, int day, string[] extraValues)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(year.ToString("D4"));
        sb.Append(month.ToString("D2"));
        sb.Append(day.ToString("D2"));
        for(int i = 0; i < extraValues.Length; i++)
        {
            sb.Append('\t');
            sb.Append(extraValues[i]);
        }
        return sb.ToString();
    }

    public PRNG RandomForKey(string key)
    {
        ulong hashKey = StringUlongHash(key);
        PRNG value = null;
        if(generators.ContainsKey(hashKey))
        {
            value = generators[hashKey];
        }
        else
        {
            ulong seed = hashKey;
            // Default and listed keys get a random seed on creation only; a cached generator keeps
            // its earlier seed.
            if(key == defaultPRNGKey || keysToDefaultToUnknownSeed.Contains(key))
            {
                seed = randomUnknownSeed;
            }
            value = new PRNG(true,seed, key);
            generators[hashKey] = value;
        }
        return value;
    }

    //both of these will return series of random *unknown* values. InitializeDefaultRandomWithFixedSeed will use the
    //same starting seed to ensure that they're "identical" between plays
    public PRNG InitializeRandomForKeyWithDate(string key, System.DateTime date, bool unique = true, params string[] extraValues)
    {
        PRNG value = RandomForKey(key);
        // unique decides whether the key is part of the hashed string.
        string concattedValues = (unique? ConcatValues(date.Year, date.Month, date.Day, key,extraValues) : ConcatValues(date.Year, date.Month, date.Day, extraValues));
        SingletonMono<DailyMissionController>.instance.LogPRNGHashString(concattedValues);
        // Reseeds the shared cached instance, so every holder of this key's PRNG sees the
        // restarted sequence.
        value.Reset(new ulong?(StringUlongHash(concattedValues)));
        return value;
    }
    public PRNG InitializeRandomForKeyWithUnknownSeed(string key)
    {
        PRNG value = RandomForKey(key);
        value.Reset(new ulong?(randomUnknownSeed));
        return value;
    }

    public PRNG InitializeRandomForKeyWithFixedSeed(string key)
    {
        PRNG value = RandomForKey(key);
        value.Reset(new ulong?(StringUlongHash(key)));
        return value;
    }

    public void InitializeDefaultRandomWithDate(System.DateTime date, params string[] extraValues)
    {
        // Always hashes defaultPRNGKey into the string, so it behaves like the unique form of
        // InitializeRandomForKeyWithDate.
        defaultRandom.Reset(new ulong?(StringUlongHash(ConcatValues(date.Year,date.Month,date.Day,defaultPRNGKey, extraValues))));
    }
    public void InitializeDefaultRandomWithUnknownSeed()
    {
        defaultRandom.Reset(new ulong?(randomUnknownSeed));
    }


    public static ulong StringUlongHash(string value)
    {
        // For each character, the shift is ((num + i + code) & 7) + 3, a value from 3 to 10, and
        // num2 becomes ((num2 << shift) + num2) XOR code, wrapping on overflow. For "a" (code 97)
        // at i 0: (3 + 0 + 97) & 7 = 4, so the shift is 7. An empty string returns the starting
        // constant.
        int num = 3;
        ulong num2 = 109846532057091UL;
        for (int i = 0; i < value.Length; i++)
        {
            num = ((num + i + (int)value[i]) & 7) + 3;
            num2 = ((num2 << num) + num2 ^ (ulong)value[i]);
        }
        return num2;
    }
}
