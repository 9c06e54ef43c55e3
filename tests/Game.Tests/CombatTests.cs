using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The desktop tutorial intro, shooting, missiles, enemy waves, camera shake,
// ball mode, continuing with coins and the hangar screen.
public class CombatTests
{

    // On the desktop build the tutorial first shows the input intro; its button (pressed by Return) starts the tutorial round, where
    // the Fire key fires the main gun; in the pause menu Return presses Resume.
    [Fact]
    public void OnTheDesktopTheTutorialInputIntroButtonStartsTheTutorialRound()
    {
        var game = Play.Start(Fresh.Engine(), "--desktop");
        game.Run("frames 300");
        string intro = game.ShowScreen();
        game.Run("key Return");
        game.Run("frames 120");
        string round = game.ShowScreen();
        Assert.Contains("button: dismiss button", Play.Panel(intro, "TutorialInputIntroPanel"));
        Assert.Contains("text: Hold \uFB02 to fire\n", Play.Panel(intro, "TutorialInputIntroPanel"));   // the fire button's glyph (mouse)
        Assert.DoesNotContain("button: PauseButton", intro);
        Assert.Null(Play.Panel(round, "TutorialInputIntroPanel"));
        Assert.Contains("button: PauseButton", Play.Panel(round, "PauseButtonPanel"));
        game.Run("hold Space");
        game.Run("wait 0.5");
        Assert.True(Shots() > 0, "the Fire key fires");
        foreach (string line in "release Space\nclick PauseButton\nframes 30\nkey Return\nkey Return\nframes 30".Split('\n')) game.Run(line);
        Assert.Null(Play.Panel(game.ShowScreen(), "PausedGamePanel"));   // Return presses the pause menu's focused Resume
    }

    static int Shots()
    {
        int n = 0;
        foreach (var b in Object.FindObjectsOfType<Bullet>()) if (b.name.StartsWith("PlayerBullet")) n++;
        return n;
    }

    // With the finger down the guns fire, bullets kill enemies and the kills raise the score shown;
    // the boost a daily reward gives and a pick-up the craft flies into add their guns.
    [Fact]
    public void ShootingEnemiesRaisesTheScoreShown()
    {
        string dir = Play.PastTutorial();
        string core = Path.Combine(dir, "core.dmp");   // the daily reward's seventh day, a mystery: on seed 3 it draws the Missiles boost
        File.WriteAllText(core, File.ReadAllText(core).Replace("}}", ",\"dailyrewardsunlocked\":\"6\"}}"));
        var game = Play.Start(dir, "--seed", "3");
        foreach (string line in "frames 600\nclick DailyRewardButton\nframes 30\nclick ClaimButton\nframes 300".Split('\n')) game.Run(line);
        Assert.Contains("text: Missiles\n", Play.Panel(game.ShowScreen(), "UnlockDisplayButtons"));
        game.Run("click PlayButton");   // equips the boost and goes back to the hangar
        game.Run("frames 120");
        game.Run("click PlayButton");
        game.Run("wait 1");
        Assert.Equal(0, Shots());
        var player = Object.FindObjectOfType<PlayerController>();
        Assert.True((player.transform.position - GameObject.FindGameObjectWithTag("bonusHome").transform.position).magnitude < 0.01f, "at its play spot");
        game.Run("touch 0.5 0.3");
        game.Run("wait 0.5");
        Assert.True(Shots() > 0, "the guns fire");
        int missiles = 0;
        for (int i = 0; i < 60 && missiles == 0; i++, game.Frames(1)) missiles = Object.FindObjectsOfType<BulletTomCruze>().Length;
        Assert.True(missiles > 0, "the boost fires its missiles");
        // A pick-up drops from the top; flown under it, the craft collects its double gun.
        GameObject pickup = null;
        for (int i = 0; i < 1200 && pickup == null; i++, game.Frames(1)) pickup = GameObject.Find("item_double_guns");
        game.Run("drag " + Camera.main.WorldToViewportPoint(new Vector3(pickup.transform.position.x, 1f, player.transform.position.z)).x + " 0.3");
        game.Run("wait 2");
        Assert.Contains(player.gunBattery.firingSequence, slot => slot.mainGun.name.StartsWith("weapon_double_guns"));
        Assert.True(EconomyController.playerKills() > 0, "kills");
        Assert.Contains("text: " + EconomyController.playerScore() + "\n", Play.Panel(game.ShowScreen(), "ScorePanel"));
        // The landscape cockpit counts the kills and fills its quest bar as waves are cleared.
        for (int i = 0; i < 20 && PlaylistController.instance.questProgress == 0; i++) game.Run("wait 1");
        var cockpit = Object.FindObjectOfType<Cockpit>();
        Assert.Equal(EconomyController.playerKills().ToString(), cockpit.killCountText.text);
        Assert.True(cockpit.questProgressThermometer.fillAmount > 0f, "quest bar");
        // The boss, kept under the craft's guns until they bring it down, takes its health banner with it.
        player.godMode = true;   // as the debug menu's god mode: the craft lives until the boss comes
        EnemyController boss = null;
        for (int i = 0; i < 3600 && boss == null; i++, game.Frames(1))
            boss = System.Array.Find(Object.FindObjectsOfType<EnemyController>(), e => !e.killed && e.isBoss);
        for (int i = 0; i < 60 && !boss.killed; i++, game.Frames(10))
            game.Run("drag " + Camera.main.WorldToViewportPoint(new Vector3(boss.transform.position.x, 1f, player.transform.position.z)).x + " 0.3");
        Assert.Equal(0f, boss.health);
        game.Run("wait 2");
        Assert.Null(Play.Panel(game.ShowScreen(), "BossHealthBanner"));
        // Shown at the first input, the round's score rises to what the kills made once the round ends in a high score.
        Assert.Equal("0", cockpit.highScoreText.text);
        game.Run("click PauseButton");
        game.Run("frames 30");
        game.Run("click EndGameButton");
        for (int i = 0; i < 15 && cockpit.highScoreText.text == "0"; i++) game.Run("wait 1");
        int score = int.Parse(cockpit.highScoreText.text);
        Assert.True(score >= 10, "score " + score);
        Assert.Equal(EconomyController.playerScore(), score);
    }

