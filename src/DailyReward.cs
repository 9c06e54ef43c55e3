/*
 * Describes one daily reward and works out its coin payout. Coins come either from a fixed amount
 * or from a loot-table range with a fixed-seed draw, and off PC they are scaled by a shared
 * multiplier and rounded up to a multiple of 5.
 */
using UnityEngine;

public class DailyReward
{
	public int dayIndex;
	public int coinAmount;
	public bool isMystery = false;
	public string mysteryID;

    /// <summary>
    /// Static, so the multiplier is looked up once and then shared by all rewards.
    /// </summary>
    static float? dailyRewardMultiplier;

	public int tweakedCoinAmount(string seed)
	{
        if (EnvironmentController.isPCversion())
        {
            return coinAmountFromRange(seed);
        }
        if (dailyRewardMultiplier.HasValue == false)
        {
            float cached = EconomyController.playerFloatForKey("daily_reward_multiplier", 0.5f);
            // The saved player value (0.5 by default) is used as the fallback, and the result is
            // saved for the next run.
            dailyRewardMultiplier = RemoteSettings.GetFloat("daily_reward_multiplier", cached);
            EconomyController.setPlayerFloatForKey("daily_reward_multiplier", dailyRewardMultiplier.Value);
        }
        float mulCoin = coinAmountFromRange(seed) * dailyRewardMultiplier.Value;
		// Rounds up to a multiple of 5: 23 coins times 0.5 is 11.5, then 2.3, rounded up to 3,
		// times 5 gives 15.
		return Mathf.CeilToInt(mulCoin/5.0f)*5;
	}

	int coinAmountFromRange(string seed)
	{
		int coins = this.coinAmount;
		// Days up to 12 pay coinAmount exactly; later days draw from a range unless the ID is
		// override_coins.
		if (dayIndex > 12) {
            if (mysteryID == "override_coins")
            {
                return this.coinAmount;
            }
            string dropKey = "daily_rewars_loot_drop" + seed;
            string coinMakeKey = "daily_reward_coins" + seed;
            // Fixed seeds per seeded key make the same seed give the same payout each time it is
            // computed.
            var prng1 = DeterministicController.instance.InitializeRandomForKeyWithFixedSeed(coinMakeKey);
            var prng2 = DeterministicController.instance.InitializeRandomForKeyWithFixedSeed(dropKey);
            string value = LootDropTableController.instance.dropLoot("daily_gift_range", dropKey);
            // Expects "low-high", e.g. "10-20", with x2 + 1 passed as the upper bound.
            string[] valuepair = value.Split('-');
            int x1 = int.Parse(valuepair[0]);
            int x2 = int.Parse(valuepair[1]);
            coins = prng1.Range(x1, x2 + 1);
            //clean up
            DeterministicController.instance.InitializeRandomForKeyWithUnknownSeed(dropKey);
            DeterministicController.instance.InitializeRandomForKeyWithUnknownSeed(coinMakeKey);
        }
		return coins;
	}
}
