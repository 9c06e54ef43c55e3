/*
 * Produces a reproducible stream of numbers from a 64-bit seed. next() advances the state and
 * mixes it into an output, and value and both Range overloads build on next(). Reset rewinds to
 * the seed, and each use can be reported to a DailyMissionController for logging.
 */
using UnityEngine;

// Seeded generator (SplitMix64): the same seed gives the same sequence on every machine.
public class PRNG {
    public string name;
    readonly bool logUses;
    ulong initialSeed;
    ulong state;
    static DailyMissionController missionLog;
    static int missionLogFrame = -1;

    public PRNG (bool logUses, ulong seed, string name) {
        this.logUses = logUses;
        this.name = name;
        Reset(seed);
    }

    /// <summary>
    /// A null seed keeps the last seed, so Reset(null) replays the sequence from its start.
    /// </summary>
    public void Reset (ulong? seed) {
        if (seed.HasValue) {
            initialSeed = seed.Value;
        }
        state = initialSeed;
    }

    ulong next () {
        // The log receives the state from before this step, together with the output.
        ulong before = state;
        state += 0x9E3779B97F4A7C15UL;
        ulong z = state;
        z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
        z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
        z ^= z >> 31;
        if (logUses) {
            logUse(before, z);
        }
        return z;
    }

    void logUse (ulong seed, ulong result) {
        // While no controller is cached, the scene is searched at most once per frame.
        if (missionLog == null && missionLogFrame != Time.frameCount) {
            missionLogFrame = Time.frameCount;
            missionLog = Object.FindObjectOfType<DailyMissionController>();
        }
        if (missionLog != null && missionLog.logPRNGdata) {
            missionLog.LogPRNGUse(this, seed, result);
        }
    }

    public float value {
        // The top 24 bits divided by 2^24 give a float in [0, 1).
        get { return (next() >> 40) / 16777216f; }
    }

    public float Range (float min, float max) {
        return min + (max - min) * value;
    }

    public int Range (int min, int maxExclusive) {
        if (maxExclusive <= min) {
            return min;
        }
        // The span is computed in long so that extremes such as int.MinValue to int.MaxValue do
        // not overflow. For example, Range(3, 7) gives 3 plus next() mod 4, so a result from 3 to
        // 6.
        ulong span = (ulong)((long)maxExclusive - min);
        return (int)(min + (long)(next() % span));
    }
}
