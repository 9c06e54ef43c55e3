/*
 * Drives per-pilot progression. When TurnVerticalProgressionOn is set, bootstrap subscribes
 * handlers that award XP to the current character for boss kills, rare enemy kills and high
 * scores. Other handlers rebuild the active ability list from the character's three slots on
 * restart and switch abilities and wingcat sidekicks on at first input. Other game code queries
 * that list for whether an ability is on and for its summed magnitude. The class also draws random
 * key sets without repeats for terrains, ships and abilities, and loads per-level XP requirements
 * from environment config once bootstrap completes.
 */
using System.Collections.Generic;
using System.Globalization;
using Assets.Code.UI.Panels;
using UnityEngine;

public class VerticalProgressionController : SingletonMono<VerticalProgressionController> {
    public const string releaseKey = "VerticalProgression";
    public List<ScriptableObject> abilities;

    /// <summary>
    /// When unchecked, bootstrap subscribes nothing, so no XP handler, setupAbilities,
    /// activateAbilities or setupLevelConfig is triggered by notifications here.
    /// </summary>
    [Header("Debug options")] [Tooltip("Until VP has shipped, this should always be unchecked on committing")]
    public bool TurnVerticalProgressionOn;

    [Header("Lists for Generating pre-rolled Choices")]
    public List<string> terrainIds;

    public List<string> shipIds;
    public List<string> abilityKeys;
    public List<string> pilotSpecificAbilityKeys;

    [Header("Numbers for Generating pre-rolled Choices")]
    public int pilotsToGenerateFor = 1;
    public int terrainKeysToGenerate;
    public int shipKeysToGenerate;
    public int abilityKeysToGenerate;

    const string xpShorthandKey = "XP_SHORTHAND";

    /// <summary>
    /// setupLevelConfig reads requirements for levels 0 through numberLevels, six entries in all.
    /// </summary>
    const int numberLevels = 5;

    [Header("In Game")] public List<PilotAbility> activeAbilities;

    /// <summary>
    /// Last positive boss-kill multiplier, reused when the config gives none for the current kill
    /// count; it starts at 1 and nothing in this class resets it.
    /// </summary>
    private float previousBossKillMultiplier = 1f;

    [Header("UI")]
    [Tooltip("Time in seconds for the level progress banner to show")]
    public float bannerDisplayTime;

    /// <summary>
    /// Entry n holds the levelRequirement_n config value; xpRequirement reads it as the XP for
    /// level n.
    /// </summary>
    [HideInInspector] public List<int> levelConfig;

    /// <summary>
    /// Set by storeWingcatReference only for a wingcat whose id matches an active sidekick ability.
    /// </summary>
    public GameObject wingcatReference;

    private void bootstrap() {
        if (TurnVerticalProgressionOn) {
            NotificationServer.instance.addObserver(gameObject, "BossWasKilled", addXPBossKilled);
            NotificationServer.instance.addObserver(gameObject, "EnemyDidDieNotification", addXPRareEnemyKilled);
            NotificationServer.instance.addObserver(gameObject, "PlayerDidGetHighScoreNotification", addXPHighScore);

            NotificationServer.instance.addObserver(gameObject, "GameShouldRestartNotification", setupAbilities);
            NotificationServer.instance.addObserver(gameObject, "FirstPlayerInputNotification", activateAbilities);
            NotificationServer.instance.addObserver(gameObject, "AvailableWingcatSlotNotification", activateWingcats);

            NotificationServer.instance.addObserver(gameObject, "BootstrapDidCompleteNotification", setupLevelConfig);
        }
    }

    public static bool showVerticalProgressionThisRelease() {
        var verticalProgressionReleaseNumber = EnvironmentController.floatForKey(releaseKey);
        // float.Parse throws if the major release string is not a number in the invariant culture's
        // format.
        var currentRelease = float.Parse(ConfigurationController.majorReleaseVersion(), CultureInfo.InvariantCulture);

        // Compares the app's major release against the VerticalProgression value, e.g. release 3.2
        // against 3.0 gives true and 2.9 gives false.
        if (currentRelease >= verticalProgressionReleaseNumber) return true;

        return false;
    }

