/*
 * Runs one objective at a time through Idle, Playing and then Completed or Failed.
 * StartNewObjective resets the counters and subscribes once to enemy deaths, score changes and
 * clears. Those callbacks and Update feed addScore, which completes the objective when the goal is
 * reached, while Update fails it once the time limit passes. Completion records the objective's
 * type and variant in the player's saved strings and completes the current daily mission. Counting
 * happens only while the game is in game mode and unpaused.
 */
using System.Collections.Generic;
using UnityEngine;

// Tracks the daily mission's objective during a round: counts kills of the objective's enemy, pick-ups of its
// collectable (spawned ahead of the player), seconds of escort or, with no score object, the round's points, and
// completes or fails it.
public class ObjectiveController : SingletonMono<ObjectiveController>
{
    public Objective currentObjective;
    public int objectiveCurrentScore;
    public ObjectivePlayState playState = ObjectivePlayState.Idle;

    /// <summary>
    /// Seconds between collectable spawns; the first spawn comes a full interval after the
    /// objective starts.
    /// </summary>
    public float collectableSpawnInterval = 3f;
    public float collectableSpeed = 4f;
    /// <summary>
    /// Pickup distance in world units, measured on the X/Z plane only.
    /// </summary>
    public float pickupRadius = 1.2f;

    /// <summary>
    /// Both keys hold a '|'-joined set of lower-cased names in the player's saved strings.
    /// </summary>
    const string typesKey = "ObjectiveTypesCompleted";
    const string variantsKey = "ObjectiveVariantsCompleted";

    readonly List<GameObject> collectables = new List<GameObject>();
    float spawnCountdown;
    float escortTimer;
    float elapsed;
    bool observing;

    /// <summary>
    /// Each read parses the saved string again.
    /// </summary>
    public int numObjectiveTypesCompleted { get { return completedSet(typesKey).Count; } }
    public int numObjectiveVariantsCompleted { get { return completedSet(variantsKey).Count; } }

    public void StartNewObjective(Objective objective)
    {
        clearCollectables();
        currentObjective = objective;
        objectiveCurrentScore = 0;
        elapsed = 0f;
        escortTimer = 0f;
        spawnCountdown = collectableSpawnInterval;
        if (objective == null)
        {
            playState = ObjectivePlayState.Idle;
            return;
        }

        DailyMission mission = DailyMissionController.instance != null ? DailyMissionController.instance.currentDailyMission : null;
        // A cumulative objective resumes from the score that the mission has carried over from
        // earlier rounds.
        if (objective.cumulativeScore && mission != null)
        {
            objectiveCurrentScore = mission.cumulativeScore;
        }
        playState = ObjectivePlayState.Playing;

        // The flag registers the three observers only once for the life of this controller,
        // however many objectives are started.
        if (!observing)
        {
            observing = true;
            NotificationServer.instance.addObserver(gameObject, "EnemyDidDieNotification", enemyDidDie);
            NotificationServer.instance.addObserver(gameObject, "PlayerScoreDidChange", scoreDidChange);
            NotificationServer.instance.addObserver(gameObject, "GameShouldClearNotification", clearCollectables);
        }
        MDebug.LogChatreuse("[OBJECTIVE] start " + objective.name + " goal " + objective.goalScore);
    }

    public void EndObjective()
    {
        clearCollectables();
        currentObjective = null;
        objectiveCurrentScore = 0;
        playState = ObjectivePlayState.Idle;
    }

    public void TicketExplosion(int tickets, float delay)
    {
        AnimationHelper.playAfterDelay(this, delay, () =>
        {
            BonusCoinExploder exploder = FindObjectOfType<BonusCoinExploder>();
            if (exploder != null)
            {
                exploder.explodeTickets(tickets);
            }
        });
    }

    bool isCounting
    {
        get
        {
            // While this is false (paused, or out of game mode), neither elapsed time, escort
            // seconds nor events are counted.
            return currentObjective != null && playState == ObjectivePlayState.Playing && GameController.instance != null
                && GameController.instance.isInGameMode() && !GameController.instance.gameIsPaused;
        }
    }

