using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WeaponPowerupGun {
    public PlayerGun gun;
    public GameObject gunPrefab;
    public string powerupKey = "weapon_single_gun";
    public float damage = 1f;

    /// <summary>
    /// Spawns the prefab under parent, keeping the prefab's local offset but clearing rotation and
    /// scale.
    /// </summary>
    public void initGun(Transform parent) {
        GameObject thisGun = UnityEngine.Object.Instantiate(gunPrefab, parent);
        gun = thisGun.GetComponent<PlayerGun>();
        thisGun.transform.localPosition = gunPrefab.transform.localPosition;
        thisGun.transform.localEulerAngles = Vector3.zero;
        thisGun.transform.localScale = Vector3.one;
    }

    public void reset() {
        if (gun == null) {
            return;
        }

        gun.restart();
    }

    public void deactivate() {
        if (gun == null) {
            return;
        }

        gun.stop();
    }

    public void activate() {
        if (gun == null) {
            return;
        }

        gun.gameObject.SetActive(true);
        // Guns marked with customDamage keep their own damage value instead of this entry's value.
        if (!gun.customDamage) {
            gun.bulletDamage = damage;
        }
        gun.restart();
    }

    public void shoot(bool shouldBeShooting) {
        if (gun == null) {
            return;
        }

        gun.activateShooting(shouldBeShooting);
    }
}

[System.Serializable]
public class FiringSequenceItem {
    public PlayerGun mainGun;
    public List<PlayerGun> guns = new List<PlayerGun>();

    /// <summary>
    /// Only a strictly higher level counts as better; equal levels return false.
    /// </summary>
    public bool isBetterThan(PlayerGun otherGun) {
        if (mainGun.gunLevel > otherGun.gunLevel) {
            return true;
        }

        return false;
    }

    public bool isTheSameGun(PlayerGun otherGun) {
        if (mainGun == otherGun) {
            return true;
        }

        return false;
    }

    public string description() {
        string description = mainGun.name;
        if (guns.Count > 0) {
            description += " [";
            for (int i = 0; i < guns.Count; i++) {
                if (i > 0) {
                    description += ",";
                }
                description += guns[i].name;
            }
            description += "]";
        }
        return description;
    }

    /// <summary>
    /// Fires the main gun, then every side gun, in this slot for one step of the sequence.
    /// </summary>
    public void shoot(float bulletsPerSecond) {
        if (mainGun != null) {
            mainGun.shootSequenceBullet(bulletsPerSecond);
        }

        for (int i = 0; i < guns.Count; i++) {
            guns[i].shootSequenceBullet(bulletsPerSecond);
        }

        if (Cockpit.visible && CockpitGunBattery.instance) {
            CockpitGunBattery.instance.Fire(this);
        }
    }

    public void clear() {
        guns.Clear();
        mainGun = null;
    }

    public void addGun(PlayerGun theGun) {
        guns.Add(theGun);
    }

    public void setMainGun(PlayerGun theGun) {
        mainGun = theGun;
    }
}

[System.Serializable]
public class GunLoopItem {
    public PlayerGun.GunSoundType gunType;
    public SoundEventType gunLoopClip;
    public int gunTypesForClip;
    [HideInInspector]
    public int gunTypeCount;
}

/// <summary>
/// Owns the player's guns, the rotating firing sequence and the gun sound loop.
/// </summary>
public class GunBattery: MonoBehaviour {
    public string sideAlongAutoUpgradeTable = "auto_upgrade_weapon_table";

    public float bulletsPerSecond = 12f;

    /// <summary>
    /// The slot search in addIndexForGun only uses indexes 0 to 9, so the sequence needs at least
    /// ten slots.
    /// </summary>
    public int startingSequenceLength = 10;

    public List<WeaponPowerupGun> guns = new List<WeaponPowerupGun>();
    [HideInInspector]
    public List<WeaponPowerupGun> startingSequence = new List<WeaponPowerupGun>();
    public Dictionary<string, Bullet> defaultBullets = new Dictionary<string, Bullet>();
    public Dictionary<string, float> defaultInitialDelay = new Dictionary<string, float>();
    public Dictionary<string, float> defaultShotDelay = new Dictionary<string, float>();
    public Dictionary<string, float> defaultDamage = new Dictionary<string, float>();
    [HideInInspector]
    public List<FiringSequenceItem> firingSequence = new List<FiringSequenceItem>();
    public List<GunLoopItem> gunLoops = new List<GunLoopItem>();

    SoundEventType currentGunLoop;

    //variables to help control the clip loop
    int machineGunCounter;
    int laserGunCounter;