    #region Ability Helpers

    /// <summary>
    /// Runs on GameShouldRestartNotification: turns off targeting for the old list, then builds a
    /// fresh list from the current character's three slots. With no character info the list stays
    /// empty. A key repeated across slots adds its ability twice, doubling its stacked magnitude.
    /// </summary>
    public void setupAbilities() {
        clearAbilities();

        activeAbilities = new List<PilotAbility>();

        var currentCharacter = GameController.instance.currentCharacterKey;
        var characterInfo = SpecialCharacterController.instance.getCharacterInfo(currentCharacter);
        if (characterInfo == null) return;
        var theAbilityOne = characterInfo.abilitySlotOne;
        var theAbilityTwo = characterInfo.abilitySlotTwo;
        var theAbilityThree = characterInfo.abilitySlotThree;

        addAbilityToActiveList(theAbilityOne);
        addAbilityToActiveList(theAbilityTwo);
        addAbilityToActiveList(theAbilityThree);
    }

    public void clearAbilities() {
        // Must run before Clear, because deactivateAbilities reads the list to learn whether
        // targeting is on.
        deactivateAbilities();
        activeAbilities.Clear();
    }

    public bool isAbilityActive(AbilityType type) {
        if (activeAbilities == null) return false;
        // During a daily mission every ability reads as inactive here; the stacked magnitude
        // methods below do not make this check.
        if (SingletonMono<DailyMissionController>.instance.currentDailyMission != null) return false;

        for (var i = 0; i < activeAbilities.Count; i++)
            if (type == activeAbilities[i].type)
                return true;

        return false;
    }

    /// <summary>
    /// Sums the magnitudes of every active entry of that type, e.g. entries of 0.1 and 0.15 give
    /// 0.25; returns 0 when none match.
    /// </summary>
    public float stackedMagnitudeForActiveAbility(AbilityType ability) {
        var stackedMagnitude = 0f;

        for (var i = 0; i < activeAbilities.Count; i++)
            if (ability == activeAbilities[i].type)
                stackedMagnitude += activeAbilities[i].magnitude;

        return stackedMagnitude;
    }

    /// <summary>
    /// Same sum, counting only entries whose usesThisPilotAndWeapon accepts the given pilot and
    /// weapon.
    /// </summary>
    public float stackedMagnitudeForActiveAbilityWithConditions(AbilityType ability, string characterID,
        string weaponId) {
        var stackedMagnitude = 0f;

        for (var i = 0; i < activeAbilities.Count; i++)
            if (ability == activeAbilities[i].type && activeAbilities[i].usesThisPilotAndWeapon(characterID, weaponId))
                stackedMagnitude += activeAbilities[i].magnitude;
        return stackedMagnitude;
    }

    #endregion

    #region Cosmetic Choice stuff

    /// <summary>
    /// Empty keys and keys with no matching ability asset are skipped silently.
    /// </summary>
    private void addAbilityToActiveList(string key) {
        if (!string.IsNullOrEmpty(key)) {
            var addMeToTheList = getAbilityByKey(key);
            if (addMeToTheList != null)
                activeAbilities.Add(addMeToTheList);
        }
    }

    #endregion

    #region turning abilities on and off. Specifically targeting computer, turn it on and off with panels

    /// <summary>
    /// Runs on FirstPlayerInputNotification, so abilities take effect only once the player starts.
    /// </summary>
    private void activateAbilities() {
        activateWingcats();

        if (isAbilityActive(AbilityType.TargetingComputer)) EnemyInfoController.instance.activateTargetingSequence();
    }

    private void activateWingcats() {
        // Posts one StartSpecificWingcatNotification per sidekick entry with its powerup id; this
        // also runs when a wingcat slot becomes available.
        for (var i = 0; i < activeAbilities.Count; i++)
            if (activeAbilities[i].type == AbilityType.ChibiSidekick)
                NotificationServer.instance.postNotification("StartSpecificWingcatNotification",
                    activeAbilities[i].wingcatPowerupId);
    }