    static int Missiles()
    {
        int n = 0;
        foreach (var b in Object.FindObjectsOfType<Bullet>()) if (b.name.StartsWith("MissileBullet")) n++;
        return n;
    }

    // A lifted finger charges the missile gun; the next press fires the fan, sized by the charge.
    [Fact]
    public void LiftingTheFingerChargesMissilesThatTheNextPressFires()
    {
        var game = Play.Start(Play.PastTutorial());
        game.Run("frames 600");
        game.Run("click PlayButton");
        game.Run("touch 0.5 0.3");
        game.Run("wait 1");
        Assert.Equal(0, Missiles());
        Vector3 rest = Camera.main.transform.position;
        game.Run("lift");   // too short a charge: no missiles, and the camera back at rest
        game.Run("wait 1");
        game.Run("touch 0.5 0.3");
        Assert.Equal(rest, Camera.main.transform.position);
        game.Run("lift");
        game.Run("wait 2.5");
        Assert.Equal(0, Missiles());
        game.Run("touch 0.5 0.3");
        game.Run("frames 30");
        Assert.True(Missiles() >= 4, "missiles " + Missiles());
    }

    // During a round the ground scrolls towards the craft; blocks that pass behind it are removed and new ones
    // are laid ahead, so the terrain never runs out. The space dog's terrain shows the space backdrop.
    [Fact]
    public void TheGroundScrollsAndItsBlocksAreRecycledAhead()
    {
        string dir = Play.PastTutorial(), core = System.IO.Path.Combine(dir, "core.dmp");
        System.IO.File.WriteAllText(core, System.IO.File.ReadAllText(core).Replace("\"character selected\":\"goodguy_cat_shooty\"",
            "\"character selected\":\"goodguy_space_dog\",\"goodguy_space_dogunlocked\":\"YES\""));
        var game = Play.Start(dir);
        game.Run("frames 600");
        game.Run("click PlayButton");
        game.Run("wait 1");
        Assert.True(Object.FindObjectOfType<SpecialTerrainSpace>().spaceBackground.gameObject.activeInHierarchy);
        var terrain = Object.FindObjectOfType<TerrainMachine>();
        Assert.NotEmpty(terrain.terrainBlocks);
        // Each row: a left, a centre and a right tile, each with a building on its feature spot.
        Assert.Equal(3, System.Linq.Enumerable.Count(System.Linq.Enumerable.Distinct(terrain.terrainBlocks.ConvertAll(b => b.transform.position.x))));
        Assert.All(terrain.terrainBlocks, b => Assert.Equal(1, b.GetComponentInChildren<TerrainFeatureSpawn>().transform.childCount));
        Transform block = terrain.mostForwardTransform();
        float z = block.position.z;
        game.Run("wait 1");
        Assert.True(block.position.z < z - 2f, "scrolls: " + z + " -> " + block.position.z);
        game.Run("wait 12");
        float behind = terrain.lowerTilePosition.position.z - terrain.gridSize;
        foreach (var b in terrain.terrainBlocks)
            Assert.True(b.transform.position.z > behind - 5f, "a block left behind at " + b.transform.position.z);
        Assert.True(terrain.mostForwardTransform().position.z >= terrain.upperTilePosition.position.z - terrain.zSpacing,
            "ground ahead: " + terrain.mostForwardTransform().position.z);
    }