    /// <summary>
    /// An escort is recognised by the score object's name containing escort, in any case.
    /// </summary>
    bool isEscort { get { return currentObjective.scoreObject != null && currentObjective.scoreObject.name.ToLower().Contains("escort"); } }

    EnemyController scoreEnemy
    {
        get
        {
            // The score object may be an EnemyController or a GameObject carrying one; anything
            // else gives null.
            GameObject go = currentObjective.scoreObject as GameObject;
            if (go != null) return go.GetComponent<EnemyController>();
            return currentObjective.scoreObject as EnemyController;
        }
    }

    void enemyDidDie(object note)
    {
        if (!isCounting || isEscort) return;
        // The note is expected to be the dead EnemyController, and other notes are ignored;
        // enemies match on enemyID regardless of case, scoring one point per kill.
        EnemyController enemy = note as EnemyController;
        EnemyController wanted = scoreEnemy;
        if (enemy == null || wanted == null) return;
        if (string.Equals(enemy.enemyID, wanted.enemyID, System.StringComparison.OrdinalIgnoreCase))
        {
            addScore(1);
        }
    }

    // An objective with nothing to kill, collect or escort counts the round's points.
    void scoreDidChange(object note)
    {
        // The note must be a boxed int, and it is added as it stands.
        if (!isCounting || currentObjective.scoreObject != null || !(note is int)) return;
        addScore((int)note);
    }

    void Update()
    {
        if (!isCounting) return;

        elapsed += Time.deltaTime;
        // A timeLimit of zero or less means no limit; with 60, the objective fails on the first
        // counted frame past 60 seconds.
        if (currentObjective.timeLimit > 0f && elapsed > currentObjective.timeLimit)
        {
            fail();
            return;
        }

        if (isEscort)
        {
            escortTimer += Time.deltaTime;
            // Scores one point per whole second and carries the remainder, so a 2.5 second frame
            // scores 2 and keeps 0.5. The state check stops the loop once a point completes the
            // objective.
            while (escortTimer >= 1f && playState == ObjectivePlayState.Playing)
            {
                escortTimer -= 1f;
                NotificationServer.instance.postNotification("EscortScoreDidIncrement");
                addScore(1);
            }
            return;
        }

        // Collectables apply only when the score object is a GameObject without an
        // EnemyController.
        if (scoreEnemy == null && currentObjective.scoreObject is GameObject)
        {
            updateCollectables();
        }
    }

    void updateCollectables()
    {
        spawnCountdown -= Time.deltaTime;
        if (spawnCountdown <= 0f)
        {
            spawnCountdown = collectableSpawnInterval;
            spawnCollectable();
        }

        Transform player = GameController.instance.player != null ? GameController.instance.player.transform : null;
        // Distance moved this frame toward negative Z: speed 4, a 0.02 second frame and gameplay
        // speed 1.5 give 0.12 units.
        float step = collectableSpeed * Time.deltaTime * GameController.instance.GetGamePlaySpeed();
        // Walking the list backwards lets RemoveAt drop entries without skipping the next one.
        for (int i = collectables.Count - 1; i >= 0; i--)
        {
            GameObject c = collectables[i];
            // Unity's null check also catches clones destroyed elsewhere.
            if (c == null)
            {
                collectables.RemoveAt(i);
                continue;
            }
            c.transform.position += Vector3.back * step;
            Vector3 p = c.transform.position;
            if (player != null && new Vector2(p.x - player.position.x, p.z - player.position.z).magnitude < pickupRadius)
            {
                collectables.RemoveAt(i);
                Destroy(c);
                NotificationServer.instance.postNotification("GotObjectiveCollectable");
                addScore(1);
                // complete() has emptied the list, so the loop must stop before indexing it again.
                if (playState != ObjectivePlayState.Playing) return;
            }
            else if (GameController.positionIsOutsideCullingBounds(p))
            {
                collectables.RemoveAt(i);
                Destroy(c);
            }
        }
    }