    public void storeWingcatReference(string wingcatId, GameObject wingCat) {
        for (var i = 0; i < activeAbilities.Count; i++)
            if (activeAbilities[i].type == AbilityType.ChibiSidekick
                && activeAbilities[i].wingcatPowerupId == wingcatId) wingcatReference = wingCat;
    }

    public bool isWingcatActive(string wingcatId) {
        for (var i = 0; i < activeAbilities.Count; i++)
            if (activeAbilities[i].type == AbilityType.ChibiSidekick
                && activeAbilities[i].wingcatPowerupId == wingcatId) return true;

        return false;
    }

    private void deactivateAbilities() { if (isAbilityActive(AbilityType.TargetingComputer)) EnemyInfoController.instance.endTargetingSequence(); }

    #endregion

    #region Ability Configuration

    /// <summary>
    /// Matches the ScriptableObject asset name exactly and returns the first match; a matching
    /// entry that is not a PilotAbility makes the cast throw.
    /// </summary>
    public PilotAbility getAbilityByKey(string key) {
        for (var i = 0; i < abilities.Count; i++)
            if (key == abilities[i].name)
                return (PilotAbility)abilities[i];
        return null;
    }

    #endregion

    #region Level Gen Persistent state

    public List<string> rerollAlternateTerrains(int numberToReturn) {
        var keys = SpecialCharacterController.instance.allTerrainKeys;
        return reRollFromList(numberToReturn, keys);
    }

    public List<string> rerollAlternateShips(int numberToReturn) {
        var keys = SpecialCharacterController.instance.allShipKeys;
        return reRollFromList(numberToReturn, keys);
    }

    public List<string> rerollAlternateAbilities(int numberToReturn, string characterID) {
        // Copied so that adding pilot-specific keys never changes abilityKeys itself.
        var keys = abilityKeys != null ? new List<string>(abilityKeys) : new List<string>();
        for (var i = 0; i < pilotSpecificAbilityKeys.Count; i++) {
            var ability = getAbilityByKey(pilotSpecificAbilityKeys[i]);
            if (ability == null) continue;
            // Pilot-specific keys are offered only when their ability accepts this character;
            // unknown keys are skipped.
            if (ability.usesThisPilot(characterID)) keys.Add(pilotSpecificAbilityKeys[i]);
        }

        return reRollFromList(numberToReturn, keys);
    }

    /// <summary>
    /// Builds one comma-joined pick per pilot; numberOfTerrains is the count per string whatever
    /// the list holds, e.g. two pilots with two picks from a, b, c might give c,a and b,c.
    /// </summary>
    public List<string> rollListOfKeysForPilots(int numberOfPilots, int numberOfTerrains,
        List<string> keysToPickFrom) {
        var list = new List<string>();
        for (var i = 0; i < numberOfPilots; i++) {
            var newString = reRollFromListInOneString(numberOfTerrains, keysToPickFrom);
            list.Add(newString);
        }

        return list;
    }

    private string reRollFromListInOneString(int numberToReturn, List<string> keysToPickFrom) {
        var newString = string.Empty;

        var keys = reRollFromList(numberToReturn, keysToPickFrom);

        for (var i = 0; i < keys.Count; i++) {
            newString += keys[i];
            // Commas go only between keys, so one key gives no comma and an empty pick gives an
            // empty string.
            if (i != keys.Count - 1) newString += ",";
        }

        return newString;
    }

    /// <summary>
    /// Draws without replacement from a copy, so the caller's list is untouched and no key repeats.
    /// Asking for 5 from 3 keys returns all 3 in random order; asking for 0 or less returns an
    /// empty list.
    /// </summary>
    private List<string> reRollFromList(int numberToReturn, List<string> keysToPickFrom) {
        var list = new List<string>();
        var copyOfOriginalList = new List<string>(keysToPickFrom);

        for (var i = 0; i < numberToReturn; i++) {
            if (copyOfOriginalList.Count <= 0) break;
            // Integer Random.Range excludes the upper bound, so the index always falls inside the
            // shrinking copy.
            var randomIndex = Random.Range(0, copyOfOriginalList.Count);
            list.Add(copyOfOriginalList[randomIndex]);

            copyOfOriginalList.RemoveAt(randomIndex);
        }

        return list;
    }