    public AudioSourceController currentGunSource;

    PlayerGun defaultGunToUse {
        get {
            if (DailyMissionController.instance) {
                if (DailyMissionController.instance.ModifierIsActive("GunNone") || DailyMissionController.instance.ModifierIsActive("GunNoneToStart")) {
                    return dummyGun;
                }
            }

            return defaultGun;
        }
    }
    [HideInInspector]
    PlayerGun defaultGun;
    public PlayerGun dummyGun;

    private int firingIndex;
    private int gunAddIndex;

    void Awake() {
        // Build a clean firing sequence array that has the correct length (which is a variable that can be adjusted)
        while (firingSequence.Count < startingSequenceLength) {
            firingSequence.Add(new FiringSequenceItem());
        }

        // guns and gunLoops must each have at least one entry; the first gun becomes the default
        // gun.
        guns[0].initGun(transform);
        defaultGun = guns[0].gun;
        currentGunLoop = gunLoops[0].gunLoopClip;
        MDebug.LogPurple("Awake() : "+ currentGunLoop);
    }

    public void setGunLevelNormal() {
        // Empirically, this will run for every new zone - even if the player is not dying, but is just starting a new cut-over:
        if (Time.frameCount == UpgradeController.instance.lastModifierUpgradeFrame) {
            MDebug.LogGreen("[GUN BATTERY] Aborting revert to base loadout - modifiers were applied this frame");
            return;
        }

        MDebug.LogGreen("[GUN BATTERY] revert to base loadout");

        PlayerGun overrideGun = defaultGunToUse;

        //deactivate all the guns
        deactivateAllGuns();

        for (int fseqIdx = 0; fseqIdx < firingSequence.Count; ++fseqIdx) {
            // Clear the existing shoot-sequence -- per-zone start and after life loss
            firingSequence[fseqIdx].clear();

            // Slots past the end of startingSequence get only the default gun, or the dummy gun
            // when a no-gun modifier is active.
            if (startingSequence.Count <= fseqIdx) {
                firingSequence[fseqIdx].setMainGun(overrideGun);
                continue;
            }

            // PlayerGun (from startingSequence) requires personal attention... awake/start not issued;
            if (startingSequence[fseqIdx].gun == null) {
                // Starting guns are created lazily the first time they are needed.
                startingSequence[fseqIdx].initGun(transform);
            }

            if (startingSequence[fseqIdx].gun.isMainGun) {
                firingSequence[fseqIdx].setMainGun(startingSequence[fseqIdx].gun);
            }
            else {
                firingSequence[fseqIdx].setMainGun(overrideGun);
                firingSequence[fseqIdx].addGun(startingSequence[fseqIdx].gun);
            }
        }

        //reset the loop so we don't have a hanging indexoutofbounds
        firingIndex = 0;
        gunAddIndex = 0;
        currentGunLoop = gunLoops[0].gunLoopClip;

        //reset the gun type count
        for (int i = 0; i < gunLoops.Count; i++) {
            gunLoops[i].gunTypeCount = 0;
        }

        //send the reset firing sequence to the cockpit gun battery
        if (Cockpit.visible && CockpitGunBattery.instance) {
            CockpitGunBattery.instance.SetFiringSequence(firingSequence);
        }
    }

    public int addIndexForGun(PlayerGun theGun) {
        //our max search is 10 because then we're just going to gimme something
        int safe = 10;
        while (safe > 0) {
            safe--;

            // Steps 3 slots at a time, wrapping modulo 10: from 0 it visits 3, 6, 9, 2, 5, 8, 1,
            // 4, 7, 0, so ten tries cover every slot.
            gunAddIndex += 3;

            if (gunAddIndex > 9) {
                gunAddIndex -= 10;
            }

            //if the gun isn't a main gun assign it to the next open index
            if (!theGun.isMainGun) {
                return gunAddIndex;
            }

            //if the main gun is better than the main gun at that index, try again
            if (firingSequence[gunAddIndex].isBetterThan(theGun)) {
                continue;
            }

            //if the main gun is the same, it also doesn't qualify
            if (firingSequence[gunAddIndex].isTheSameGun(theGun)) {
                continue;
            }

            return gunAddIndex;
        }

        // -1 means no slot in 0 to 9 could take the main gun.
        return -1;
    }

