using System;
using System.Collections.Generic;
using Ellavex;
using UnityEngine;

/****
 * ZoneController works by having an array of scene GameObjects.
 * These objects may be moved around (that's why ZoneController
 * has an Update method!) but their identity does
 * not change. The array itself is immutable.
 * 
 * Clients use ZoneController by calling `lookingForZone`. This
 * means that the pointer held by one object is updated to point
 * to one of the ZC array's contents.
 * 
 * The relationship between ZC and its clients is stored in
 * the `lookers` list.
 * 
 * ZC has a secondary mapping from enumerated `GameZoneType`
 * types to a list of indices in the array. This is sort of
 * like indexing in C++ with `std::map`. At game runtime,
 * if you ask for a random `GameZoneType` you're actually just
 * getting one of possibly many indices in the array.
 * 
 * ZC has an intermediate buffer `buckets` which is emptied
 * and refilled on every Update. Each `ZoneBucket` in the
 * list corresponds to one index in the array.
 * 
 * ZC has optimizations built-in to reduce the number of "clients"
 * per "zone" as much as can be done with random assignment.
 * 
 */
[Serializable]
public class LookingForZone {
    /// <summary>
    /// One client's request: which mover, which zone type, and the callback that receives its
    /// target.
    /// </summary>
    public Movement theMover;
    public GameZoneType zoneType;
    public Action<Transform> setTargetAction;
    /// <summary>
    /// A negative index means unassigned; Update picks a fresh zone for it.
    /// </summary>
    public int zoneIndex = -1;

    public LookingForZone(Movement mover, GameZoneType zone, Action<Transform> targetAction, int startingIndex) {
        theMover = mover;
        zoneType = zone;
        setTargetAction = targetAction;
        zoneIndex = startingIndex;
    }

    public void updateTarget(Transform newTarget) {
        if (setTargetAction == null) return;
        setTargetAction(newTarget);
    }
}

[Serializable]
public class ZoneBucket {
    public List<LookingForZone> items = new List<LookingForZone>();
    public Transform zoneTarget;

    public void empty() { items.Clear(); }

    /// <summary>
    /// The target is pushed on every add, since buckets are refilled each frame.
    /// </summary>
    public void addItem(LookingForZone theItem) {
        theItem.updateTarget(zoneTarget);
        items.Add(theItem);

        // Hot miss optimization
        if (items.Count < 2) return;

        // Every item after the first is unassigned, so next frame they roll again and may spread
        // to emptier zones.
        for (var i = 1; i < items.Count; i++) items[i].zoneIndex = -1;
    }
}

public class ZoneController : MonoBehaviour {
    private static ZoneController sharedInstance;
    public Transform topLeftScreen;
    public Transform topRightScreen;

    public Transform[] zones;

    public Transform[] fleeZones;
    private bool hasBooted;

    private readonly List<ZoneBucket> buckets = new List<ZoneBucket>();
    private readonly List<LookingForZone> lookers = new List<LookingForZone>();
    private readonly List<LookingForZone> lookingSwap = new List<LookingForZone>();

    private readonly Dictionary<GameZoneType, List<int>> zoneMap = new Dictionary<GameZoneType, List<int>>();

    /// <summary>
    /// Finds the scene instance lazily and caches it; logs and returns null if none exists.
    /// </summary>
    public static ZoneController instance {
        get {
            if (sharedInstance == null) {
                sharedInstance = FindObjectOfType<ZoneController>();
                if (sharedInstance == null) {
                    MDebug.LogError(
                        "Could not locate a ZoneController object. You have to have exactly one ZoneController in the scene.");
                    return null;
                }
            }

            return sharedInstance;
        }
    }

    public void bootstrap() {
        fillZoneMap();
        NotificationServer.instance.addObserver(gameObject, "GameShouldClearNotification", gameShouldClearNotification);

        hasBooted = true;
    }

    /// <summary>
    /// The order matters: buckets are emptied and dead movers dropped before anyone is re-added.
    /// </summary>
    private void Update() {
        if (!hasBooted) return;
        emptyBuckets();
        cleanOutLookers();

        for (var eye = 0; eye < lookers.Count; eye++) {
            if (lookers[eye].zoneIndex < 0) lookers[eye].zoneIndex = randomZoneIndex(lookers[eye].zoneType);
            buckets[lookers[eye].zoneIndex].addItem(lookers[eye]);
        }
    }