    #endregion

    #region making XP for you

    private void addXPBossKilled() {
        var currentCharacter = GameController.instance.currentCharacterKey;
        var characterInfo = SpecialCharacterController.instance.getCharacterInfo(currentCharacter);

        // kill bosses and get streaks back
        var bossMm = EnvironmentController.floatForKey("multiplierBossesKilled_" +
                                                       (EconomyController.instance.bossesKilledThisRound + 1));

        // The key suffix is the round's boss kill count plus one, e.g. 2 kills reads
        // multiplierBossesKilled_3; a value of 0 or less falls back to the last positive
        // multiplier.
        if (bossMm > 0) {
            // good streak; use it
            previousBossKillMultiplier = bossMm;
        } else {
            // missed a kill; penalize
            bossMm = previousBossKillMultiplier;
        }

        // Truncated to int: xpDefeatBoss 75 times 1.25 is 93.75, awarded as 93.
        var bossMinusMod = (int)(EnvironmentController.intForKey("xpDefeatBoss") * bossMm);

        if (characterInfo != null) {
            showLevelProgress();
            characterInfo.addXP(bossMinusMod);

            var textConf = GetComponent<FloatyUITextConfig>();
            var anXP = new FloatyUIText(Color.white, string.Empty);

            if (textConf != null) anXP.textColour = textConf.floatyTextColour;

            // The floating text shows the award scaled by the difficulty's experience multiplier
            // and truncated again, while addXP receives the unscaled amount.
            anXP.textToFloat = "+" + (int)(bossMinusMod * DifficultyController.instance.experienceMultiplier())
                               + LocalizationController.stringForKey(xpShorthandKey);

            NotificationServer.instance.postNotification("FloatSomeNumbers", anXP);
        }
        else { MDebug.LogWarning("[VerticalProgressionController] Tried to add xpDefeatBoss to the current pilot but it was null"); }
         
    }

    private void addXPHighScore() {
        var minHighScoreThreshold = EnvironmentController.intForKey("minHighScoreForUINotification");
        // Scores below minHighScoreForUINotification earn nothing and log nothing.
        if (EconomyController.playerScore() >= minHighScoreThreshold) {
            var currentCharacter = GameController.instance.currentCharacterKey;
            var characterInfo = SpecialCharacterController.instance.getCharacterInfo(currentCharacter);

            var xpMmmm = EnvironmentController.intForKey("xpGetHighScore");
            if (characterInfo != null) {
                // xpGetHighScore is a percentage of the score: 2 on a score of 12345 gives 246.9,
                // rounded to 247.
                var floatX = EconomyController.playerScore() * (xpMmmm / 100f);
                var xpFloat = Mathf.RoundToInt(floatX);
                showLevelProgress();
                characterInfo.addXP(xpFloat);
            }
            else { MDebug.LogWarning("[VerticalProgressionController] Tried to add xpGetHighScore to the current pilot but it was null"); }
             
        }
    }

