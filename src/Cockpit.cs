/*
 * Drives a cockpit HUD: kill, boss-kill, coin and flight-time counters, pilot name, high score,
 * quest bar, difficulty indicators, an indicator placed from SoundLibrary.pitchAdd and a bank
 * gauge. Visibility is decided in Awake, and Reset, the update handlers and Update do nothing when
 * it is false. bootstrap subscribes to game notifications that reset or bump the counters, then
 * bootstraps the radar, special-weapons and mission displays. Update advances the flight clock
 * only in unpaused game mode and eases the indicators every frame.
 */
using Ellavex;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class Cockpit : SingletonMono<Cockpit>
{
  /// <summary>
  /// Static so the gun battery, mission display and radar can read it; set only in Awake, true for
  /// landscape screens without full widescreen.
  /// </summary>
  public static bool visible { get; private set; }

  public Text killCountText;
  public Text flightTimeText;
  public Text bossKillCountText;
  public Text pilotNameText;
  public Text sessionCoinsText;
  public Text highScoreText;
  public Image questProgressThermometer;

  public Transform onFireIndicator;
  public Transform onFireMinPosition;
  public Transform onFireMaxPosition;
  public Transform bankIndicator;
  public float onFireMovementScale = 10f;
  public float onFireMovementDamping = 3f;
  public float targetOnFirePos = 0f;

  public GameObject[] intensityIndicators;

  public CockpitRadar radar;
  public CockpitSpecialWeapons specialWeapons;
  public CockpitMissionDisplay missionDisplay;

  int killCount = 0;
  int bossKillCount = 0;
  int sessionCoinsCount = 0;
  int elapsedSeconds = 0;
  float elapsedGameTime = 0;

  PlaneRollController rollController = null;

  void Awake()
  {
    visible = Screen.width > Screen.height && !DebugSettings.fullWidescreenIsOn;
    Reset(false);
  }

  void bootstrap()
  {
    NotificationServer.instance.addObserver(gameObject, "FirstPlayerInputNotification", () => Reset(true));
    NotificationServer.instance.addObserver(gameObject, "ShowFitoutDidCompleteNotification", () => Reset(false));
    NotificationServer.instance.addObserver(gameObject, "GameShouldLoadNotification", () => Reset(false));
    NotificationServer.instance.addObserver(gameObject, "EnemyDidDieNotification", killEnemy);
    NotificationServer.instance.addObserver(gameObject, "BossWasKilled", killBoss);
    NotificationServer.instance.addObserver(gameObject, "CoinWasPickedUpNotification", collectCoin);
    NotificationServer.instance.addObserver(gameObject, "PlayerHeadWillChangeNotification", updatePilotName);
    NotificationServer.instance.addObserver(gameObject, "PlayerDidGetHighScoreNotification", updateHighScore);
    NotificationServer.instance.addObserver(gameObject, "QuestProgressDidUpdateNotification", updateQuestBar);

    if(radar)
      radar.bootstrap();
    if(specialWeapons)
      specialWeapons.bootstrap();
    if(missionDisplay)
      missionDisplay.bootstrap();
  }

  public void Reset(bool inGame)
  {
    if(!visible)
      return;
    
    killCount = 0;
    bossKillCount = 0;
    sessionCoinsCount = 0;
    elapsedSeconds = 0;
    elapsedGameTime = 0;
    // inGame picks zeroed counters, used on first player input, or dashes for the out-of-game
    // states.
    killCountText.text = inGame ? "0" : "--";
    bossKillCountText.text = inGame ? "0" : "--";
    sessionCoinsText.text = inGame ? "0" : "--";
    flightTimeText.text = inGame ? "00:00" : "--:--";
    questProgressThermometer.fillAmount = 0;

    // Only the indicator whose index equals the difficulty's enum value stays active; a value
    // outside the array leaves all of them hidden.
    int index = (int)DifficultyController.instance.currentDifficulty;
    for(int i = 0;i < intensityIndicators.Length;i++)
      intensityIndicators[i].SetActive(i == index);

    updatePilotName(GameController.instance.currentCharacterKey);
    updateHighScore();

    targetOnFirePos = 0;

    // Found once under the player and cached; Update turns the bank gauge only when one was found.
    if(!rollController)
      rollController = GameController.instance.player.GetComponentInChildren<PlaneRollController>();
  }


  public void updatePilotName(object pilotKey)
  {
    if(!visible)
      return;
    
    pilotNameText.text = LocalizationController.stringForKey(pilotKey as string);
  }

  public void updateHighScore()
  {
    if(!visible)
      return;
    
    highScoreText.text = EconomyController.playerScore().ToString();
  }

  public void updateQuestBar()
  {
    if(!visible)
      return;
    
    questProgressThermometer.fillAmount = PlaylistController.instance.questProgress;
  }

  public void killEnemy()
  {
    if(!visible)
      return;
    
    killCountText.text = (++killCount).ToString();
  }

  public void killBoss()
  {
    if(!visible)
      return;
    
    bossKillCountText.text = (++bossKillCount).ToString();
  }

  public void collectCoin()
  {
    if(!visible)
      return;
    
    sessionCoinsText.text = (++sessionCoinsCount).ToString();
  }
  public void Update()
  {
    if(!visible)
      return;
    
    //check flight time
    if(GameController.instance.isInGameMode() && !GameController.instance.gameIsPaused)
    {
      elapsedGameTime += Time.deltaTime;
      int totalSeconds = (int)elapsedGameTime;
      // The label is rewritten only when a new whole second is reached; e.g. 75.4 s gives 75,
      // shown as 01:15.
      if(totalSeconds > elapsedSeconds)
      {
        elapsedSeconds = totalSeconds;
        flightTimeText.text = ((elapsedSeconds/60).ToString("D2") + ":" + (elapsedSeconds%60).ToString("D2"));
      }
      // Maps pitchAdd onto 0..1: pitchAdd 1 gives 0, and with scale 10, pitchAdd 1.1 gives 1 - 1/2
      // = 0.5, each further 0.1 halving the gap to 1. Values below 1 go negative, which
      // Vector3.Lerp clamps to the min position.
      targetOnFirePos = 1f - 1f / Mathf.Pow(2f, (SoundLibrary.pitchAdd-1f)*onFireMovementScale);
    }
    else
    {
      targetOnFirePos = 0;
    }

    Vector3 targetPosition = Vector3.Lerp(onFireMinPosition.localPosition, onFireMaxPosition.localPosition, targetOnFirePos);
    // Each frame covers damping × deltaTime of the remaining distance, an exponential ease; e.g.
    // damping 3 at 60 fps closes 5% per frame.
    onFireIndicator.localPosition = Vector3.Lerp(onFireIndicator.localPosition, targetPosition, onFireMovementDamping * Time.deltaTime);

    if(rollController)
      bankIndicator.localEulerAngles = new Vector3(0f,0f,rollController.currentRoll);
  }
} 