    void spawnCollectable()
    {
        GameController gc = GameController.instance;
        if (gc.upperCullingTransform == null || gc.leftCullingTransform == null || gc.rightCullingTransform == null) return;
        // Positions come from the PRNG that DeterministicController returns for this key, not from
        // UnityEngine.Random.
        PRNG random = DeterministicController.instance.RandomForKey("ObjectiveGoalSpawns");
        float left = gc.leftCullingTransform.position.x;
        float right = gc.rightCullingTransform.position.x;
        // Keeps spawns out of the outer 15% on each side: with left -5 and right 5, the margin is
        // 1.5 and x falls in [-3.5, 3.5).
        float margin = (right - left) * 0.15f;
        // Spawns at the player's height (or 0 without a player) on the upper culling edge's Z, so
        // the collectable travels down the field toward the player.
        Vector3 position = new Vector3(random.Range(left + margin, right - margin), gc.player != null ? gc.player.transform.position.y : 0f,
            gc.upperCullingTransform.position.z);
        GameObject c = Instantiate((GameObject)currentObjective.scoreObject);
        c.transform.position = position;
        c.SetActive(true);
        collectables.Add(c);
    }

    /// <summary>
    /// Also runs on GameShouldClearNotification and whenever an objective starts, ends, completes
    /// or fails.
    /// </summary>
    void clearCollectables()
    {
        for (int i = 0; i < collectables.Count; i++)
        {
            if (collectables[i] != null) Destroy(collectables[i]);
        }
        collectables.Clear();
    }

    void addScore(int amount)
    {
        objectiveCurrentScore += amount;
        // For a cumulative objective, the mission's cumulativeScore is overwritten with the
        // running total, so a later round resumes from it.
        DailyMission mission = DailyMissionController.instance.currentDailyMission;
        if (currentObjective.cumulativeScore && mission != null)
        {
            mission.cumulativeScore = objectiveCurrentScore;
        }
        if (objectiveCurrentScore >= currentObjective.goalScore)
        {
            complete();
        }
    }

    void complete()
    {
        playState = ObjectivePlayState.Completed;
        clearCollectables();
        // Types are keyed by icon, falling back to name, and variants by name. For example,
        // objectives KillA and KillB that share the icon kill add one type and two variants.
        addCompleted(typesKey, string.IsNullOrEmpty(currentObjective.icon) ? currentObjective.name : currentObjective.icon);
        addCompleted(variantsKey, currentObjective.name);
        MDebug.LogChatreuse("[OBJECTIVE] completed " + currentObjective.name);
        DailyMission mission = DailyMissionController.instance.currentDailyMission;
        if (mission != null)
        {
            mission.Complete();
        }
        NotificationServer.instance.postNotification("ObjectiveWasCompleted");
    }

    void fail()
    {
        playState = ObjectivePlayState.Failed;
        clearCollectables();
        MDebug.LogChatreuse("[OBJECTIVE] failed " + currentObjective.name);
        NotificationServer.instance.postNotification("ObjectiveWasFailed");
    }

    static HashSet<string> completedSet(string key)
    {
        // Missing or empty saved text gives an empty set, and empty pieces from doubled separators
        // are dropped.
        HashSet<string> set = new HashSet<string>();
        string saved = EconomyController.playerStringForKey(key, null);
        if (!string.IsNullOrEmpty(saved))
        {
            foreach (string s in saved.Split('|'))
            {
                if (s.Length > 0) set.Add(s);
            }
        }
        return set;
    }

    static void addCompleted(string key, string value)
    {
        HashSet<string> set = completedSet(key);
        // Values are stored lower-cased, and the saved string is rewritten only when the value is
        // new to the set.
        if (set.Add(value.ToLower()))
        {
            EconomyController.setPlayerStringForKey(key, string.Join("|", set));
        }
    }
}
