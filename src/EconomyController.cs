using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Ellavex;

public class EconomyController : MonoBehaviour {
    public int playerWalletAmount = 0;
    public int playerWalletRoundAmount = 0;

    MightyCurrency _playerGoldenTicket = null;
    public MightyCurrency playerGoldenTicket {
        get {
            if (_playerGoldenTicket == null) {
                _playerGoldenTicket = new MightyCurrency();
            }
            return _playerGoldenTicket;
        }
    }

    //keeping is for legacy purposes only - DO NOT EDIT
    public int playerGoldenTicketAmount = 0;

    public int _playerTopScore = 0;
    public int _playerLastScore = 0;
    public int _playerCurrentScore = 0;
    public int _playerCurrentScoreMax = 0;
    public int _playerTopBallScore = 0;
    public int _playerLastBallScore = 0;
    public int _playerCurrentBallScore = 0;
    public int _playerCurrentBallScoreMax = 0;
    public int _playerKills = 0;
    public int _playerTopKills = 0;
    public int _playerTotalKills = 0;
    public int _playerTotalMysteryBoxesUnlocked = 0;
    public int _playerTotalFreeGifts = 0;
    public int _playerLastGameOverTime = 0;
    public int playerLastGameOverThisSession = 0;

    public int playerTotalDeaths = 0;

    public int bossesKilledThisRound = 0;

    //this is how much player should have BEFORE starting round... so if they are about to go purchase 
    public int soonToBeGiftWalletAmount = 0;

    public bool stateIsDirty = false;
    public bool didGetHighScore = false;

    [HideInInspector]
    public bool billerIsReady = false;

    private IAPWrapper _biller;
    private IAPWrapper biller {
        get {
            if (_biller == null) {
                InstantiateBiller();
            }
            return _biller;
        }
    }
    public Dictionary<string, int> itemCostMap = new Dictionary<string, int>();

   [HideInInspector]
    public List<string> allKeys = new List<string>();
    public bool failPurchaseInEditor = false;
    public float totalPlayTime = 0;
    private int[] scoresPerSession;
    public PersistentStorage stateHolder;
    private bool haveCheckedForLegacyAdRemoval = false;
    public CalendarController daysInARowCalendar;


    private Dictionary<string, iapItemPack> itemPacks = new Dictionary<string, iapItemPack>();
    private Dictionary<string, TimeRange> packTimeLimits = new Dictionary<string, TimeRange>();
    private HashSet<string> allPilotsDLCItems = new HashSet<string>();
    private List<DailyReward> dailyRewards = new List<DailyReward>();
    public string iapSuffix = string.Empty;

    private static EconomyController sharedInstance = null;
    private static bool useTestPrefs = false;
    private static Dictionary<string, string> testPrefsStrings = new Dictionary<string, string>();
    private static Dictionary<string, float> testPrefsFloats = new Dictionary<string, float>();
    private static Dictionary<string, int> testPrefsInts = new Dictionary<string, int>();

    System.Action billerStarted = null;
    bool itemIsBeingBought = false;
    System.Action<string> buyItemFail = null;
    bool unlockOverride = false;

    private string newCloudSaveSystemKey = "PlayerIsOnNewCloudSaveSystem";
    private string newTicketEconomyKey = "goldenTicketsConverted";

    public static EconomyController instance {
        get {
            if (sharedInstance == null) {
                sharedInstance = FindObjectOfType<EconomyController>();
                if (sharedInstance == null) {
                    MDebug.LogError("Could not locate a EconomyController object. You have to have exactly one EconomyController in the scene.", null);
                    return null;
                }
            }

            return sharedInstance;
        }
    }

    private static CharacterSelectionController charSelectController;

    private HashSet<string> playerPurchases = new HashSet<string>();

    public List<string> allStateKeys() {
        if (stateHolder == null) {
            return new List<string>();
        }
        return stateHolder.allKeys();
    }

    public void dumpState(string file) {
        stateHolder.saveToFile(file);
    }

    public void bootstrap() {
        string path = SystemHelper.documentFilePath("core.dmp");
        MDebug.LogGreen("[STORAGE BOOT] look for: " + path);
        stateHolder = new PersistentStorage(path);
        if (Application.platform == RuntimePlatform.Android) {
            mergeSecondarySavePosition();
        }
        loadEconomicState();

        daysInARowCalendar = new CalendarController();

        CommandDispatch.dispatcher.registerFunction("defineIAPPack", defineIAPPack);
        CommandDispatch.dispatcher.registerFunction("setPackTimeRange", setPackTimeRange);
        CommandDispatch.dispatcher.registerFunction("defineIAP", defineIAP);
        CommandDispatch.dispatcher.registerFunction("dailyReward", defineDailyReward);

        NotificationServer.instance.addObserver(gameObject, "GameShouldClearNotification", gameClearNotification);
        NotificationServer.instance.addObserver(gameObject, "EnemyDidDieNotification", enemyDidDie);


        //this forces EnvironmentController to tell us to load the test prefs directory. Used for debugging
        if (EnvironmentController.boolForKey("useTestPrefs")) {
            useTestPrefs = true;
        }

        int charactersPurchased = EconomyController.playerIntForKey("playerCharactersPurchased");
        if (charactersPurchased > 2) {
            setPlayerStringForKey("playerHasPurchasedItem", "YES");
        }

        NotificationServer.instance.addObserver(gameObject, "CloudStoreDidUpdateNotification", checkLegacyAdRemoval);
        NotificationServer.instance.addObserver(gameObject, "CheckForTicketConversion", checkForTicketConversion);

        PlatformSpecificCloudSave.instance.cloudDidUpdateAction = cloudSaveDidChange;
        PlatformSpecificCloudSave.instance.bootstrap();

        ShootySkiesAnalyticsController.instance.logEventAppOpened();
    }

    void checkLegacyAdRemoval () {
        MDebug.LogCarnation("[ECONOMY] Cloud done; checking save for presence of legacy ad removal key...");
        var allKeys = this.allStateKeys();
        if (!allKeys.Contains("legacyadremoval")) {
            MDebug.LogCarnation("[ECONOMY] Legacy ad removal key not present. Setting value based on purchased item");
            var playerHasBeenGood = MathfExtensions.parseBool (playerStringForKey("playerHasPurchasedItem", "NO"));
            setPlayerStringForKey("legacyadremoval", playerHasBeenGood ? "YES" : "NO");
        }
    }

    private void checkForTicketConversion () {
        MDebug.LogCarnation("[ECONOMY] Bootstrap done; checking to see if player needs converting to new ticket economy...");
        //Convert to new ticket system - x100 for existing players, who would have received 100 tickets for purchasing previously.
        string goldenTicketReceivedString = playerStringForKey("hasReceivedFirstTimeTicketsGift");
        bool receivedGoldenTickets = MathfExtensions.parseBool(goldenTicketReceivedString);
        string ticketsConvertedString = playerStringForKey(newTicketEconomyKey);
        bool ticketsConverted = MathfExtensions.parseBool(ticketsConvertedString);

        if (receivedGoldenTickets && !ticketsConverted) {
            int ticketsInWallet = EconomyController.playerGoldenTickets();
            int ticketsOnceConverted = ticketsInWallet * 100;
            int ticketsToAward = ticketsOnceConverted - ticketsInWallet;

            EconomyController.incrementGoldenTickets(ticketsToAward, "goldenTicketsConversion", false);

            //Show ticket acquisition explosion
            showTicketExplosion(ticketsToAward);

            setPlayerStringForKey(newTicketEconomyKey, "true");
        }
    }

    private void showTicketExplosion(int ticketsToAward) {
        var coinExploder = GameObject.FindObjectOfType<BonusCoinExploder>();

        if (coinExploder != null) {
            SingletonMono<GoldenTicketShop>.instance.coinExplodeOverlay.gameObject.SetActive(true);
            SingletonMono<GoldenTicketShop>.instance.coinExplodeOverlay.raycastTarget = true;
            coinExploder.explodeTickets(ticketsToAward,
                () => {
                    SingletonMono<GoldenTicketShop>.instance.coinExplodeOverlay.gameObject.SetActive(false);
                }
            );
            SingletonMono<GoldenTicketShop>.instance.coinExplodeOverlay.texture = coinExploder.displayTexture;
        } else {
            NotificationServer.instance.postNotification("PlayerGoldenTicketsDidChange");
        }
        SoundController.playSoundEvent(SoundEventType.ticketReward);
    }