    private void emptyBuckets() {
        for (var bukkit = 0; bukkit < buckets.Count; bukkit++) buckets[bukkit].empty();
    }

    private void cleanOutLookers() {
        lookingSwap.Clear();
        for (var eye = 0; eye < lookers.Count; eye++) {
            // Destroyed Unity objects compare equal to null, so dead movers drop out here.
            if (lookers[eye].theMover == null) continue;
            lookingSwap.Add(lookers[eye]);
        }

        lookers.Clear();
        lookers.AddRange(lookingSwap);
    }

    private void gameShouldClearNotification(object note) { }

    public void remove(Movement mover) {
        for (var i = 0; i < lookers.Count; i++)
            if (lookers[i].theMover == mover) {
                lookers.RemoveAt(i);
                return;
            }
    }

    /// <summary>
    /// Re-requesting for a mover already listed replaces its request in place rather than adding a
    /// duplicate.
    /// </summary>
    public void lookingForZone(Movement mover, GameZoneType zone, Action<Transform> theAction) {
        for (var i = 0; i < lookers.Count; i++)
            if (lookers[i].theMover == mover) {
                lookers[i].zoneType = zone;
                lookers[i].setTargetAction = theAction;
                lookers[i].zoneIndex = randomZoneIndex(zone);
                return;
            }

        lookers.Add(new LookingForZone(mover, zone, theAction, randomZoneIndex(zone)));
    }

    public Transform fleeTarget() { return fleeZones[UnityEngine.Random.Range(0, fleeZones.Length)]; }

    public void fillZoneMap() {
        for (var i = 0; i < zones.Length; i++) {
            var bukkit = new ZoneBucket();
            bukkit.zoneTarget = zones[i];
            buckets.Add(bukkit);
        }

        // Indices assume at least 14 zones, 16 for bossCenterZone; a shorter array makes Update
        // index past the buckets.
        setZoneIndexes(GameZoneType.any, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13);

        setZoneIndexes(GameZoneType.back, 0, 1, 2);
        setZoneIndexes(GameZoneType.midHorizontal, 3, 4, 5);
        // Zones 0-8 form a 3x3 grid read row by row from the back, so 1, 4 and 7 are the middle
        // column.
        setZoneIndexes(GameZoneType.midVertical, 1, 4, 7);
        setZoneIndexes(GameZoneType.front, 6, 7, 8);
        setZoneIndexes(GameZoneType.left, 0, 3, 6);
        setZoneIndexes(GameZoneType.right, 2, 5, 8);

        setZoneIndexes(GameZoneType.diagLeftToRight, 0, 4, 8);
        setZoneIndexes(GameZoneType.diagRightToLeft, 2, 4, 6);

        setZoneIndexes(GameZoneType.plus, 1, 4, 7, 3, 5);
        setZoneIndexes(GameZoneType.corners, 0, 2, 8, 6);

        setZoneIndexes(GameZoneType.backSix, 0, 1, 2, 3, 4, 5);
        setZoneIndexes(GameZoneType.frontSix, 6, 7, 8, 3, 4, 5);
        setZoneIndexes(GameZoneType.rightSix, 1, 2, 4, 5, 7, 8);
        setZoneIndexes(GameZoneType.leftSix, 0, 1, 3, 4, 6, 7);

        setZoneIndexes(GameZoneType.backCenter, 1);
        setZoneIndexes(GameZoneType.midCenter, 4);
        setZoneIndexes(GameZoneType.frontCenter, 7);

        setZoneIndexes(GameZoneType.backOuter, 0, 2);
        setZoneIndexes(GameZoneType.midOuter, 3, 5);
        setZoneIndexes(GameZoneType.frontOuter, 6, 8);

        setZoneIndexes(GameZoneType.backWall, 9, 10, 11, 12, 13);
        setZoneIndexes(GameZoneType.surrounded, 6, 8, 3, 5, 0, 1, 2);

        setZoneIndexes(GameZoneType.bossCenterZone, 4, 14, 15);
    }

    private void setZoneIndexes(GameZoneType type, params int[] indexes) {
        zoneMap[type] = new List<int>(indexes);
    }

    /// <summary>
    /// Unmapped types fall back to 4, the grid centre.
    /// </summary>
    public int randomZoneIndex(GameZoneType zoneType) {
        if (zoneMap.ContainsKey(zoneType)) return zoneMap[zoneType].randomElement();
        return 4;
    }
}
