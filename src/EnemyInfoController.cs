/*
 * Tracks every known enemy type and every enemy registered in the round. EnemyController.spawn
 * registers enemies, and death or culling unregisters them. liveEnemies also prunes destroyed or
 * inactive entries, so queries such as range search and knock-back see only living enemies. The
 * targeting sequence places pooled markers on random targetable enemies, retrying every half
 * second when none exist.
 */
using System.Collections.Generic;
using UnityEngine;

// Knows every kind of enemy (from the inspector list and from the enemies that spawn) and the enemies alive in the
// round: range queries, explosion knock-back, kill count, and the targeting computer's markers.
public class EnemyInfoController : MonoBehaviour
{
    public List<EnemyInfo> enemyInfos = new List<EnemyInfo>();
    public EnemyTargetUI targetUIPrefab;
    public int totalEnemyKilledCount;

    /// <summary>
    /// Can hold killed, destroyed or inactive entries until liveEnemies prunes them.
    /// </summary>
    readonly List<EnemyController> activeEnemies = new List<EnemyController>();
    readonly MonoBehaviourObjectPool targetPool = new MonoBehaviourObjectPool();
    bool targeting;

    static EnemyInfoController sharedInstance;
    public static EnemyInfoController instance
    {
        get
        {
            // Only finds an existing controller and never creates one, so this can return null.
            if (sharedInstance == null)
            {
                sharedInstance = FindObjectOfType<EnemyInfoController>();
                if (sharedInstance == null)
                {
                    MDebug.LogError("Could not locate an EnemyInfoController object. You have to have exactly one EnemyInfoController in the scene.");
                }
            }
            return sharedInstance;
        }
    }

    void Start()
    {
        NotificationServer.instance.addObserver(gameObject, "targetNewEnemy", targetNewEnemy);
        NotificationServer.instance.addObserver(gameObject, "GameShouldClearNotification", gameShouldClear);
    }

    public List<string> allEnemyIDs
    {
        get
        {
            List<string> ids = new List<string>();
            for (int i = 0; i < enemyInfos.Count; i++) ids.Add(enemyInfos[i].enemyID);
            return ids;
        }
    }

    public EnemyInfo infoForEnemy(string enemyID)
    {
        if (string.IsNullOrEmpty(enemyID)) return null;
        for (int i = 0; i < enemyInfos.Count; i++)
        {
            // Enemy IDs match ignoring case, so "Drone" finds "drone".
            if (string.Equals(enemyInfos[i].enemyID, enemyID, System.StringComparison.OrdinalIgnoreCase)) return enemyInfos[i];
        }
        return null;
    }

    public void registerEnemy(EnemyController enemy)
    {
        // Enemy types missing from the inspector list are learned when they first spawn. Their
        // tags are copied, and bosses also get "boss".
        if (infoForEnemy(enemy.enemyID) == null && !string.IsNullOrEmpty(enemy.enemyID))
        {
            EnemyInfo info = new EnemyInfo { enemyID = enemy.enemyID, tags = new List<string>(enemy.tags) };
            if (enemy.isBoss && !info.matchesTag("boss")) info.tags.Add("boss");
            enemyInfos.Add(info);
        }
        // Duplicates are skipped, so respawning a pooled enemy does not list it twice.
        if (!activeEnemies.Contains(enemy)) activeEnemies.Add(enemy);
    }

    public void unregisterEnemy(EnemyController enemy)
    {
        activeEnemies.Remove(enemy);
    }

    public List<EnemyController> liveEnemies()
    {
        List<EnemyController> live = new List<EnemyController>();
        // Runs backwards so RemoveAt does not skip the entry after a removed one.
        for (int i = activeEnemies.Count - 1; i >= 0; i--)
        {
            EnemyController e = activeEnemies[i];
            if (e == null || !e.gameObject.activeInHierarchy)
            {
                activeEnemies.RemoveAt(i);
                continue;
            }
            // Killed enemies stay in the list until they are unregistered or deactivated, but they
            // are never returned.
            if (!e.killed) live.Add(e);
        }
        return live;
    }

    public List<EnemyController> enemiesWithinRange(Vector3 origin, float range)
    {
        List<EnemyController> found = liveEnemies().FindAll(e => Vector3.Distance(e.transform.position, origin) <= range);
        // Sorted nearest first.
        found.Sort((a, b) => Vector3.Distance(a.transform.position, origin).CompareTo(Vector3.Distance(b.transform.position, origin)));
        return found;
    }

    public void knockbackAllActiveEnemies(Vector3 origin, float power, float damage)
    {
        // The radius is at least 1, even when power is 0.
        float radius = Mathf.Max(power, 1f);
        foreach (EnemyController enemy in liveEnemies())
        {
            Vector3 offset = enemy.transform.position - origin;
            // Distance and push direction are taken in the horizontal plane only.
            offset.y = 0f;
            float distance = offset.magnitude;
            if (distance > radius) continue;
            // An enemy exactly at the origin is pushed along world forward.
            Vector3 push = distance > 0.001f ? offset / distance : Vector3.forward;
            // Pushes the enemy outward by half its overlap with the radius: radius 4 and distance
            // 1 move it 1.5. Bosses take the damage but are not moved.
            if (!enemy.isBoss) enemy.setOffcoursePosition(enemy.transform.position + push * (radius - distance) * 0.5f);
            enemy.takeDamage(damage);
        }
    }

    public void activateTargetingSequence()
    {
        targeting = true;
        targetNewEnemy();
    }

    public void endTargetingSequence()
    {
        targeting = false;
        targetPool.returnAllObjects();
    }

    void targetNewEnemy()
    {
        if (!targeting || targetUIPrefab == null || GameController.instance == null) return;
        List<EnemyController> targets = GameController.instance.currentlyTargetableEnemyControllers();
        if (targets.Count == 0)
        {
            // With no targets, tries again after half a second for as long as targeting is on.
            AnimationHelper.playAfterDelay(this, 0.5f, targetNewEnemy);
            return;
        }
        GameObject marker = targetPool.nextObjectThatMatches(targetUIPrefab.gameObject);
        EnemyTargetUI ui = marker.GetComponent<EnemyTargetUI>();
        // Targets are picked at random, so one enemy can receive several markers.
        ui.enemyTargeting = targets[Random.Range(0, targets.Count)];
        marker.transform.position = ui.enemyTargeting.transform.position;
    }

    void gameShouldClear()
    {
        // Forgets every enemy and recalls all markers without touching the enemies' own state.
        activeEnemies.Clear();
        targetPool.returnAllObjects();
    }
}