    // Enemy waves spawn and fly in, fire at the idle craft, wear down its shield and health and kill it.
    [Fact]
    public void EnemyWavesFireOnTheCraftUntilItDies()
    {
        var game = Play.Start(Play.PastTutorial());
        game.Run("frames 600");
        game.Run("click PlayButton");
        var player = Object.FindObjectOfType<PlayerController>();
        var health = player.GetComponent<Health>();
        int enemies = 0, enemyBullets = 0;
        float lowestShield = health.shield;
        for (int i = 0; i < 60 && !player.isDead; i++)
        {
            game.Run("wait 0.5");
            int onScreen = 0;
            foreach (var e in Object.FindObjectsOfType<EnemyController>())
            {
                Vector3 v = Camera.main.WorldToViewportPoint(e.transform.position);
                if (!e.killed && v.x > 0f && v.x < 1f && v.y > 0f && v.y < 1f) onScreen++;
            }
            enemies = System.Math.Max(enemies, onScreen);
            foreach (var b in Object.FindObjectsOfType<Bullet>()) if (!EnemyController.isPlayerBullet(b)) enemyBullets++;
            if (!player.isDead) lowestShield = System.Math.Min(lowestShield, health.shield);
        }
        Assert.True(enemies >= 2, "enemies on screen " + enemies);
        Assert.True(enemyBullets > 0, "enemy bullets");
        Assert.True(lowestShield < health.maxShield, "shield " + lowestShield);
        Assert.True(player.isDead);
        Assert.True(health.health <= 0f, "health " + health.health);
    }

    // A hit on the craft (finger held, so no missile-charge shake) shakes the camera.
    [Fact]
    public void AHitOnTheCraftShakesTheCamera()
    {
        var game = Play.Start(Play.PastTutorial());
        game.Run("frames 600");
        game.Run("click PlayButton");
        game.Run("touch 0.5 0.3");
        game.Run("wait 1");
        var health = Object.FindObjectOfType<PlayerController>().GetComponent<Health>();
        var cam = Camera.main.transform;
        Vector3 rest = cam.position;
        float before = 0f, shake = 0f;
        int frames = 0;
        for (; frames < 1800; frames++)
        {
            game.Frames(1);
            if (health.shield < health.maxShield) break;
            before = System.Math.Max(before, (cam.position - rest).magnitude);
        }
        Assert.True(frames < 1800, "never hit");
        for (int i = 0; i < 10; i++)
        {
            shake = System.Math.Max(shake, (cam.position - rest).magnitude);
            game.Frames(1);
        }
        Assert.True(before < 0.01f, "still before the hit " + before);
        Assert.True(shake > 0.05f, "shake " + shake);
    }