    public void addGunIntoSequence(PlayerGun theGun) {
        //figure out which gun you want to add it to...right now we're just replacing the main gun for the starting gun and adding side guns from there
        int replaceIndex = addIndexForGun(theGun);

        //if the index is -1 then we've sequenced the max # of guns - let's just make the next stage gun a power up
        if (replaceIndex == -1) {
            // When the sequence is full, a gun name is rolled from the side-along table and
            // activated instead.
            addAutoChangeUpgrade();
            return;
        }

        //hot swap in a new gun
        if (theGun.isMainGun) {
            firingSequence[replaceIndex].setMainGun(theGun);
            //sound controller
            manageDefaultShootLoop(theGun.GunType);
        } else {
            firingSequence[replaceIndex].addGun(theGun);
        }

        if (Cockpit.visible && CockpitGunBattery.instance) {
            CockpitGunBattery.instance.SetFiringSequence(firingSequence);
        }
    }

    public void addAutoChangeUpgrade() {
        MDebug.LogGreen("[GUN BATTERY] Serquence Full: Auto-change powerup to side-along");
        // if the sequence is full, just change the gun type to the next evolution
        string upgradeName = LootDropTableController.instance.dropLoot(sideAlongAutoUpgradeTable);
        activateGunWithName(upgradeName);
    }

    public void activateGunWithName(string gunKey) {
        string lowerCaseKey = gunKey.ToLower();
        // Starts at index 1 so the default gun is never added by name. Every entry whose key
        // matches, ignoring case, is added.
        for (int i = 1; i < guns.Count; i++) {
            if (guns[i].powerupKey.ToLower() == lowerCaseKey) {
                if (guns[i].gun == null) {
                    guns[i].initGun(transform);
                }
                addGunIntoSequence(guns[i].gun);
            }
        }
    }

    public void activateSpecialGunWithName(string gunKey) {
        activateGunWithName(gunKey);
    }

    public void playerDeath() {
        deactivateAllGuns();
        canShoot(false);
    }

    //this doesn't deactivate - this is just to restart from guns
    public void restartAllGuns() {
        for (int i = 0; i < guns.Count; i++) {
            guns[i].reset();
        }
    }

    public void deactivateAllGuns() {
        for (int i = 0; i < guns.Count; i++) {
            guns[i].deactivate();
        }
    }

    public void startGunLoop() {
        if (currentGunSource != null) {
            currentGunSource.stopSource();
        }

        currentGunSource = SoundController.playSoundEvent(currentGunLoop);
    }

    public void endGunLoop() {
        if (currentGunSource != null) {
            currentGunSource.stopSource();
        }

        if (Cockpit.visible && CockpitGunBattery.instance) {
            CockpitGunBattery.instance.StopFiring();
        }
    }

    public void manageDefaultShootLoop(PlayerGun.GunSoundType addedGunType) {
        // Each added gun of a type adds to that type's count; once the count reaches
        // gunTypesForClip, that loop replaces the current one and restarts.
        for (int i = 0; i < gunLoops.Count; i++) {
            if (gunLoops[i].gunType == addedGunType) {
                gunLoops[i].gunTypeCount++;

                if (gunLoops[i].gunTypeCount >= gunLoops[i].gunTypesForClip) {
                    currentGunLoop = gunLoops[i].gunLoopClip;

                    if (currentGunSource != null) {
                        currentGunSource.stopSource();
                    }

                    currentGunSource = SoundController.playSoundEvent(currentGunLoop);
                }
            }
        }
    }

    public void canShoot(bool shoot) {
        if (shoot) { startGunLoop(); } else { endGunLoop(); }

        // Stops any running sequencer first, so repeated calls never leave two of them firing.
        StopAllCoroutines();
        if (shoot) { StartCoroutine(firingSequencer()); }
    }

    private System.Collections.IEnumerator firingSequencer() {
        while (true) {
            if (firingSequence.Count == 0) {
                MDebug.LogRed("NOTHING IN THE FIRING SEQUENCE. BAILING!");
                yield break;
            }

            // Wraps around, which also covers a sequence that became shorter between shots.
            if (firingIndex >= firingSequence.Count) {
                firingIndex = 0;
            }

            firingSequence[firingIndex].shoot(bulletsPerSecond);
            firingIndex++;

            // One slot fires per step: at 12 bullets per second each slot fires every 1/12 s, so
            // 10 slots give a full cycle about every 0.83 s.
            yield return new WaitForSeconds(1f / bulletsPerSecond);
        }
    }

    public string whichGunAmI(PlayerGun gunObject) {
        string gunName = string.Empty;

        // With duplicate matches the last matching key wins; no match gives an empty string.
        for (int i = 0; i < guns.Count; i++) {
            if (guns[i].gun == gunObject) {
                gunName = guns[i].powerupKey;
            }
        }

        return gunName;
    }
}
