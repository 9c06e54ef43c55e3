/*
 * Builds small scenes from single components on fresh engine state and checks the rules they keep.
 * These are hits and shield regrowth, death notifications, notifications to inactive objects, and
 * panels shown and hidden by name. They also cover date-seeded randomness, config-driven
 * visibility and weighted daily gift amounts. Each test calls Fresh.Engine first and then
 * Fresh.Frames so the components' start and update code has run before the test acts.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Rules the jobs rest on, run through the first commit's own classes on the engine stand-in.
public class RuleTests
{
    [Fact]
    public void HitTakesShieldThenHealthAndTheShieldRegrowsAfterItsDelay()
    {
        Fresh.Engine();
        var health = new GameObject("craft").AddComponent<Health>();
        // Shield 2 and health 3, so hits empty the shield first.
        health.maxShield = 2; health.shield = 2; health.maxHealth = 3; health.health = 3;
        health.shieldGenerateAnim = new GameObject("pulse").AddComponent<BBPulsate>();
        // One frame so the component has started before the first hit.
        Fresh.Frames(1);

        health.takeHit(1);
        Assert.Equal(1f, health.shield);
        Assert.Equal(3f, health.health);
        // A hit of 2 against 1 shield left: 1 is taken by the shield and the other 1 spills over,
        // dropping health from 3 to 2.
        health.takeHit(2);
        Assert.Equal(0f, health.shield);
        Assert.Equal(2f, health.health);

        Fresh.Frames(50);   // still inside the regen delay
        Assert.Equal(0f, health.shield);
        // After 250 frames in all, the shield is back at its maximum of 2 and stops there.
        Fresh.Frames(200);  // delay, then one point a second up to the maximum
        Assert.Equal(2f, health.shield);
    }

    [Fact]
    public void AKillingHitPostsEnemyDidDie()
    {
        Fresh.Engine();
        new GameObject("enemies").AddComponent<EnemyInfoController>();
        var enemy = new GameObject("enemy");
        enemy.AddComponent<EnemyController>();
        var health = enemy.AddComponent<Health>();
        var observer = new GameObject("observer");
        var dead = new List<object>();
        NotificationServer.instance.addObserver(observer, "EnemyDidDieNotification", (object note) => dead.Add(note));
        Fresh.Frames(1);

        // A hit equal to TotalHealth is enough to kill.
        health.takeHit(health.TotalHealth);

        Assert.Single(dead);
        // The note is the enemy's EnemyController itself, so observers get the enemy from it.
        Assert.Same(enemy.GetComponent<EnemyController>(), dead[0]);
    }

    [Fact]
    public void AHiddenCloudStillHearsItsShowNotification()
    {
        Fresh.Engine();
        var cloud = new GameObject("cloud").AddComponent<Cloud>();
        Fresh.Frames(1);
        // Deactivated only after its first frame, so it has already registered.
        cloud.gameObject.SetActive(false);

        NotificationServer.instance.postNotification("CloudsShouldShowNotification");

        // The inactive cloud still receives the post and activates itself.
        Assert.True(cloud.gameObject.activeSelf);
    }

    [Fact]
    public void PanelCancelledOnThisPlatformStaysHiddenWhenShownByName()
    {
        Fresh.Engine();
        var helper = new GameObject("Panels").AddComponent<PanelHelper>();
        var panel = new GameObject("DesktopOnlyPanel");
        panel.transform.SetParent(helper.transform);
        panel.AddComponent<PanelMover>();
        // Only windowsPlayer is set, and the run is on the default mobile platform, so the panel
        // is cancelled.
        panel.AddComponent<ActivateOnPlatforms>().windowsPlayer = true;
        var shown = new GameObject("CoinsPanel");
        shown.transform.SetParent(helper.transform);
        shown.AddComponent<PanelMover>();
        helper.bootstrap();
        Fresh.Frames(1);

        // Names are matched regardless of case: lower case here, camel case next and upper case
        // further down.
        helper.moveInPanelWithName("desktoponlypanel", 0);
        helper.moveInPanelWithName("coinsPanel", 0);
        Fresh.Frames(60);

        // A cancelled panel never becomes active and doesn't count as showing.
        Assert.False(panel.activeInHierarchy);
        Assert.False(helper.panelIsShowing("DesktopOnlyPanel"));
        Assert.True(helper.panelIsShowing("CoinsPanel"));
        helper.moveOutPanelWithName("COINSPANEL");   // hidden by a name in another case too
        Fresh.Frames(60);
        Assert.False(helper.panelIsShowing("CoinsPanel"));
    }

    [Fact]
    public void TheSameDateGivesTheSameDailySequence()
    {
        Fresh.Engine();
        new GameObject("missions").AddComponent<DailyMissionController>();
        var deterministic = new GameObject("deterministic").AddComponent<DeterministicController>();
        var day = new System.DateTime(2026, 12, 13);

        // The same key and day give generators whose first three draws match, while the next day
        // gives different draws.
        var first = deterministic.InitializeRandomForKeyWithDate("MissionSelection", day);
        var a = new[] { first.Range(0, 1000), first.Range(0, 1000), first.Range(0, 1000) };
        var again = deterministic.InitializeRandomForKeyWithDate("MissionSelection", day);
        var b = new[] { again.Range(0, 1000), again.Range(0, 1000), again.Range(0, 1000) };
        var next = deterministic.InitializeRandomForKeyWithDate("MissionSelection", day.AddDays(1));
        var c = new[] { next.Range(0, 1000), next.Range(0, 1000), next.Range(0, 1000) };

        Assert.Equal(a, b);
        Assert.NotEqual(a, c);
    }

    [Fact]
    public void AConfigValueHidesAPanelsPartWhateverTheCaseOfTheKey()
    {
        Fresh.Engine();
        // The value comes first and the key second, so the key stored is Marketplace.
        EnvironmentController.addEnvironmentValueForKey("Steam", "Marketplace");
        var helper = new GameObject("Panels").AddComponent<PanelHelper>();
        var panel = new GameObject("StorePanel");
        panel.transform.SetParent(helper.transform);
        panel.AddComponent<PanelMover>();
        var badge = new GameObject("NotOnSteamBadge");
        badge.transform.SetParent(panel.transform);
        var rule = badge.AddComponent<SetActiveOnEnvironmentVar>();
        // Key and value differ in case from what is stored, and the badge still hides, so both
        // compare regardless of case. With activeWhenFalse set, a match hides the badge.
        rule.key = "marketplace"; rule.value = "STEAM"; rule.activeWhenFalse = true;
        // Inactive before bootstrap, so moving it in is what shows it.
        panel.SetActive(false);
        helper.bootstrap();
        Fresh.Frames(1);

        helper.moveInPanelWithName("StorePanel", 0);
        Fresh.Frames(30);

        Assert.True(panel.activeInHierarchy);
        Assert.False(badge.activeSelf);
    }

    [Fact]
    public void DailyGiftAmountsFollowTheScriptedTableWeightsAndRepeatForTheSameDay()
    {
        string dir = Fresh.Engine();
        EnvironmentController.addEnvironmentValueForKey("YES", "isPCversion");
        new GameObject("missions").AddComponent<DailyMissionController>();
        new GameObject("deterministic").AddComponent<DeterministicController>();
        var loot = new GameObject("loot").AddComponent<LootDropTableController>();
        Fresh.Frames(1);
        loot.SendMessage("bootstrap");
        File.WriteAllText(Path.Combine(dir, "gifts.txt"),
            "lootTable\tdaily_gift_range\nlootEntry\tdaily_gift_range\t10-10\t1\nlootEntry\tdaily_gift_range\t50-50\t3\n");
        Resources.RootPath = dir;
        // Resources are read from the save folder, and the gifts command loads this file into the
        // loot tables.
        CommandDispatch.run("gifts");

        // The base amount of 5 never appears among the results, because the table sets the amount.
        var reward = new DailyReward { dayIndex = 13, coinAmount = 5 };
        int fifties = 0;
        for (int day = 0; day < 400; day++)
        {
            int coins = reward.tweakedCoinAmount("2026-" + day);
            // The same day string gives the same amount both times.
            Assert.Equal(coins, reward.tweakedCoinAmount("2026-" + day));
            if (coins == 50) fifties++; else Assert.Equal(10, coins);
        }
        // 400 days at three in four expects 300 fifties. The range of 260 to 340 allows about 40
        // either way for chance.
        Assert.InRange(fifties, 260, 340);
    }
}