    // Ball mode is off at first (no ball panels in a round); the options' toggle switches it on, and the
    // next round shows the ball and its score panels.
    [Fact]
    public void TheBallModeToggleSwitchesTheBallPanelsOn()
    {
        string data = Play.PastTutorial();
        string off = Play.Run(data, "frames 600\nclick PlayButton\nwait 3\nscreen");
        Assert.Contains("button: PauseButton", off);
        Assert.Null(Play.Panel(off, "BallModeScorePanel"));
        Assert.Null(Play.Panel(off, "BouncingBallController"));

        string[] screens = Play.Run(data, "frames 600\nclick options\nframes 60\nclick BallModeOffButton\nframes 10\nscreen\n" +
            "click backbutton\nframes 60\nclick PlayButton\nwait 3\nscreen\nprefs").Split("[Player]");
        Assert.Contains("button: BallModeOnButton", Play.Panel(screens[0], "OptionsPanel"));
        Assert.NotNull(Play.Panel(screens[1], "BallModeScorePanel"));
        Assert.NotNull(Play.Panel(screens[1], "BallModeHighScorePanel"));
        Assert.NotNull(Play.Panel(screens[1], "BouncingBallController"));
        Assert.Contains("BallMode\t1", screens[2]);
    }

    // A round ended from the pause menu offers the continue; continuing with coins takes score x 0.5 coins and
    // play resumes, unpaused, the craft invulnerable for a while.
    [Fact]
    public void ContinuingWithCoinsTakesThePriceAndResumesPlayInvulnerable()
    {
        var game = Play.Start(Play.PastTutorial());
        game.Run("frames 600");
        game.Run("click PlayButton");
        EconomyController.incrementWallet(500);
        EconomyController.incrementCurrentScore(120);
        var player = Object.FindObjectOfType<PlayerController>();
        game.Run("wait 2");
        game.Run("click PauseButton");   // the round ended from the pause menu
        Assert.Equal("", game.Run("click EndGameButton"));
        string screen = game.ShowScreen();
        for (int i = 0; i < 60 && Play.Panel(screen, "ContinueBannerCoins") == null; i++)
        {
            game.Run("wait 0.5");
            screen = game.ShowScreen();
        }
        Assert.True(player.isDead);
        int wallet = EconomyController.playerWallet();
        int price = int.Parse(Regex.Match(Play.Panel(screen, "ContinueBannerCoins"), @"text: (\d+)\n").Groups[1].Value);
        Assert.Equal((int)System.Math.Round(EconomyController.playerScore() * 0.5), price);
        game.Run("click ContinueWithCoinsButton");
        game.Run("wait 1");
        Assert.Equal(wallet - price, EconomyController.playerWallet());
        Assert.False(player.isDead);
        Assert.True(player.unbreakable);
        Assert.False(GameController.instance.gameIsPaused);
        string after = game.ShowScreen();
        Assert.Null(Play.Panel(after, "ContinueBanner"));
        Assert.Contains("button: PauseButton", after);
        game.Run("wait 5");
        Assert.False(player.unbreakable);
    }

    // The hangar shows the pilot and its buttons; the pilot button opens the pilot carousel and the prize
    // machine button the prize machine.
    [Fact]
    public void TheHangarShowsThePilotAndItsButtons()
    {
        string[] screens = Play.Run(Play.PastTutorial(),
            "frames 600\nclick backbutton\nframes 60\nscreen\nclick PilotButton\nframes 60\nscreen\n" +
            "click backbutton\nframes 60\nclick CoinMachineButton\nframes 60\nscreen").Split("[Player]");
        Assert.Contains("pilot: goodguy_cat_shooty", screens[1]);
        Assert.Contains("button: PlayButton", Play.Panel(screens[0], "FitoutBottomButtons"));
        Assert.Contains("button: CoinMachineButton", Play.Panel(screens[0], "FitoutBottomButtons"));
        Assert.Contains("button: PilotButton", Play.Panel(screens[0], "FitoutMiddleButtons"));
        string top = Play.Panel(screens[0], "FitoutTopButtons");
        Assert.Contains("button: options", top);
        Assert.Contains("button: scoresactive", top);
        Assert.Contains("button: AchievementsOSButton", top);
        Assert.Contains("button: CarouselNav", Play.Panel(screens[1], "CharacterSelectButtons"));
        Assert.Null(Play.Panel(screens[1], "FitoutBottomButtons"));
        Assert.Contains("button: BuyPrizeButton", Play.Panel(screens[2], "PrizeButtons"));
    }
}
