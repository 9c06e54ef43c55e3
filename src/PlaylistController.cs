/*
 * Runs a round as one coroutine, playQuests, that loops forever over the quest list. For each
 * quest it calls beginQuest, then for each wave waits for play, spawns the wave, posts progress
 * and waits out the interval, then fights the optional boss, and finishQuest advances questIndex.
 * Indices wrap modulo the quest count. Each full pass counts as a mission, and each mission adds
 * enemies to later waves. run and stopPlaylist own the single coroutine handle, and clear, death
 * and game-over notifications stop it. Enemies come from ObjectFactory when present, else from a
 * local pool that a background coroutine trims every half second. The counters feed
 * difficultyForCountType.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The enemy waves and quests of a round: plays the quests in order (the tutorial quest first when asked), spawns
// each wave's enemies above the top of the play field, waits for the wave to clear, then the quest's boss, and
// reports progress: QuestProgressDidUpdate, QuestCompleted, BonusRoundWillStart, TutorialDidComplete.
public class PlaylistController : MonoBehaviour
{
    /// <summary>
    /// The main sequence. questAt wraps indices over it, and startNewQuestByName may append
    /// daily-mission quests to it.
    /// </summary>
    public List<QuestDefinitionHolder> quests = new List<QuestDefinitionHolder>();
    public QuestDefinitionHolder tutorialQuest;
    /// <summary>
    /// Upper limit on waiting for a normal wave to clear; the boss passes zero, which waits with no
    /// limit.
    /// </summary>
    public float maxWaveSeconds = 15f;
    /// <summary>
    /// Share of the play-field width kept free on each side. A width of 10 with 0.1 gives spawns
    /// between left+1 and right-1.
    /// </summary>
    public float spawnMarginFraction = 0.1f;

    public QuestDefinitionHolder currentQuest;
    public int missionCount;
    public int questCount;
    /// <summary>
    /// Counts every wave spawned in the round, unlike waveIndex, which restarts for each quest.
    /// </summary>
    public int waveCount;
    /// <summary>
    /// Seconds of unpaused in-game play since the round was reset.
    /// </summary>
    public float timer;
    public float questProgress;

    /// <summary>
    /// Used only when ObjectFactory.instance is null.
    /// </summary>
    readonly MonoBehaviourObjectPool enemyPool = new MonoBehaviourObjectPool();
    /// <summary>
    /// Enemies of the current wave or boss; waitForWaveToClear polls this list.
    /// </summary>
    readonly List<EnemyController> waveEnemies = new List<EnemyController>();
    Coroutine playlistRoutine;
    /// <summary>
    /// Quest chosen by name while nothing was running; the next startMainPlaylist starts from it.
    /// </summary>
    QuestDefinitionHolder requestedQuest;
    /// <summary>
    /// May grow past the list length. questAt applies the modulo, and finishQuest counts a mission
    /// at each multiple.
    /// </summary>
    int questIndex;
    /// <summary>
    /// Survives continuePlaylist, so a resumed quest starts again at the wave that was interrupted.
    /// </summary>
    int waveIndex;
    bool inTutorial;
    bool running;

    static PlaylistController sharedInstance;
    public static PlaylistController instance
    {
        get
        {
            // Searched once and then cached; if no object exists, an error is logged and null is
            // returned.
            if (sharedInstance == null)
            {
                sharedInstance = FindObjectOfType<PlaylistController>();
                if (sharedInstance == null)
                {
                    MDebug.LogError("Could not locate a PlaylistController object. You have to have exactly one PlaylistController in the scene.");
                }
            }
            return sharedInstance;
        }
    }

    public string MissionName
    {
        get { return currentQuest != null ? currentQuest.name : "startup"; }
    }

    void Start()
    {
        // Clearing stops the run and returns the enemies. Death and game over only stop the run,
        // which leaves waveIndex for continuePlaylist.
        NotificationServer.instance.addObserver(gameObject, "GameShouldClearNotification", clearPlaylist);
        NotificationServer.instance.addObserver(gameObject, "PlayerDidDieNotification", stopPlaylist);
        NotificationServer.instance.addObserver(gameObject, "GameOverNotification", stopPlaylist);
        // Started once here and never stopped by this class.
        StartCoroutine(returnInactiveEnemies());
    }

    void Update()
    {
        // The timer counts only while running, unpaused and in game mode.
        if (!running || GameController.instance == null) return;
        if (GameController.instance.gameIsPaused || !GameController.instance.isInGameMode()) return;
        timer += Time.deltaTime;
    }

    public float difficultyForCountType(DifficultyCountType countType)
    {
        switch (countType)
        {
            case DifficultyCountType.waveCount: return waveCount;
            case DifficultyCountType.missionCount: return missionCount;
            case DifficultyCountType.roundSeconds: return timer;
            // Any other count type falls back to questCount.
            default: return questCount;
        }
    }

    public void startMainPlaylist(QuestDefinitionHolder startQuest)
    {
        resetRound();
        // An explicit start quest wins over one requested earlier.
        if (startQuest == null) startQuest = requestedQuest;
        requestedQuest = null;
        int start = startQuest != null ? quests.IndexOf(startQuest) : -1;
        // DifficultyController's startQuest is read as 1-based. A quest not in the list gives -1,
        // which falls through to it.
        if (start < 0 && DifficultyController.instance != null) start = DifficultyController.instance.startQuest() - 1;
        // Clamps to a valid index; startQuest 3 with 5 quests gives index 2. An empty list gives
        // 0, and playQuests then logs an error and stops.
        questIndex = Mathf.Clamp(start, 0, Mathf.Max(0, quests.Count - 1));
        inTutorial = false;
        run(false);
    }

    public void startTutorial()
    {
        resetRound();
        questIndex = 0;
        // While inTutorial, questAt returns tutorialQuest whatever the index. If no tutorial quest
        // is set, the main quests play from index 0.
        inTutorial = true;
        run(false);
    }

    public void continuePlaylist()
    {
        // Keeps waveIndex and currentQuest, so playQuests skips beginQuest and spawns the
        // interrupted wave again from its start.
        run(true);
    }

    public void startNewQuestByName(string questName)
    {
        if (string.IsNullOrEmpty(questName)) return;
        // A name missing from the list is looked up among the daily-mission quests, compared
        // without regard to case, and appended so it can be selected below.
        if (quests.Find(q => q != null && string.Equals(q.name, questName, System.StringComparison.OrdinalIgnoreCase)) == null
            && DailyMissionController.instance != null && DailyMissionController.instance.allQuests != null)
        {
            QuestDefinitionHolder missionQuest = DailyMissionController.instance.allQuests.Find(
                q => q != null && string.Equals(q.name, questName, System.StringComparison.OrdinalIgnoreCase));
            if (missionQuest != null) quests.Add(missionQuest);
        }
        for (int i = 0; i < quests.Count; i++)
        {
            if (quests[i] != null && string.Equals(quests[i].name, questName, System.StringComparison.OrdinalIgnoreCase))
            {
                questIndex = i;
                // Clearing currentQuest makes playQuests call beginQuest even if the same quest
                // was already playing.
                currentQuest = null;
                if (running) run(false);
                else requestedQuest = quests[i];
                return;
            }
        }
        MDebug.LogWarning("[PLAYLIST] no quest named " + questName);
    }

    public void endOfGameAnalytics()
    {
        AnalyticsController analytics = FindObjectOfType<AnalyticsController>();
        if (analytics != null) analytics.logEvent("GameOver", GameState.ToDict());
    }

    void resetRound()
    {
        // The coroutine is stopped before the counters are reset, so it cannot update them
        // afterwards.
        stopPlaylist();
        timer = 0f;
        missionCount = 0;
        questCount = 0;
        waveCount = 0;
        waveIndex = 0;
        questProgress = 0f;
        currentQuest = null;
        if (DailyMissionController.instance != null) DailyMissionController.instance.SetPRNGsForNextMission();
    }

    void run(bool resumeWave)
    {
        // Only one playQuests coroutine exists at a time; starting again replaces the old one.
        if (playlistRoutine != null) StopCoroutine(playlistRoutine);
        if (!resumeWave) waveIndex = 0;
        running = true;
        playlistRoutine = StartCoroutine(playQuests());
    }

    void stopPlaylist()
    {
        running = false;
        if (playlistRoutine != null) StopCoroutine(playlistRoutine);
        playlistRoutine = null;
    }

    void clearPlaylist()
    {
        stopPlaylist();
        requestedQuest = null;
        waveEnemies.Clear();
        enemyPool.returnAllObjects();
    }

    QuestDefinitionHolder questAt(int index)
    {
        if (inTutorial && tutorialQuest != null) return tutorialQuest;
        if (quests.Count == 0) return null;
        // With 4 quests, index 5 plays quests[1].
        return quests[index % quests.Count];
    }

    IEnumerator playQuests()
    {
        while (true)
        {
            QuestDefinitionHolder quest = questAt(questIndex);
            if (quest == null)
            {
                MDebug.LogError("[PLAYLIST] no quests to play");
                running = false;
                yield break;
            }
            // A resumed run with the same quest skips beginQuest, so the terrain change and the
            // bonus-round notice are not repeated.
            if (quest != currentQuest)
            {
                currentQuest = quest;
                waveIndex = 0;
                beginQuest(quest);
            }

            // At least one wave is played even when quest.waves is zero or negative.
            int waves = Mathf.Max(1, quest.waves);
            while (waveIndex < waves)
            {
                yield return waitForPlay();
                yield return spawnWave(quest);
                waveIndex++;
                // The boss counts as one more step. With 3 waves and a boss, progress reads 0.25,
                // 0.5 and 0.75, and finishQuest sets 1.
                questProgress = (float)waveIndex / (waves + (quest.boss != null ? 1 : 0));
                NotificationServer.instance.postNotification("QuestProgressDidUpdateNotification", questProgress);
                yield return waitForSecondsOfPlay(quest.waveInterval);
            }

            if (quest.boss != null)
            {
                yield return waitForPlay();
                yield return spawnBoss(quest);
            }

            finishQuest(quest);
            // The outer loop never ends by itself; only stopPlaylist or an empty quest list ends
            // it.
            yield return waitForSecondsOfPlay(quest.waveInterval);
        }
    }

    void beginQuest(QuestDefinitionHolder quest)
    {
        questProgress = 0f;
        MDebug.LogBlue("[PLAYLIST] quest " + quest.name);
        if (DailyMissionController.instance != null) DailyMissionController.instance.LogNewMissionName(quest.name);
        if (!string.IsNullOrEmpty(quest.terrainTable) && TerrainMachine.instance != null)
        {
            TerrainMachine.instance.replaceTerrainFromTable(quest.terrainTable);
        }
        if (quest.isBonusRound) NotificationServer.instance.postNotification("BonusRoundWillStartNotification", quest.name);
        NotificationServer.instance.postNotification("QuestProgressDidUpdateNotification", questProgress);
    }

    void finishQuest(QuestDefinitionHolder quest)
    {
        questCount++;
        questProgress = 1f;
        NotificationServer.instance.postNotification("QuestProgressDidUpdateNotification", questProgress);
        NotificationServer.instance.postNotification("QuestCompleted", quest.name);
        currentQuest = null;
        // The tutorial plays once. The running coroutine then goes on with quests[0] without a
        // restart.
        if (inTutorial)
        {
            inTutorial = false;
            questIndex = 0;
            NotificationServer.instance.postNotification("TutorialDidCompleteNotification");
            return;
        }
        questIndex++;
        // A mission is counted each time the index reaches a multiple of the count; with 4 quests
        // that is after the 4th, the 8th and so on.
        if (quests.Count > 0 && questIndex % quests.Count == 0)
        {
            missionCount++;
            if (DailyMissionController.instance != null) DailyMissionController.instance.SetPRNGsForNextMission();
        }
    }

    /// <summary>
    /// Yields one frame at a time while the game is paused or out of game mode, and returns at once
    /// otherwise.
    /// </summary>
    IEnumerator waitForPlay()
    {
        while (GameController.instance.gameIsPaused || !GameController.instance.isInGameMode()) yield return null;
    }

    IEnumerator waitForSecondsOfPlay(float seconds)
    {
        float left = seconds;
        while (left > 0f)
        {
            yield return null;
            // Frames that are paused or out of game mode do not use up time. Zero or negative
            // seconds return without yielding.
            if (!GameController.instance.gameIsPaused && GameController.instance.isInGameMode()) left -= Time.deltaTime;
        }
    }

    IEnumerator spawnWave(QuestDefinitionHolder quest)
    {
        if (DailyMissionController.instance != null) DailyMissionController.instance.SetPRNGsForNextWave();
        PRNG random = DeterministicController.instance.RandomForKey("EnemySpawns");
        float increment = DifficultyController.instance != null ? DifficultyController.instance.waveIncrement() : 1f;
        // count = enemiesPerWave + floor(missionCount × increment), at least 1. With 5 per wave
        // and an increment of 0.5: mission 0 gives 5, mission 1 gives 5, and mission 2 gives 6.
        int count = Mathf.Max(1, quest.enemiesPerWave + Mathf.FloorToInt(missionCount * increment));
        waveEnemies.Clear();
        waveCount++;
        if (DailyMissionController.instance != null) DailyMissionController.instance.LogNewWaveName(quest.name + " " + waveIndex);
        // A quest with no enemy prefabs spawns nothing, and the wait below then ends at once.
        for (int i = 0; i < count && quest.enemies.Count > 0; i++)
        {
            // The type is drawn from the "EnemySpawns" generator, so spawns follow
            // DeterministicController's sequence.
            EnemyController prefab = quest.enemies[random.Range(0, quest.enemies.Count)];
            EnemyController enemy = spawnEnemy(prefab, random, false);
            if (enemy != null) waveEnemies.Add(enemy);
            yield return waitForSecondsOfPlay(quest.spawnInterval);
        }
        // Waits until every spawned enemy is killed or inactive, or until maxWaveSeconds of
        // unpaused time pass.
        yield return waitForWaveToClear(maxWaveSeconds);
    }

    IEnumerator spawnBoss(QuestDefinitionHolder quest)
    {
        waveEnemies.Clear();
        EnemyController boss = spawnEnemy(quest.boss, DeterministicController.instance.RandomForKey("EnemySpawns"), true);
        // With no boss prefab the boss step is skipped and the quest finishes.
        if (boss == null) yield break;
        waveEnemies.Add(boss);
        GameController.instance.hidePanelWithName("QuestProgressBanner");
        GameController.instance.showPanelWithName("BossHealthBanner", 0.5f);
        yield return waitForWaveToClear(0f);
        GameController.instance.hidePanelWithName("BossHealthBanner");
        GameController.instance.showPanelWithName("QuestProgressBanner", 1f);
    }

    IEnumerator waitForWaveToClear(float maxSeconds)
    {
        float waited = 0f;
        // An enemy counts as alive while it is not null, not killed and active; a pooled enemy
        // that was deactivated counts as gone.
        while (waveEnemies.Exists(e => e != null && !e.killed && e.gameObject.activeInHierarchy))
        {
            yield return null;
            if (!GameController.instance.gameIsPaused) waited += Time.deltaTime;
            if (maxSeconds > 0f && waited > maxSeconds) yield break;
        }
    }

    EnemyController spawnEnemy(EnemyController prefab, PRNG random, bool asBoss)
    {
        if (prefab == null) return null;
        GameController gc = GameController.instance;
        // The factory pool is used first, then the local pool.
        GameObject go = ObjectFactory.instance != null ? ObjectFactory.instance.pooledObject(prefab.gameObject) : enemyPool.nextObjectThatMatches(prefab.gameObject);
        EnemyController enemy = go.GetComponent<EnemyController>();
        // Parented without keeping its world position; the position is set below anyway.
        if (gc.enemyContainer != null) go.transform.SetParent(gc.enemyContainer, false);

        // Without culling transforms the field runs from -5 to 5 in x, at z 20. With margin 0.1,
        // normal enemies then spawn between -4 and 4, and the boss at the centre.
        float left = gc.leftCullingTransform != null ? gc.leftCullingTransform.position.x : -5f;
        float right = gc.rightCullingTransform != null ? gc.rightCullingTransform.position.x : 5f;
        float margin = (right - left) * spawnMarginFraction;
        float z = gc.upperCullingTransform != null ? gc.upperCullingTransform.position.z : 20f;
        // Spawns at the player's height so enemies share the player's plane.
        float y = gc.player != null ? gc.player.transform.position.y : prefab.transform.position.y;
        float x = asBoss ? (left + right) / 2f : random.Range(left + margin, right - margin);
        go.transform.position = new Vector3(x, y, z);
        if (asBoss) enemy.isBoss = true;
        // Turned 180° about y so it faces toward -z, the direction pickups drift.
        go.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        if (DailyMissionController.instance != null) DailyMissionController.instance.LogNewEnemyName(enemy.enemyID);
        enemy.spawn();
        return enemy;
    }

    IEnumerator returnInactiveEnemies()
    {
        while (true)
        {
            // Every half second, inactive objects go back to the local pool.
            enemyPool.returnInactiveObjects();
            yield return new WaitForSeconds(0.5f);
        }
    }
}