    /// <summary>
    /// Only a kill whose notification object is an EnemyController tagged rare in its enemy info
    /// earns xpDefeatRareEnemy; unlike the boss award, it does not show the level progress banner.
    /// </summary>
    private void addXPRareEnemyKilled(object note) {
        var currentCharacter = GameController.instance.currentCharacterKey;
        var characterInfo = SpecialCharacterController.instance.getCharacterInfo(currentCharacter);

        var xpForRareEnemy = EnvironmentController.intForKey("xpDefeatRareEnemy");

        if (characterInfo != null) {
            var theEnemy = note as EnemyController;
            if (theEnemy == null) //This happens if the enemy exploded because OOB or killed themselves, not by player bullets
                                  //		(something else sends EnemyDidDieNotification)
                return;
            var infoForEnemy = EnemyInfoController.instance.infoForEnemy(theEnemy.enemyID);

            if (infoForEnemy.matchesTag("rare")) {
                characterInfo.addXP(xpForRareEnemy);

                var textConf = GetComponent<FloatyUITextConfig>();
                var anXP = new FloatyUIText(Color.white, string.Empty);

                if (textConf != null) anXP.textColour = textConf.floatyTextColour;

                anXP.textToFloat = "+" + (int)(xpForRareEnemy * DifficultyController.instance.experienceMultiplier())
                                   + LocalizationController.stringForKey(xpShorthandKey);

                NotificationServer.instance.postNotification("FloatSomeNumbers", anXP);
            }
        }
        else { MDebug.LogWarning("[VerticalProgressionController] Tried to add xpDefeatRareEnemy to the current pilot but it was null"); }
         
    }

    /// <summary>
    /// Credits the given character, not necessarily the one being played, and floats the raw amount
    /// with no difficulty scaling.
    /// </summary>
    public void addXPDuplicatePrize(string characterID) {
        var characterInfo = SpecialCharacterController.instance.getCharacterInfo(characterID);

        var xpDuplicate = EnvironmentController.intForKey("xpPrizeMachineDuplicate");

        if (characterInfo != null) {
            showLevelProgress();
            characterInfo.addXP(xpDuplicate, false);

            var textConf = GetComponent<FloatyUITextConfig>();
            var anXP = new FloatyUIText(Color.white, string.Empty);

            if (textConf != null) anXP.textColour = textConf.floatyTextColour;

            anXP.textToFloat = "+" + xpDuplicate + LocalizationController.stringForKey(xpShorthandKey);

            NotificationServer.instance.postNotification("FloatSomeNumbers", anXP);
        }
        else { MDebug.LogWarning("[VerticalProgressionController] Tried to add xpPrizeMachineDuplicate to the current pilot but it was null"); }
         
    }

    /// <summary>
    /// Appends levelRequirement_0 through levelRequirement_5 in order; runs on
    /// BootstrapDidCompleteNotification.
    /// </summary>
    private void setupLevelConfig() {
        for (var i = 0; i <= numberLevels; i++) {
            var requirement = EnvironmentController.intForKey("levelRequirement_" + i);
            levelConfig.Add(requirement);
        }
    }

    /// <summary>
    /// Returns the XP for the level after currentLevel, e.g. level 2 reads entry 3. From the last
    /// configured level upward, or before the config loads, it returns 0.
    /// </summary>
    public int xpRequirement(int currentLevel) {
        if (currentLevel < levelConfig.Count - 1) return levelConfig[currentLevel + 1];

        return 0;
    }

    #endregion

    #region UI

    /// <summary>
    /// Shows the banner and schedules its hide after bannerDisplayTime on GameController, so each
    /// award schedules its own hide.
    /// </summary>
    public void showLevelProgress() {
        GameController.instance.showPanelWithName("LevelProgressBanner", 0.5f);

        AnimationHelper.playAfterDelay(GameController.instance, bannerDisplayTime,
            () => { GameController.instance.hidePanelWithName("LevelProgressBanner"); });
    }

    /// <summary>
    /// Same pattern as the banner, with a fixed 2.5 second display.
    /// </summary>
    public void showLevelUp() {
        GameController.instance.showPanelWithName("LevelUpLozenge", 0.5f);

        AnimationHelper.playAfterDelay(GameController.instance, 2.5f,
            () => { GameController.instance.hidePanelWithName("LevelUpLozenge"); });
    }

    #endregion

    public bool shouldLevelUp() {
        var currentCharacter = GameController.instance.currentCharacterKey;
        var characterInfo = SpecialCharacterController.instance.getCharacterInfo(currentCharacter);

        // Also true just after a level-up, so callers still see it while recentlyLevelledUp holds.
        if (characterInfo != null) return characterInfo.shouldLevelUp() || characterInfo.recentlyLevelledUp();
         
        return false;
    }
}