    public void bootstrapDidComplete () {
        if (!playerHasPurchasedSomething()) {
            var packsKeys = new List<string>(itemPacks.Keys);
            for (int i=0; i<packsKeys.Count; i++) {
                if (itemIsUnlocked(itemPacks[packsKeys[i]].itemPackID)) {
                    setPlayerStringForKey("playerHasPurchasedItem", "YES");
                    return;
                }
            }

            if (itemIsUnlocked(PowerupController.instance.coinDoublerItemID)) {
                setPlayerStringForKey("playerHasPurchasedItem", "YES");
                return;
            }
        }

        var characterKeys = SpecialCharacterController.instance.orderedCharacters;
        for (int i = 0; i < characterKeys.Count; i++) {
            characterKeys[i].loadCustomisations();
        }

        MDebug.LogBlue("[ECONOMY] starting leaderboards..");

        LeaderboardController.instance.bootstrap();
        LeaderboardController.instance.setHighScore(_playerTopScore);
        LeaderboardController.instance.setHighBallScore(_playerTopBallScore);

    }

    public bool economyControllerHasFinishedBooting () {
        return PlatformSpecificCloudSave.instance.cloudHasFinishedBooting();
    }

    public static bool platformSupportsIAPs () {
        if (EnvironmentController.boolForKey("useCoinsForIAPs")) {
            return true;
        }
        switch (EnvironmentController.marketplace()) {
        case EnvironmentMarketplace.amazon:
        case EnvironmentMarketplace.googlePlay:
        case EnvironmentMarketplace.ios:
        case EnvironmentMarketplace.steam:
            return true;
        case EnvironmentMarketplace.itchio:
            return false;
        }
        return true;
    }

    public void InstantiateBiller () {
        MDebug.Log("[ECONOMY] Instantiating biller...");
        //ultimate fallback
        if (EnvironmentController.boolForKey("useCoinsForIAPs")) {
            _biller = new CoinIAPWrapper();
        } else {
            // Unity IAP
            _biller = new UnityIAPWrapper();
        }

        MDebug.Log("[ECONOMY] Created biller: " + _biller.GetType().Name);
    }

    private void mergeSecondarySavePosition () {
        string internalDataPath = AndroidUtils.GetInternalDataPath();
        string fileName = internalDataPath + "/core.dmp";
        string documentFilePath = SystemHelper.documentFilePath("core.dmp");

        if (SystemHelper.stringsMatch(fileName, documentFilePath)) {
            return;
        }

        PersistentStorage secondaryStateHolder = new PersistentStorage(fileName);

        List<string> secondaryKeys = secondaryStateHolder.allKeys();
        for (int i = 0; i < secondaryKeys.Count; i++) {
            string mainKeyValue = stateHolder.stringForKey(secondaryKeys[i]);
            string secondaryKeyValue = secondaryStateHolder.stringForKey(secondaryKeys[i]);

            if (mainKeyValue == null) {
                stateHolder.setString(secondaryKeys[i], secondaryKeyValue);
                continue;
            }

            int mainAsInt = MathfExtensions.parseInt(secondaryKeyValue);
            //int stored as string
            if (mainAsInt != 0) {
                //if secondary is higher - go with that one
                if (mainAsInt > stateHolder.intForKey(secondaryKeys[i])) {
                    stateHolder.setInt(secondaryKeys[i], mainAsInt);
                }
                //not a number - check for bool
            } else {
                if (secondaryKeyValue.ToLower() == "yes" &&
                    mainKeyValue.ToLower() != "yes") {
                    stateHolder.setString(secondaryKeys[i], "YES");
                }
            }
        }
    }

    public void addAllPilotsDLCItem (string itemID) {
        if (allPilotsDLCItems.Contains(itemID))
            return;

        allPilotsDLCItems.Add(itemID);
    }


    public void addIAP (string iapType, string iapID) {
        biller.defineIAP(iapType, iapID);
    }

    public void defineDailyReward (Command theCommand) {
        DailyReward newReward = new DailyReward();
        newReward.dayIndex = theCommand.intForArg(1);
        newReward.coinAmount = theCommand.intForArg(2);
        newReward.isMystery = MathfExtensions.parseBool(theCommand[3]);
        newReward.mysteryID = theCommand[4];

        dailyRewards.Add(newReward);
    }

    public DailyReward rewardForDay (int dayIndex) {

        //Handle repeat reward days of the week.
        int finalIndex = EnvironmentController.intForKey("daily_final_item");
        int repeatStart = EnvironmentController.intForKey("daily_final_item_repeat_start");
        if (dayIndex > finalIndex) {
            var modded = dayIndex % 10;
            dayIndex = repeatStart + modded;
        }

        DailyReward lastReward = null;
        for (int i = 0; i < dailyRewards.Count; i++) {
            if (dayIndex == dailyRewards[i].dayIndex)
                return dailyRewards[i];
            if (dayIndex > dailyRewards[i].dayIndex) {
                lastReward = dailyRewards[i];
                continue;
            }
            //reward is smaller than StreakDay - Return last reward
            return lastReward;
        }
        return lastReward;
    }

    public void defineIAP (Command theCommand) {
        string iapType = "non-consumable";
        string iapID = theCommand[1];

        MDebug.LogOrange("DEFINE IAP" + iapID);
        List<string> itemList = theCommand.slicedArgList(2);
        iapItemPack newItemPack = new iapItemPack(iapID);
        for (int i = 0; i < itemList.Count; i++) {
            newItemPack.addItem(itemList[i]);
        }
        itemPacks[iapID] = newItemPack;

        biller.defineIAP(iapType, iapID);
    }

    public void defineIAPPack (Command theCommand) {
        string iapType = "non-consumable";
        string iapID = theCommand[1];

        MDebug.LogOrange("DEFINE IAP PACK" + iapID);
        List<string> itemList = theCommand.slicedArgList(2);
        iapItemPack newItemPack = new iapItemPack(iapID);
        for (int i = 0; i < itemList.Count; i++) {
            newItemPack.addItem(itemList[i]);
        }
        itemPacks[iapID] = newItemPack;

        biller.defineIAP(iapType, iapID);
    }

    void setPackTimeRange (Command theCommand) {
        DateTime startTime = Convert.ToDateTime(theCommand[2]);
        DateTime endTime = Convert.ToDateTime(theCommand[3]);
        TimeRange newRange = new TimeRange() {
            startTime = startTime,
            endTime = endTime
        };

        packTimeLimits.Add(theCommand[1], newRange);
    }

    public void startBiller (System.Action billerFinishedLoadingAction) {
        this.billerStarted = billerFinishedLoadingAction;
        this.biller.iapInitCompleted = billerDidBoot;
        this.biller.purchaseSuccess = restoreItem;
        this.biller.transactionsAreRestoring = true;
        if (this.biller is UnityIAPWrapper) {
            (this.biller as UnityIAPWrapper).iapIDSuffix = this.iapSuffix;
        }
        this.biller.startIAP();
    }

    private void billerDidBoot (bool success) {
        string goodBad = "good";
        if (!success) {
            goodBad = "bad";
        }
        MDebug.LogBlue("[ECONOMY] biller loaded: " + goodBad);

        if (EnvironmentController.boolForKey("restorePurchasesAtBoot")) {
            restorePurchases(null, null);
        } else {
            this.biller.transactionsAreRestoring = false;
        }

        if (success) {
            billerIsReady = true;
        }

        if (billerStarted != null) {
            billerStarted();
        }

        NotificationServer.instance.postNotification("BillerDidBoot", success);
    }

    public List<string> purchasesList() {
        List<string> returnList = new List<string>();
        foreach (string purchase in playerPurchases) {
            returnList.Add(purchase);
        }
        return returnList;
    }

    public bool haveRestoredPurchasesThisSession {
        get;
        private set;
    }

    public void restorePurchases(System.Action success, System.Action fail) {
        MDebug.Log("[ECONOMY] Restoring purchases");

        //some fake data for testing
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
            if (EnvironmentController.marketplace() != EnvironmentMarketplace.steam) {
                //fake success or failure
                if (UnityEngine.Random.value > 0.5f) {
                    AnimationHelper.playAfterDelay(this, 2.0f, success);
                    this.haveRestoredPurchasesThisSession = true;
                } else {
                    AnimationHelper.playAfterDelay(this, 2.0f, fail);
                }
                return;
            }
        }

        this.biller.purchaseSuccess = restoreItem;

        System.Action successAction = () => {
            this.biller.transactionsAreRestoring = false;
            if (success != null) {
                this.haveRestoredPurchasesThisSession = true;
                success();
            }
        };

        System.Action failAction = () => {
            this.biller.transactionsAreRestoring = false;
            if (fail != null) {
                fail();
            }
        };

        this.biller.transactionsAreRestoring = true;
        this.biller.restorePurchases(successAction, failAction);
    }

    public void restoreItem(string itemID) {
        unlockItem(itemID);
        if (!playerPurchases.Contains(itemID)) {
            playerPurchases.Add(itemID);
        }
    }

    public void inAppPurchase(string itemID, System.Action<string> success, System.Action<string> fail) {
        if (itemIsBeingBought) {
            return;
        }

        this.buyItemFail = fail;
        this.biller.purchaseSuccess = success;
        this.biller.purchaseFail = purchaseWasBad;

        this.biller.startPurchase(itemID);
    }

    private void purchaseWasBad (string characterID) {
        MDebug.Log("PURCHASE BAD!");
        if (buyItemFail != null) {
            buyItemFail(characterID);
        }
    }

    private void purchaseWasCancelled (string characterID) {
        MDebug.Log("PURCHASE CANCELLED!");
        if (buyItemFail != null) {
            buyItemFail(characterID);
        }
    }

    public void gameClearNotification (object note) {
        this._playerCurrentScore = 0;
        this._playerCurrentScoreMax = 0;
        this._playerKills = 0;
        resetBossesKilled();
        this.didGetHighScore = false;

        string characterID = GameController.instance.currentCharacterKey;
        CharacterMeta info = SpecialCharacterController.instance.getCharacterInfo(characterID);
        if (info != null) {
            info.clearRoundXP();
        } else {
            MDebug.LogWarning("[EconomyController] tried to clear the pilot's round XP but the pilot was null");
        }
    }

    public void enemyDidDie (object note) {
        EnemyController theEnemy = note as EnemyController;

        incrementTotalKills(1);
        if (GameController.instance.isInGameMode()) {
            incrementCurrentScore(theEnemy.scoreValue);
        }

        syncTopScore();
    }

    public static decimal priceForItem (string itemID) {
        return instance.biller.localizedPrice(itemID);
    }

    public static string priceStringForItem (string itemID) {
        return instance.biller.localizedPriceString(itemID);
    }

    public static int playerWallet () {
        return instance.playerWalletAmount;
    }

    public static bool goldenTicketsUnlocked {
        get {
            return MathfExtensions.parseBool(playerStringForKey("goldenTicketMachineIsAvailable"));
        }
    }

    public static int playerGoldenTickets () {
        return instance.playerGoldenTicket.Total;
    }

    public static int playerRoundWallet () {
        return instance.playerWalletRoundAmount;
    }

    public static int playerHighScore () {
        return instance._playerTopScore;
    }

    public static int playerHighBallScore () {
        return instance._playerTopBallScore;
    }

    public static bool proZoomActive () {
        int storedInt = UnityEngine.PlayerPrefs.GetInt("ProMode", 0);
        return MathfExtensions.parseBool(storedInt);
    }

    public static bool proModeActive () {
        int promode = 0;
        int storedInt = UnityEngine.PlayerPrefs.GetInt("ProMode", promode);
        return MathfExtensions.parseBool(storedInt);
    }

    public static bool ballModeActive () {
        if (UnityEngine.PlayerPrefs.GetInt("BallMode", 0) == 1) {
            return true;
        }
        string activeBoostID = EconomyController.playerStringForKey("slot item selected");
        if (activeBoostID == "item_mode_ball") {
            return true;
        }
        return false;
    }

    public static int maxBallScore () {
        return instance._playerTopBallScore;
    }

    public static int playerBallScore () {
        return instance._playerCurrentBallScore;
    }

    public static int playerLastBallScore () {
        return instance._playerLastBallScore;
    }

    public static int playerBallScoreMax () {
        return instance._playerTopBallScore;
    }

    public static int playerScore () {
        return instance._playerCurrentScore;
    }

    public static int playerLastScore () {
        return instance._playerLastScore;
    }

    public static int playerScoreMax () {
        return instance._playerCurrentScoreMax;
    }

    public static int playerKills () {
        return instance._playerKills;
    }

    public static int playerTopKills () {
        return instance._playerTopKills;
    }

    public static int playerTotalMysteryBoxes () {
        return instance._playerTotalMysteryBoxesUnlocked;
    }

    public static int playerTotalFreeGifts () {
        return instance._playerTotalFreeGifts;
    }

    public static int playerTotalKills () {
        return instance._playerTotalKills;
    }

    public static int playerDeaths () {
        return instance.playerTotalDeaths;
    }

    public static float totalPlaySeconds () {
        return instance.totalPlayTime;
    }

    public static float incremenTotalPlaySeconds (float time) {
        return instance.totalPlayTime += time;
    }

    public static bool freeGiftAvailable () {
        TimeSpan timeTillGift = timeToNextFreeGift();

        if (timeTillGift.TotalSeconds < 65) {
            return true;
        }

        return false;
    }

    public static int playerTotalDailyRewards () {
        int dailyRewardCount = playerIntForKey("dailyRewardsUnlocked");
        //This is to convert older save states with a daily reward counter.
        //If you have rewards, never run this again. Should not run again if you don't have to.
        if (dailyRewardCount == 0 && instance.daysInARowCalendar != null) {
            dailyRewardCount = instance.daysInARowCalendar.daysInARow;
        }
        return dailyRewardCount;
    }

    public static bool dailyRewardAvailable () {
        TimeSpan timeTillGift = timeToNextDailyReward();

        if (timeTillGift.TotalSeconds < 65) {
            return true;
        }

        return false;
    }

    public static bool showVoteYesPopup () {
        string majorReleaseNumber = ConfigurationController.majorReleaseVersion();
        if (majorReleaseNumber != "2.2") { return false; }

        string hasBeenShown = playerStringForKey("HasShownVoteYesPopup");
        bool wasShown = MathfExtensions.parseBool(hasBeenShown);

        if (wasShown) { return false; }

        return true;
    }

    public static bool latestThingPopupAvailable () {
        if (ConfigurationController.PaxMode) {
            return false;
        }

        if (EnvironmentController.isPCversion()) {
            return false; //never do this on pc
        }

        string hasSeen = playerStringForKey("player_has_seen_questy");
        bool seen = MathfExtensions.parseBool(hasSeen);

        if (seen) {
            return false;
        }

        TimeSpan timeTillShow = timeTillShowingLatestThingPopup();

        if (CloudTime.IsReady()) {
            //check for release date - no promo until it is after release date
            string releaseDateString = EnvironmentController.stringForKey("runes_release_date");
            DateTime releaseDate = Convert.ToDateTime(releaseDateString);
            DateTime utcTime = CloudTime.UtcTime();
            DateTime currentDate = utcTime.ToLocalTime();
            int compareResult = DateTime.Compare(currentDate, releaseDate);
            if (compareResult >= 0) {
                //after
                if (timeTillShow.TotalSeconds < 65) {
                    return true;
                }
            } else {
                Debug.Log("Too early to show popup");
            }

        } else {
            Debug.LogError("No cloud time available, no popup");
        }

        return false;
    }

    public static bool shouldShowStarterPack () {
        TimeSpan timeTillStarterPack = timeTillStarterPackCanBeShown();

        if (CloudTime.IsReady() && timeTillStarterPack.TotalSeconds < 65) {
            return true;
        }

        return false;
    }

    public static bool playOnOtherPlatformPopupAvailable () {
        MDebug.Log("playOnOtherPlatformPopupAvailable()");
        string hasBeenShown = playerStringForKey("player_has_seen_platform_link");
        bool wasShown = MathfExtensions.parseBool(hasBeenShown);

        if (wasShown) { return false; }

        TimeSpan timeTillShow = timeTillShowingOtherPlatformPopup();

        MDebug.Log("play on other platform time to show: " + timeTillShow.TotalSeconds);
        if (timeTillShow.TotalSeconds < 65) {
            return true;
        }

        return false;
    }

    public static bool ifShareWithFriendsAvailable () {
        if (ConfigurationController.PaxMode) {
            return false;
        }

        if (EnvironmentController.isPCversion()) {
            return false; //never did this on pc
        }

        string majorVersion = ConfigurationController.majorVersion();
        string hasShared = playerStringForKey("shared_with_friend" + majorVersion);
        bool shared = MathfExtensions.parseBool(hasShared);
        bool didHighScore = GameController.instance.gotGoodScore;

        if (!shared && didHighScore) {
            return true;
        }

        return false;
    }



    public static bool bonusRoundAvaialble () {
        TimeSpan timeTillBonus = timeToBonusRound();

        if (timeTillBonus.TotalSeconds < 65) {
            return true;
        }

        return false;
    }

    public static TimeSpan timeToTimeString (string timeString, int waitInterval) {
        DateTime lastTime;
        if (!DateTime.TryParse(timeString, out lastTime)) {
            MDebug.LogWarning("Could not parse Time format");
            return new TimeSpan();
        }
        DateTime utcTime = CloudTime.UtcTime();
        DateTime currentTime = utcTime.ToLocalTime();
        TimeSpan timeDifference = currentTime - lastTime;

        return new TimeSpan(0, 0, waitInterval - (int)timeDifference.TotalSeconds);
    }

    public static void dailyRewardDidActivate () {
        MDebug.LogOrange("DAILY DID ACTIVATE");
        DateTime utcTime = CloudTime.UtcTime();
        DateTime cloudTime = utcTime.ToLocalTime();
        setPlayerStringForKey("last daily reward time", cloudTime.ToString());
        incrementPlayerIntForKey("dailyRewardsUnlocked");
        instance.stateIsDirty = true;
    }

    public static int hoursToNextDailyReward () {
        return Mathf.RoundToInt((float)timeToNextDailyReward().TotalHours);
    }

    public static TimeSpan timeToNextDailyReward () {
        string lastGiftTimeString = playerStringForKey("last daily reward time");
        if (lastGiftTimeString == null) { return new TimeSpan(); }

        DateTime lastTime;
        if (!DateTime.TryParse(lastGiftTimeString, out lastTime)) {
            MDebug.LogWarning("Could not parse Time format");
            return new TimeSpan();
        }

        DateTime nextDailyReward = lastTime.AddDays(1);
        int hourOffset = nextDailyReward.Hour;
        var hoursAgo = -1 * hourOffset;
        nextDailyReward = nextDailyReward.AddHours(hoursAgo);
        var gapTime = nextDailyReward - lastTime;
        var gapInSeconds = gapTime.TotalSeconds;

        return timeToTimeString(lastGiftTimeString, (int)gapInSeconds);
    }

    public static TimeSpan timeToNextFreeGift () {
        string lastGiftTimeString = playerStringForKey("last free gift time");
        if (lastGiftTimeString == null) { return new TimeSpan(); }
        var gifts = EconomyController.playerTotalFreeGifts();
        string strInterval = LootDropTableController.instance.dropChunkedLoot("free_gift_interval_seconds", gifts);
        int waitInterval = MathfExtensions.parseInt(strInterval);
        return timeToTimeString(lastGiftTimeString, waitInterval);
    }

    public static TimeSpan timeToBonusRound () {
        string lastGiftTimeString = playerStringForKey("last bonus round time");
        if (lastGiftTimeString == null) { return new TimeSpan(); }

        return timeToTimeString(lastGiftTimeString, EnvironmentController.intForKey("bonus round interval seconds"));
    }

    public static TimeSpan timeTillShowingLatestThingPopup () {
        string lastTimePopupShownString = EconomyController.playerStringForKey("last latest thing popup");
        if (lastTimePopupShownString == null) { return new TimeSpan(); }

        string majorVersion = ConfigurationController.majorVersion();
        int popupDismissedTimes = playerIntForKey("LatestThingDismissed" + majorVersion);
        int intervalToshow = 0;
        int oneDay = 86400;

        if (popupDismissedTimes < 3) {
            intervalToshow = oneDay;
        } else if (popupDismissedTimes < 5) {
            intervalToshow = oneDay * 3;
        } else {
            intervalToshow = oneDay * 5;
            setPlayerStringForKey("LatestThingStopShowing" + majorVersion, "YES");
        }

        return timeToTimeString(lastTimePopupShownString, intervalToshow);
    }

    public static TimeSpan timeTillStarterPackCanBeShown () {
        string lastTimeShownString = EconomyController.playerStringForKey("StarterPackLastTimeShown");
        if (lastTimeShownString == null) { return new TimeSpan(); }

        int timesShown = playerIntForKey("TimesStarterPackShown");
        int intervalToshow = 0;
        int oneDay = 86400;

        if (timesShown < 1) {
            return new TimeSpan();
        } else if (timesShown < 2) {
            intervalToshow = oneDay * 2;
        } else if (timesShown < 3) {
            intervalToshow = oneDay * 4;
        } else if (timesShown < 4) {
            intervalToshow = oneDay * 7;
        } else {
            setPlayerStringForKey("StarterPackStopShowing", "YES");
        }

        return timeToTimeString(lastTimeShownString, intervalToshow);
    }

    public static TimeSpan timeTillShowingOtherPlatformPopup () {
        string lastTimePopupShownString = EconomyController.playerStringForKey("last other platform popup");
        if (lastTimePopupShownString == null) { return new TimeSpan(); }

        int popupDismissedTimes = playerIntForKey("OtherPlatformDismissed" + ConfigurationController.majorVersion());
        int intervalToshow = 0;
        int oneDay = 86400;

        if (popupDismissedTimes < 3) {
            intervalToshow = oneDay; // 1 day delay
        } else if (popupDismissedTimes < 5) {
            intervalToshow = oneDay * 3; // 3 day delay
        } else {
            intervalToshow = oneDay * 5; // 5 day delay
            setPlayerStringForKey("OtherPlatformStopShowing", "YES");
        }

        return timeToTimeString(lastTimePopupShownString, intervalToshow);
    }

    public static TimeSpan timeToLimitedLock (string itemID) {
        string timeString = playerStringForKey(limitedUnlockKey(itemID));
        if (timeString == null || timeString == "NO" || timeString == string.Empty) { return new TimeSpan(); }

        int lockTime = 0;
        if (itemID.StartsWith("goodguy")) {
            lockTime = EnvironmentController.intForKey("limited time character unlock duration seconds");
        } else {
            lockTime = EnvironmentController.intForKey("limited time item unlock duration seconds");
        }

        return timeToTimeString(timeString, lockTime);
    }

    public static bool checkIfTimeHasPassedSinceGameStart (int timeInSeconds) {
        string gameStartTimeString = playerStringForKey("time_game_first_started");
        if (gameStartTimeString == null) {
            DateTime utcTime = CloudTime.UtcTime();
            DateTime cloudTime = utcTime.ToLocalTime();
            gameStartTimeString = cloudTime.ToString();
            setPlayerStringForKey("time_game_first_started", gameStartTimeString);
        }

        if (timeToTimeString(gameStartTimeString, timeInSeconds).TotalSeconds < 30.0f) {
            return true;
        }

        return false;
    }

    public static bool itemIsTimeLimited (string itemID) {
        if (itemIsPermanentlyUnlocked(itemID)) {
            return false;
        }

        string timeString = playerStringForKey(limitedUnlockKey(itemID));
        if (timeString == null || timeString == "NO" || timeString == string.Empty) {
            return false;
        }

        return true;
    }

    public static void freeGiftDidActivate () {
        MDebug.LogOrange("FREE GIFT DID ACTIVATE");
        DateTime utcTime = CloudTime.UtcTime();
        DateTime cloudTime = utcTime.ToLocalTime();
        setPlayerStringForKey("last free gift time", cloudTime.ToString());
        incrementFreeGiftsUnlocked();
    }

    public static void resetFreeGiftTime () {
        MDebug.LogOrange("FREE GIFT RESET");
        setPlayerStringForKey("last free gift time", "0");
    }
    public static void removeKey(string key) {
        instance.stateHolder.removeKey(key);
    }

    public static string playerStringForKey (string theKey, string defaultString = null) {
        string modifiedKey = modifiedKeyForKey(theKey);
        if (useTestPrefs) {
            if (testPrefsStrings.ContainsKey(modifiedKey)) {
                return testPrefsStrings[modifiedKey];
            }
            return defaultString;
        }

        return instance.stateHolder.stringForKey(theKey, defaultString);
    }

    public static int incrementPlayerIntForKey (string theKey, int incrementAmount = 1) {
        int playerInt = playerIntForKey(theKey);
        playerInt += incrementAmount;
        setPlayerIntForKey(theKey, playerInt);
        return playerInt;
    }

    public static int playerIntForKey (string theKey, int defaultValue = 0) {
        string modifiedKey = modifiedKeyForKey(theKey);
        if (useTestPrefs) {
            if (testPrefsInts.ContainsKey(modifiedKey)) {
                return testPrefsInts[modifiedKey];
            }
            return defaultValue;
        }

        return instance.stateHolder.intForKey(theKey, defaultValue);
    }

    public static float playerFloatForKey (string theKey, float defaultValue = 0.0f) {
        string modifiedKey = modifiedKeyForKey(theKey);
        if (useTestPrefs) {
            if (testPrefsFloats.ContainsKey(modifiedKey)) {
                return testPrefsFloats[modifiedKey];
            }
            return defaultValue;
        }

        return instance.stateHolder.floatForKey(theKey, defaultValue);
    }

    public static void setPlayerIntForKey (string theKey, int theValue) {
        if (useTestPrefs) {
            testPrefsInts[modifiedKeyForKey(theKey)] = theValue;
            return;
        }
        instance.stateHolder.setInt(theKey, theValue);
    }

    public static void setPlayerFloatForKey (string theKey, float theValue) {
        if (useTestPrefs) {
            testPrefsFloats[modifiedKeyForKey(theKey)] = theValue;
            return;
        }
        instance.stateHolder.setFloat(theKey, theValue);
    }

    public static void setPlayerStringForKey (string theKey, string theValue) {
        if (useTestPrefs) {
            testPrefsStrings[modifiedKeyForKey(theKey)] = theValue;
            return;
        }
        instance.stateHolder.setString(theKey, theValue);
    }

    private static string modifiedKeyForKey (string key) {
        return "ZENLAVIO.SS." + key.Replace(" ", "_").ToLower();
    }

    public static void unlockEverything () {
        instance.unlockOverride = true;
    }

    public static bool itemIsUnlocked (string itemID) {
        if (itemID == null) {
            return false;
        }

        if (instance.unlockOverride) {
            return true;
        }

        string lowercasedItemID = itemID.ToLower();
        if (lowercasedItemID == "goodguy_random") {
            return true;
        }
        string unlockedString = EconomyController.playerStringForKey(lowercasedItemID + "unlocked");

        if (MathfExtensions.parseBool(unlockedString)) {
            return true;
        }

        if (itemIsLimitedTimeUnlocked(lowercasedItemID)) {
            return true;
        }

        return false;
    }

    public static bool itemIsPermanentlyUnlocked (string itemID) {
        if (itemID == null) {
            return false;
        }

        if (instance.unlockOverride) {
            return true;
        }

        string lowercasedItemID = itemID.ToLower();
        if (lowercasedItemID == "goodguy_random") {
            return true;
        }
        string unlockedString = EconomyController.playerStringForKey(lowercasedItemID + "unlocked");

        if (MathfExtensions.parseBool(unlockedString)) {
            return true;
        }

        return false;
    }

    public static bool itemIsLimitedTimeUnlocked (string itemID) {
        if (itemIsPermanentlyUnlocked(itemID)) {
            return false;
        }

        if (EconomyController.timeToLimitedLock(itemID).TotalSeconds > 10) {
            return true;
        }

        return false;
    }

    public static string limitedUnlockKey (string itemID) {
        if (itemID == null) {
            return "NULL tryout start time";
        }

        return itemID.ToLower() + " tryout start time";
    }

    public static void unlockItemForLimitedTime (string itemID) {
        if (itemIsPermanentlyUnlocked(itemID)) { return; }

        DateTime utcTime = CloudTime.UtcTime();
        DateTime cloudTime = utcTime.ToLocalTime();

        string key = limitedUnlockKey(itemID);
        MDebug.LogGreen("LIMITED UNLOCK: " + key + " for " + cloudTime.ToString());
        setPlayerStringForKey(key, cloudTime.ToString());
        save();
    }

    public static bool worthUnlockingPilotPack (string itemID) {
        string hasNotBeenWorthString = itemID + "_notWorthUnlocking";
        string hasNotBeenWorth = playerStringForKey(hasNotBeenWorthString);
        bool notWorth = MathfExtensions.parseBool(hasNotBeenWorth);
        if (notWorth) {
            return false;
        }

        if (itemIsUnlocked(itemID)) {
            return false;
        }

        List<string> itemsInPack = instance.itemsInPack(itemID);
        int countUnlocked = 0;
        int countLocked = 0;
        decimal lockedItemsCost = 0;

        for (int i = 0; i < itemsInPack.Count; i++) {
            if (!itemsInPack[i].Contains("goodguy")) {
                continue;
            }
            countLocked++;
            if (itemIsUnlocked(itemsInPack[i])) {
                countUnlocked++;
            } else {
                CharacterMeta charMeta = SpecialCharacterController.instance.getCharacterInfo(itemsInPack[i]);
                if (charMeta.canBePurchased()) {
                    lockedItemsCost += priceForItem(itemsInPack[i]);
                }
            }
        }

        decimal packPrice = priceForItem(itemID);
        if (packPrice < lockedItemsCost) {
            return true;
        }

        setPlayerStringForKey(hasNotBeenWorthString, "YES");
        return false;
    }

    public static bool pilotPackContainsSecretPilots (string itemID) {
        List<string> itemsInPack = instance.itemsInPack(itemID);
        for (int i = 0; i < itemsInPack.Count; i++) {
            CharacterMeta charMeta = SpecialCharacterController.instance.getCharacterInfo(itemsInPack[i]);
            if (charMeta.isSecret()) {
                return true;
            }
        }

        return false;
    }

    public static void purchaseAnalyticEvent (string itemID) {
    }

    public static bool playerHasPurchasedSomething () {
        string bought = playerStringForKey("playerHasPurchasedItem");
        return MathfExtensions.parseBool(bought);
    }

    public static bool playerHasLegacyAdRemoval() {
        var result = playerStringForKey("legacyadremoval");
        return MathfExtensions.parseBool(result);
    }

    public static bool playerOwnsAdRemovalIAP() {
        return MathfExtensions.parseBool(itemIsUnlocked("remove_ads_iap"));
    }

    public static void incrementCharactersPurchased () {
        int charactersPurchased = playerIntForKey("playerCharactersPurchased", 0);
        charactersPurchased++;
        setPlayerIntForKey("playerCharactersPurchased", charactersPurchased);
    }

    public static void incrementBoostsActivated () {
        int charactersPurchased = playerIntForKey("playerBoostsActivated", 0);
        charactersPurchased++;
        setPlayerIntForKey("playerBoostsActivated", charactersPurchased);
    }

    public string randomItemPackWorthOffering (string packToExclude = "") {
        ShuffleBag<string> shuffleBag = new ShuffleBag<string>();
        DateTime serverTime = CloudTime.UtcTime();

        foreach (string packID in itemPacks.Keys) {
            if (packID == packToExclude)
                continue;

            if (packTimeLimits.ContainsKey(packID)) {
                if (serverTime < packTimeLimits[packID].startTime || serverTime > packTimeLimits[packID].endTime) {
                    MDebug.Log("[ECONOMY] Excluding pack '" + packID + "' because we're outside the time range");
                    continue;
                } else {
                    MDebug.Log("[ECONOMY] Including pack '" + packID + "' because we're within the time range");
                }
            }

            if (EconomyController.worthUnlockingPilotPack(packID)) {
                shuffleBag.Add(packID);
            }
        }

        if (shuffleBag.Count < 1) {
            return null;
        }

        return shuffleBag.Next();
    }

    public List<string> itemsInPack (string packID) {
        List<string> itemsInPack = new List<string>();
        if (!instance.itemPacks.ContainsKey(packID.ToLower())) {
            return itemsInPack;
        }
        iapItemPack theItemPack = instance.itemPacks[packID.ToLower()];

        for (int i = 0; i < theItemPack.itemsInPack.Count; i++) {
            itemsInPack.Add(theItemPack.itemsInPack[i]);
        }

        return itemsInPack;
    }

    public static void unlockItem (string itemID) {
        if (instance.itemPacks.ContainsKey(itemID.ToLower())) {
            iapItemPack theItemPack = instance.itemPacks[itemID.ToLower()];

            for (int i = 0; i < theItemPack.itemsInPack.Count; i++) {
                unlockItem(theItemPack.itemsInPack[i]);
            }
        }

        if (!itemIsUnlocked(itemID) && itemID.Contains("goodguy")) {
            incrementCharacterUnlocks();
        }

        MDebug.LogGreen("UNLOCK: " + itemID);
        setPlayerStringForKey(itemID.ToLower() + "unlocked", "YES");
        NotificationServer.instance.postNotification("ItemWasUnlockedNotification");
        save();

        //redundant head pack
        if (itemID.Contains("goodguy") && !instance.itemPacks.ContainsKey(itemID)) {
            if (!charSelectController) {
                charSelectController = UnityEngine.Object.FindObjectOfType<CharacterSelectionController>();
            }
            charSelectController.CheckForRedundantHeadPack();
        }
        NotificationServer.instance.postNotification("checkBoostForMaterialChange");
    }
    public static void lockItem (string itemID) {
        MDebug.LogGreen("LOCKED: " + itemID);
        setPlayerStringForKey(itemID.ToLower() + "unlocked", "NO");
        setPlayerStringForKey(limitedUnlockKey(itemID), "NO");
        save();
    }

    public void cheat (int amount) {
        instance.playerWalletAmount += amount;
        instance.stateIsDirty = true;
    }

    public static void incrementWallet (int amount) {
        instance.playerWalletAmount += amount;
        instance.stateIsDirty = true;
        EnvironmentController.addEnvironmentValueForKey(instance.playerWalletAmount.ToString(), "playerwallet");
        NotificationServer.instance.postNotification("PlayerWalletDidChange");
    }

    public static void incrementGoldenTickets(int amount, string source, bool showIncrementation = true) {
        instance.playerGoldenTicket.AddTransaction(amount);
        instance.stateIsDirty = true;
        setPlayerStringForKey("playerGoldenTicketMightyCurrency", instance.playerGoldenTicket.SaveToString());
        if (showIncrementation) {
            NotificationServer.instance.postNotification("PlayerGoldenTicketsDidChange", amount);
        }

        setPlayerStringForKey("TicketWalletHasChangedForFirstTime", "YES");
        save();
        if (amount > 0) {
            ShootySkiesAnalyticsController.instance.logEventTicketAcquired(amount, source);
        } else {
            ShootySkiesAnalyticsController.instance.logEventTicketSpent(amount, source);
        }
    }

    public static void incrementRoundWallet (int amount) {
        instance.playerWalletRoundAmount += amount;
    }

    public static void resetRoundWallet () {
        instance.playerWalletRoundAmount = 0;
    }

    public static void incrementCharacterUnlocks () {
        int charactersUnlocked = playerIntForKey("playerCharacterCount", 0);
        charactersUnlocked++;
        setPlayerIntForKey("playerCharacterCount", charactersUnlocked);
    }

    public static void syncTopScore () {
        if (instance._playerTopScore < instance._playerCurrentScore) {
            NotificationServer.instance.postNotification("PlayerTopScoreDidChange");
            instance._playerTopScore = instance._playerCurrentScore;
            instance.stateIsDirty = true;
            SegmentController.achievedNewHighscore(instance._playerTopScore);
        }
    }

    public static void syncTopBallScore () {
        if (instance._playerTopBallScore < instance._playerCurrentBallScore) {
            instance._playerTopBallScore = instance._playerCurrentBallScore;
            instance.stateIsDirty = true;
            NotificationServer.instance.postNotification("PlayerTopBallScoreDidChange");
        }
    }

    public static bool checkForNewBallHighScore () {
        if (instance._playerTopBallScore < instance._playerCurrentBallScore) {
            EconomyController.syncTopBallScore();
            return true;
        }
        return false;
    }

    public static void resetHighScore () {
        instance._playerTopScore = 0;
        instance.stateIsDirty = true;
        EconomyController.setPlayerIntForKey("playerTopScore", instance._playerTopScore);
        NotificationServer.instance.postNotification("PlayerTopScoreDidChange");
        SegmentController.achievedNewHighscore(instance._playerTopScore);
    }

    public static void resetBallHighScore () {
        instance._playerTopBallScore = 0;
        instance.stateIsDirty = true;
    }

    public static void incrementCurrentScore (int amount) {
        instance._playerCurrentScore += amount;
        if (amount > 0) {
            instance._playerCurrentScoreMax = instance._playerCurrentScore;
        }
        NotificationServer.instance.postNotification("PlayerScoreDidChange", amount);
    }

    public static void incrementCurrentBallScore (int amount) {
        instance._playerCurrentBallScore += amount;
        if (amount > 0) {
            instance._playerCurrentBallScoreMax = instance._playerCurrentBallScore;
        }
        NotificationServer.instance.postNotification("PlayerBallScoreDidChange");
    }

    public static void updateLastScore () {
        instance._playerLastScore = instance._playerCurrentScore;
    }

    public static void updateLastBallScore () {
        instance._playerLastBallScore = instance._playerCurrentBallScore;
    }

    public static void setCurrentScore (int amount) {
        instance._playerCurrentScore = amount;
        if (amount > instance._playerCurrentScoreMax) {
            instance._playerCurrentScoreMax = instance._playerCurrentScore;
        }
        NotificationServer.instance.postNotification("PlayerScoreDidChange");
    }

    public static void setCurrentBallScore (int amount) {
        instance._playerCurrentBallScore = amount;
        if (amount > instance._playerCurrentBallScoreMax) {
            instance._playerCurrentBallScoreMax = instance._playerCurrentBallScore;
        }
        NotificationServer.instance.postNotification("PlayerBallScoreDidChange");
    }

    public static void incrementAdsPerSession () {
        int adsWatched = playerIntForKey("playerSessionAdCount", 0);
        adsWatched++;
        setPlayerIntForKey("playerSessionAdCount", adsWatched);
    }

    public static void incrementRoundsPerSession () {
        int roundsPlayed = playerIntForKey("playerSessionRoundCount", 0);
        roundsPlayed++;
        setPlayerIntForKey("playerSessionRoundCount", roundsPlayed);
    }

    public static void incrementContinuesPurchasedPerSession () {
        int continuesPurchased = playerIntForKey("playerContinuePurchasedCount", 0);
        continuesPurchased++;
        setPlayerIntForKey("playerContinuePurchasedCount", continuesPurchased);
    }

    public static void incrementContinuesWithAdsPerSession () {
        int continuesWatched = playerIntForKey("playerContinueWithAdCount", 0);
        continuesWatched++;
        setPlayerIntForKey("playerContinueWithAdCount", continuesWatched);
    }

    public static void incrementBoostsPurchasedPerSession () {
        int boostsPurchased = playerIntForKey("playerBoostPurchasedCount", 0);
        boostsPurchased++;
        setPlayerIntForKey("playerBoostPurchasedCount", boostsPurchased);
    }

    public static void incrementBoostsWithAdsPerSession () {
        int boostsWatched = playerIntForKey("playerBoostWithAdCount", 0);
        boostsWatched++;
        setPlayerIntForKey("playerBoostWithAdCount", boostsWatched);
    }

    public static void incrementMysteryBoxPurchasedPerSession () {
        int boxesPurchased = playerIntForKey("playerMysteryBoxPurchasedCount", 0);
        boxesPurchased++;
        setPlayerIntForKey("playerMysteryBoxPurchasedCount", boxesPurchased);
    }

    public static void incrementTotalKills (int amount) {
        instance._playerKills += amount;
        if (instance._playerKills > instance._playerTopKills) {
            instance._playerTopKills = instance._playerKills;
        }
        instance._playerTotalKills += amount;
        instance.stateIsDirty = true;
    }

    public static int getPlayerCharacterDeaths (string characterID) {
        characterID += "_deathcount";
        return playerIntForKey(characterID);
    }

    public static void incrementPlayerCharacterDeaths (string characterID, int amount) {
        characterID += "_deathcount";
        int charDeaths = playerIntForKey(characterID);
        setPlayerIntForKey(characterID, charDeaths + amount);
    }

    public static void incrementTotalDeaths (int amount) {
        instance.playerTotalDeaths += amount;
        instance.stateIsDirty = true;
    }

    public static void incrementFreeGiftsUnlocked () {
        instance._playerTotalFreeGifts++;
        instance.stateIsDirty = true;
    }

    public void incrementRoundBossesKilled () {
        instance.bossesKilledThisRound++;
    }

    void resetBossesKilled () {
        instance.bossesKilledThisRound = 0;
    }

    public static void save () {
        instance.saveEconomicState();
    }

    void loadEconomicState () {
        playerWalletAmount = EconomyController.playerIntForKey("playerWallet");
        _playerTopScore = EconomyController.playerIntForKey("playerTopScore");
        _playerTopBallScore = EconomyController.playerIntForKey("playerTopBallScore");
        _playerTopKills = EconomyController.playerIntForKey("playerTopKills");
        _playerTotalKills = EconomyController.playerIntForKey("playerTotalKills");
        playerTotalDeaths = EconomyController.playerIntForKey("playerTotalDeaths");
        _playerTotalMysteryBoxesUnlocked = EconomyController.playerIntForKey("playerTotalMysteryBoxesUnlocked");
        _playerTotalFreeGifts = EconomyController.playerIntForKey("playerTotalFreeGifts");
        playerGoldenTicket.MergeString(EconomyController.playerStringForKey("playerGoldenTicketMightyCurrency"));

        // This was where tickets used to be stored. Convert to new system.
        playerGoldenTicketAmount = EconomyController.playerIntForKey("playerGoldenTickets");
        if (playerGoldenTicketAmount > 0) {
            playerGoldenTicket.AddTransaction(playerGoldenTicketAmount);
            playerGoldenTicketAmount = 0;
            stateIsDirty = true;
        }


        totalPlayTime = EconomyController.playerFloatForKey("totalPlayTime");


        EnvironmentController.addEnvironmentValueForKey(instance.playerWalletAmount.ToString(), "playerwallet");
        NotificationServer.instance.postNotification("PlayerWalletDidChange");
        NotificationServer.instance.postNotification("PlayerGoldenTicketsDidChange");
    }

    void saveEconomicState () {
        if (EnvironmentController.FreeSpaceAvailable()) {
            saveLocalEconomicState();
        } else {
            GameController.instance.menuController.showNoSaveSpaceFailPanel(0f);
        }

        if (!isOnNewCloudSaveSystem()) {
            mergeOldCloudSystem();
        } else {
            saveToCloudStore();
        }
    }

    public void saveLocalEconomicState () {
        if (stateHolder == null) {
            return;
        }

        stateIsDirty = false;

        setPlayerIntForKey("playerWallet", playerWalletAmount);
        setPlayerIntForKey("playerGoldenTickets", playerGoldenTicketAmount);
        setPlayerIntForKey("playerTopScore", _playerTopScore);
        setPlayerIntForKey("playerTopBallScore", _playerTopBallScore);
        setPlayerIntForKey("playerTopKills", _playerTopKills);
        setPlayerIntForKey("playerTotalKills", _playerTotalKills);
        setPlayerIntForKey("playerTotalDeaths", playerTotalDeaths);
        setPlayerIntForKey("playerTotalMysteryBoxesUnlocked", _playerTotalMysteryBoxesUnlocked);
        setPlayerIntForKey("playerTotalFreeGifts", _playerTotalFreeGifts);
        setPlayerFloatForKey("totalPlayTime", totalPlayTime);
        setPlayerStringForKey("playerGoldenTicketMightyCurrency", playerGoldenTicket.SaveToString());

        stateHolder.save();
    }

    bool isOnNewCloudSaveSystem () {
        string haveSeenNewCloudPrompt = playerStringForKey(newCloudSaveSystemKey);
        if (haveSeenNewCloudPrompt == null) {
            return false;
        }

        bool haveSeen = MathfExtensions.parseBool(haveSeenNewCloudPrompt);
        return haveSeen;
    }

    private void setCloudBool (string key) {
        if (!PlatformSpecificCloudSave.instance.loadedFromCloud) { return; }
        PlatformSpecificCloudSave.instance.setString("b" + key, playerStringForKey(key));
    }

    private void setCloudString (string key) {
        if (!PlatformSpecificCloudSave.instance.loadedFromCloud) { return; }
        PlatformSpecificCloudSave.instance.setString("s_" + key, playerStringForKey(key));
    }

    private void setCloudInt (string key) {
        if (!PlatformSpecificCloudSave.instance.loadedFromCloud) { return; }
        PlatformSpecificCloudSave.instance.setString("i" + key, playerStringForKey(key));
    }

    private void setCloudTickets(string key) {
        string ticketWalletChangedHasChangedMighty = playerStringForKey("TicketWalletHasChangedForFirstTime");
        var changed = MathfExtensions.parseBool(ticketWalletChangedHasChangedMighty);
        if (changed == false) {
            return; //tickets unchanged - do not increase
        }

        PlatformSpecificCloudSave.instance.setString("t" + key, playerStringForKey(key));
    }

    private void setCloudGroupedKeys (KeyValueGroup groupedKeys) {
        string gKey = groupedKeys.groupKey;
        string jsonString = JsonUtility.ToJson(groupedKeys);
        PlatformSpecificCloudSave.instance.setString("g_" + gKey, jsonString);
    }

    private void mergeGroupedKeys (string key) {
        string jsonString = PlatformSpecificCloudSave.instance.stringForKey(key);
        if (jsonString == null) {
            return;
        }

        KeyValueGroup groupedKeys = JsonUtility.FromJson<KeyValueGroup>(jsonString);
        if (groupedKeys == null) {
            return;
        }

        for (int i = 0; i < groupedKeys.groupedKeyValues.Count; i++) {
            string groupedValue = groupedKeys.groupedKeyValues[i].value;
            string groupedKey = groupedKeys.groupedKeyValues[i].key;
            bool groupedBool = MathfExtensions.parseBool(groupedValue);
            if (groupedBool) {
                setPlayerStringForKey(groupedKey, "YES");
            }
        }
    }

    private void mergeTicketsFromCloud (string key){
        string ticketsValue = PlatformSpecificCloudSave.instance.stringForKey(key);
        if (ticketsValue == null) {
            return;
        }

        if (key == "tplayergoldentickets") {

            int cloudValueAsInt = MathfExtensions.parseInt(ticketsValue);
            int localTicketValue = EconomyController.playerIntForKey(key.Substring(1), 0);

            //Both are 0 - assume cloud data issue, and keep local. Don't sync new empty version.
            if (cloudValueAsInt == 0 && localTicketValue == 0) {
                MDebug.Log("[EconomyController] Ignoring ticket restore, old tickets are at 0.");
                return;
            }

            //Cloud Ticket Amount is bigger than local amount - keep cloud amount. Otherwise, keep local amount.
            if (cloudValueAsInt > localTicketValue) {
                instance.playerGoldenTicket.AddTransaction(cloudValueAsInt);
            } else {
                instance.playerGoldenTicket.AddTransaction(localTicketValue);
            }

            setPlayerIntForKey(key.Substring(1), 0);
            instance.playerGoldenTicketAmount = 0;
            instance.stateIsDirty = true;
            NotificationServer.instance.postNotification("PlayerGoldenTicketsDidChange");

            MDebug.Log("[EconomyController] Moved old " + ticketsValue + " tickets over to the new system.");
        } else if (key == "tplayergoldenticketmightycurrency") {
            instance.playerGoldenTicket.MergeString(ticketsValue);
            setPlayerStringForKey("playerGoldenTicketMightyCurrency", instance.playerGoldenTicket.SaveToString());
            instance.stateIsDirty = true;
            NotificationServer.instance.postNotification("PlayerGoldenTicketsDidChange");

            MDebug.Log("[EconomyController] Merged cloud tickets: " + ticketsValue);
        } else {
            MDebug.Log("[EconomyController] Key not found: \"" + key + "\"");
        }
    }

    private void mergeIntFromCloud (string key) {
        string intValue = PlatformSpecificCloudSave.instance.stringForKey(key);
        if (intValue == null) {
            return;
        }

        int cloudValueAsInt = MathfExtensions.parseInt(intValue);
        int valueForNormalKey = EconomyController.playerIntForKey(key.Substring(1), 0);
        if (cloudValueAsInt > valueForNormalKey) {
            setPlayerIntForKey(key.Substring(1), cloudValueAsInt);
        }
    }

    private void mergeBoolFromCloud (string key) {
        string boolString = PlatformSpecificCloudSave.instance.stringForKey(key);
        if (boolString == null) {
            return;
        }

        bool valueAsBool = MathfExtensions.parseBool(boolString);
        if (valueAsBool) {
            setPlayerStringForKey(key.Substring(1), "YES");
        }
    }

    private void mergeStringFromCloud (string key) {
        string stringStored = PlatformSpecificCloudSave.instance.stringForKey(key);
        if (String.IsNullOrEmpty(stringStored)) {
            return;
        }
        setPlayerStringForKey(key.Substring(2), stringStored);
    }

    void mergeOldCloudSystem () {
        PlatformSpecificCloudSave.instance.forceRefresh();
        AnimationHelper.playAfterDelay(this, 0.3f, () => {
            PlatformSpecificCloudSave.instance.removeAllCloudKeys();
            setPlayerStringForKey(newCloudSaveSystemKey, "YES");
            saveToCloudStore();
        }
        );
    }

    void saveToCloudStore () {
        setCloudBool("hasSeenTutorial");
        setCloudInt("numberOfTutorialPanelsSeen");
        setCloudInt("playerTopScore");
        setCloudInt("playerTotalMysteryBoxesUnlocked");
        setCloudInt("playerTotalFreeGifts");
        setCloudInt("playerTopBallScore");
        setCloudBool("playerHasPurchasedItem");
        setCloudInt("dailyRewardsUnlocked");
        setCloudString("last daily reward time");
        setCloudString("legacyadremoval");
        setCloudTickets("playergoldentickets");
        setCloudTickets("playerGoldenTicketMightyCurrency");
        setCloudBool("hasReceivedFirstTimeTicketsGift"); // Remove offer for tickets
        setCloudBool("coinMachineIsAvailable"); //also remove offer for tickets
        setCloudBool(newCloudSaveSystemKey); //Mark new cloud save system as different from old;
        setCloudBool(newTicketEconomyKey); //Mark new ticket economy system as donezo;
        saveBoostsToCloud();
        setCloudString("segc");
        workOutCloudGroupedKeyValuesToStore();
    }

    void saveBoostsToCloud () {
        var allKeys = stateHolder.allKeys();
        for (int i = 0; i < allKeys.Count; i++) {
            if (allKeys[i].StartsWith("item_")) {
                if (allKeys[i].EndsWith("unlocked")) {
                    setCloudBool(allKeys[i]);
                }
            }
        }
    }

    void workOutCloudGroupedKeyValuesToStore () {
        var cloudKeyValueGroups = new List<KeyValueGroup>();
        //work out groups and add them together
        var characterKeys = stateHolder.allKeys();
        for (int i = 0; i < characterKeys.Count; i++) {
            string groupKey = String.Empty;

            //pilot tier
            if (characterKeys[i].StartsWith("goodguy_") &&
                characterKeys[i].EndsWith("unlocked")) {
                string characterIDRoot = characterKeys[i].Replace("unlocked", String.Empty).Replace("_gold", String.Empty);

                CharacterMeta charMeta = SpecialCharacterController.instance.getCharacterInfo(characterIDRoot);
                if (charMeta != null) {
                    groupKey = charMeta.characterBlock;
                } else {
                    MDebug.LogWarning("We couldn't find the pilot - " + characterIDRoot);
                }
                //Item pack (pilot pack)
            } else if (characterKeys[i].StartsWith("itempack") &&
                characterKeys[i].EndsWith("unlocked")) {
                groupKey = "itempack";
            }
            //Daily missions
            else if (characterKeys[i].StartsWith("dailymissioncompleted")) {
                string[] keyArray = characterKeys[i].Split('-');
                groupKey = keyArray[0] + keyArray[1] + keyArray[3];
            } else if (characterKeys[i].StartsWith("dailymissionunlocked")) {
                string[] keyArray = characterKeys[i].Split('-');
                groupKey = keyArray[0] + keyArray[1] + keyArray[3];
            }

            if (String.IsNullOrEmpty(groupKey)) {
                continue;
            }

            bool foundExisting = false;
            for (int j = 0; j < cloudKeyValueGroups.Count; j++) {
                if (cloudKeyValueGroups[j].groupKey == groupKey) {
                    cloudKeyValueGroups[j].storeKeyAndValue(characterKeys[i]);
                    foundExisting = true;
                }
            }
            if (!foundExisting) {
                KeyValueGroup newKeyGroup = new KeyValueGroup();
                newKeyGroup.groupKey = groupKey;
                newKeyGroup.storeKeyAndValue(characterKeys[i]);
                cloudKeyValueGroups.Add(newKeyGroup);
            }
        }

        StartCoroutine(storeCloudKeys(cloudKeyValueGroups));
    }

    IEnumerator storeCloudKeys (List<KeyValueGroup> cloudKeyValueGroup) {

        //character unlocks and missions etc
        for (int i = 0; i < cloudKeyValueGroup.Count; i++) {
            setCloudGroupedKeys(cloudKeyValueGroup[i]);
            var check = i;
            check %= 10;
            if (check == 0) {
                yield return null;
            }
        }

        yield return null;

        //achievements
        List<AchievementGroup> achievementGroups = SingletonMono<AchievementController>.instance.achievementGroups;
        for (int i = 0; i < achievementGroups.Count; i++) {
            setCloudString(achievementGroups[i].id);
            var check = i;
            check %= 10;
            if (check == 0) {
                yield return null;
            }
        }
    }

    void cloudSaveDidChange () {
        var cloudKeys = PlatformSpecificCloudSave.instance.cloudKeys();
        for (int i = 0; i < cloudKeys.Count; i++) {
            MDebug.LogCarnation("Cloud key is loading " + cloudKeys[i]);
            if (cloudKeys[i].StartsWith("b")) {
                mergeBoolFromCloud(cloudKeys[i]);
            } else if (cloudKeys[i].StartsWith("i")) {
                mergeIntFromCloud(cloudKeys[i]);
            } else if (cloudKeys[i].StartsWith("t")) {
            MDebug.Log("[EconomyController] Calling mergeTicketsFromCloud: " + cloudKeys[i]);
                mergeTicketsFromCloud(cloudKeys[i]);
            } else if (cloudKeys[i].StartsWith("g_")) {
                mergeGroupedKeys(cloudKeys[i]);
            } else if (cloudKeys[i].StartsWith("s_")) {
                mergeStringFromCloud(cloudKeys[i]);
            }
        }

        // The merged totals also back the fields saveLocalEconomicState writes, or the next save puts the old ones back.
        _playerTopScore = Mathf.Max(_playerTopScore, playerIntForKey("playerTopScore"));
        _playerTopBallScore = Mathf.Max(_playerTopBallScore, playerIntForKey("playerTopBallScore"));
        _playerTotalMysteryBoxesUnlocked = Mathf.Max(_playerTotalMysteryBoxesUnlocked, playerIntForKey("playerTotalMysteryBoxesUnlocked"));
        _playerTotalFreeGifts = Mathf.Max(_playerTotalFreeGifts, playerIntForKey("playerTotalFreeGifts"));
    }

    public static string timeToString (TimeSpan interval) {
        string minuteWords = LocalizationController.stringForKey("SHOW_TIME_MINUTES");
        string hourWords = LocalizationController.stringForKey("SHOW_TIME_HOURS");

        int minutesLeft = interval.Minutes;
        int hoursLeft = interval.Hours;

        String hoursTimeString = hourWords.Replace("<1>", hoursLeft.ToString());
        String minuteTimeString = string.Empty;

        if (10 > minutesLeft) {
            minuteTimeString = minuteWords.Replace("<1>", minutesLeft.ToString());
        } else {
            minuteTimeString = minuteWords.Replace("<1>", minutesLeft.ToString("D2"));
        }

        if (hoursLeft == 0) {
            return minuteTimeString;
        } else if (minutesLeft == 0) {
            return hoursTimeString;
        }
        return hoursTimeString + " " + minuteTimeString;
    }

    public static string timeToSimpleString (TimeSpan interval) {
        if (interval.TotalSeconds <= 0.0) {
            return "00:00:00";
        }

        int hoursLeft = interval.Hours;
        int minutesLeft = interval.Minutes;
        int secondsLeft = interval.Seconds;

        string hours = hoursLeft.ToString("D2");
        string minutes = minutesLeft.ToString("D2");
        string seconds = secondsLeft.ToString("D2");

        return hours + ":" + minutes + ":" + seconds;
    }

    private struct TimeRange {
        public DateTime startTime;
        public DateTime endTime;
    }
}
