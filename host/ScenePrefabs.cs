// The main scene's prefabs and world objects: the player, the carousel, the pooled templates (pilot heads, ships,
// items, terrain tiles, enemies, bullets, coins) and the quests. Art is blank; ids come from the bootstrap script.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the scene's objects as children of the given parents and wires their fields, drawing
    /// ids from Data. Two static fields carry state between calls, so the order matters: Carousel
    /// must run before any Slot call so that slots get the gold piggy head, and Bursts sets
    /// burstCamera before any Target is made.
    /// </summary>
    public static class ScenePrefabs
    {
        // A model the code swaps or recolours: a ModelSwapAnimation over one frame with a renderer.
        static ModelSwapAnimation Model(Transform parent, string name)
        {
            // The swapper gets one child frame, and that frame's material is looked up under the
            // same name as the swapper. The frame is the only entry in modelsToSwap, so a swap has
            // exactly one model to work with.
            var swapper = Kit.Make<ModelSwapAnimation>(name, parent);
            var frame = Kit.Go("frame0", swapper.transform);
            frame.AddComponent<MeshRenderer>().sharedMaterial = Kit.Art<Material>(name);
            swapper.modelsToSwap.Add(frame);
            return swapper;
        }

        /// <summary>
        /// This is a shorthand for the generic builder with the plain Bullet type. It is used for
        /// the player, enemy and Saturn missile bullets.
        /// </summary>
        public static Bullet Bullet(Transform prefabs, string name) => Bullet<Bullet>(prefabs, name);

        public static T Bullet<T>(Transform prefabs, string name) where T : Bullet
        {
            // Every bullet gets a "geometry" child, a Movement heading along local forward, and a
            // trigger box. The box is 0.3 by 0.3 wide and 0.6 long on z, so it is stretched along
            // the direction of travel.
            var bullet = Kit.Make<T>(name, prefabs);
            bullet.bullet = Kit.Go("geometry", bullet.transform);
            bullet.gameObject.AddComponent<Movement>().direction = Vector3.forward;
            var box = bullet.gameObject.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(0.3f, 0.3f, 0.6f);
            return bullet;
        }

        static PlayerGun Gun(Transform prefabs, string name, Bullet bullet, bool main)
        {
            // Each gun has a single muzzle child. Every gun starts at a bullet speed of 20, which
            // callers may override afterwards.
            var gun = Kit.Make<PlayerGun>(name, prefabs);
            gun.bulletPrefab = bullet;
            gun.bulletSpeed = 20f;
            gun.isMainGun = main;
            gun.muzzles = new[] { Kit.Go("muzzle", gun.transform).transform };
            return gun;
        }

        public static PlayerController Player(Transform world, Transform prefabs)
        {
            var go = Kit.Go("Player", world);
            // The player starts at y 1 and z -1 in world space.
            go.transform.position = new Vector3(0f, 1f, -1f);
            var movement = go.AddComponent<MovementTouchControl>();
            var health = go.AddComponent<Health>();
            var player = go.AddComponent<PlayerController>();
            player.playerMovement = movement;
            player.health = health;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(1f, 1f, 1f);
            // The touch speed is 10. With the keyboard, the ship accelerates at 40 up to a cap of
            // 12, so it reaches full speed in 0.3 seconds.
            movement.speed = 10f;
            movement.keyboardAcceleration = 40f;
            movement.keyboardMaxSpeed = 12f;
            movement.stickPowerCurve = Kit.Curve(0f, 1f);
            // No shake below the charge that fires missiles, then a rising one.
            movement.cameraShakeOnFingerUp = AnimationCurve.Linear(movement.minimumUptimeToShoot, 0f, movement.minimumUptimeToShoot + 1f, 1f);
            // The play, hangar, continue and exit spots: the mover finds the scene's tagged anchors itself.
            foreach (string home in new[] { "playerHome", "fitoutHome", "bonusHome", "fitoutHomeExit" }) Kit.keepNull.Add("MovementTouchControl." + home);
            // The head mount, the swapper model and every ship model are parented under this
            // geometry mount, so they all move together with it.
            movement.playerGeometryMount = Kit.Go("Geometry", go.transform).transform;
            player.headMount = Kit.Go("HeadMount", movement.playerGeometryMount).transform;
            player.swapper = Model(movement.playerGeometryMount, "ShipModel");
            var ships = new List<GameObject>();
            // The boolean argument is true only for the first ship id, so just the first ship is
            // set up differently from the rest. If Data.Ships is empty, player.ships ends up as an
            // empty array.
            foreach (string ship in Data.Ships) ships.Add(Kit.Go(ship, movement.playerGeometryMount, ships.Count == 0));
            player.ships = ships.ToArray();
            // The shield visuals are created with false, the same flag the non-first ships get.
            health.shieldVisuals = Kit.Go("ShieldVisuals", go.transform, false);
            health.shieldGenerateAnim = Kit.Make<BBPulsate>("ShieldPulse", go.transform);

            var batteryGo = Kit.Go("GunBattery", go.transform);
            var battery = batteryGo.AddComponent<GunBattery>();
            player.gunBattery = battery;
            // The single, double and side guns all fire this one bullet prefab.
            var playerBullet = Bullet(prefabs, "PlayerBullet");
            var gun = Gun(prefabs, "weapon_single_gun", playerBullet, true);
            var doubleGun = Gun(prefabs, "weapon_double_guns", playerBullet, true);
            // The double gun is given gunLevel 1. The single and side guns keep whatever default
            // the PlayerGun type has.
            doubleGun.gunLevel = 1;
            var sideGun = Gun(prefabs, "weapon_side_along", playerBullet, false);
            battery.guns.Add(new WeaponPowerupGun { gunPrefab = gun.gameObject, powerupKey = "weapon_single_gun" });
            // Keyed by the boost that gives it, as pick-ups and the full-sequence upgrade name it too.
            battery.guns.Add(new WeaponPowerupGun { gunPrefab = doubleGun.gameObject, powerupKey = "item_double_guns" });
            battery.guns.Add(new WeaponPowerupGun { gunPrefab = sideGun.gameObject, powerupKey = "weapon_side_along" });
            // The Missiles boost: a side gun whose missile carries a pulsing head and, where it bursts, knocks back and hurts the enemies around.
            var tomCruze = Bullet<BulletTomCruze>(prefabs, "TomCruzeMissile");
            // The pulsing head is parented under the bullet's geometry child, not under the bullet
            // root.
            tomCruze.headScalar = Kit.Make<BBPulsate>("Head", tomCruze.bullet.transform);
            tomCruze.explosionPower = 4f;
            tomCruze.explosionDamage = 2f;
            var missileGun = Gun(prefabs, "weapon_tom_cruze_missile", tomCruze, false);
            // This overrides the speed of 20 that Gun sets, so the missile gun fires at 15.
            missileGun.bulletSpeed = 15f;
            battery.guns.Add(new WeaponPowerupGun { gunPrefab = missileGun.gameObject, powerupKey = "item_tom_cruze_missile" });
            // The battery gets one sound loop entry, for the machine-gun sound type, and its clip
            // is none.
            battery.gunLoops.Add(new GunLoopItem { gunType = PlayerGun.GunSoundType.machineGun, gunLoopClip = SoundEventType.none });

            // SaturnMissiles is the finger-up gun: MovementTouchControl holds a reference to it,
            // and it fires its own MissileBullet at speed 15.
            var missiles = Kit.Make<SaturnMissiles>("SaturnMissiles", go.transform);
            missiles.bulletPrefab = Bullet(prefabs, "MissileBullet");
            missiles.bulletSpeed = 15f;
            movement.fingerUpGun = missiles;
            return player;
        }

        public static CharacterSelectionController Carousel(Transform world, Transform prefabs, SpecialCharacterController specials)
        {
            var root = Kit.Go("Carousel", world);
            // The carousel sits 50 units below the origin, apart from the player, and it has its
            // own camera.
            root.transform.position = new Vector3(0f, -50f, 0f);
            var csc = root.AddComponent<CharacterSelectionController>();
            csc.stateKey = "character selected";
            csc.defaultItemKey = "goodguy_cat_shooty";
            csc.specials = specials;
            csc.itemSelectionCamera = Kit.Make<Camera>("CarouselCamera", root.transform);
            csc.selectionRoot = Kit.Go("SelectionRoot", root.transform);
            csc.carouselSpacer = csc.selectionRoot.AddComponent<ObjectSpacer>();
            var input = Kit.Make<CarouselInputHandler>("CarouselInput", root.transform);
            input.selector = Kit.Make<CarouselSelector>("CarouselSelector", root.transform);
            input.carouselSlotParent = csc.selectionRoot.transform;
            input.carouselCamera = csc.itemSelectionCamera;
            input.easeOutCurve = Kit.Curve(0f, 1f);
            input.snapTime = 0.25f;
            // A drag only counts once it passes 0.02 of the screen. After a drag, the carousel
            // snaps to a slot in 0.25 seconds along the ease-out curve.
            input.dragThresholdScreenPercentage = 0.02f;
            csc.inputControl = input;
            var nubbins = Kit.Make<TerrainNubbinController>("TerrainNubbins", root.transform);
            nubbins.nubbinSpacer = Kit.Make<ObjectSpacer>("NubbinSpacer", nubbins.transform);
            // Dragging moves the terrain nubbins too, because the input handler's terrainParent is
            // set to the nubbin spacer.
            input.terrainParent = nubbins.nubbinSpacer.transform;
            csc.nubbins = nubbins;
            csc.backdropRenderer = Kit.Make<MeshRenderer>("CarouselBackdrop", root.transform);
            csc.backdropRenderer.sharedMaterial = Kit.Art<Material>("CarouselBackdrop");
            csc.background = csc.backdropRenderer.gameObject.AddComponent<BackgroundTileAnimator>();
            csc.background.myCamera = csc.itemSelectionCamera;

            csc.goldPiggyHeadPrefab = Head(prefabs, "goodguy_piggy_gold").gameObject;
            // The gold piggy head is stored in the static field here, before the Slot calls that
            // follow read it. Any slot built before this line would get a null goldPiggyPrefab.
            goldPiggy = csc.goldPiggyHeadPrefab;
            csc.itemPrefab = Slot<CarouselItemSlot>(prefabs, "CarouselItem").gameObject;
            csc.doublerPrefab = Slot<CarouselCoinDoubler>(prefabs, "CarouselCoinDoubler").gameObject;
            csc.ticketDoublerPrefab = Slot<CarouselTicketDoubler>(prefabs, "CarouselTicketDoubler").gameObject;
            var packs = new List<CarouselHeadPack>();
            // One slot is made per pack defined in the bootstrap script, and it is named and keyed
            // by the pack id. A pack that lists no items gets an empty appearBeforeHead.
            foreach (KeyValuePair<string, List<string>> pack in Data.Packs)
            {
                var p = Slot<CarouselHeadPack>(prefabs, pack.Key);
                p.itemIdKey = pack.Key;
                p.appearBeforeHead = pack.Value.Count > 0 ? pack.Value[0] : "";
                packs.Add(p);
            }
            csc.headPacks = packs.ToArray();
            // Each pack is placed before its own first pilot; no extra pack is inserted before headPackInsertBefore.
            Kit.keepNull.Add("CharacterSelectionController.headPackPrefab");
            // The item group's item prefab is the same CarouselItemSlot that was just built for
            // csc.itemPrefab.
            var group = Kit.Make<CarouselItemGroup>("CarouselItemGroup", prefabs);
            group.itemPrefab = csc.itemPrefab.GetComponent<CarouselItemSlot>();
            csc.itemGroupPrefab = group.gameObject;
            return csc;
        }

        /// <summary>
        /// This is written only by Carousel and read by Slot.
        /// </summary>
        static GameObject goldPiggy;

        static T Slot<T>(Transform prefabs, string name) where T : CarouselItemSlot
        {
            // Every kind of carousel slot gets a mount point, a geometry child, the shared gold
            // piggy head and the black, locked and gold materials.
            var slot = Kit.Make<T>(name, prefabs);
            slot.mountPoint = Kit.Go("Mount", slot.transform).transform;
            slot.geometry = Kit.Go("Geometry", slot.transform);
            slot.goldPiggyPrefab = goldPiggy;
            slot.blackMaterial = Kit.Art<Material>("black");
            slot.lockedMaterial = Kit.Art<Material>("locked");
            slot.goldMaterial = Kit.Art<Material>("gold");
            return slot;
        }

        // A pilot head, pooled by its id.
        static CharacterHead Head(Transform prefabs, string id)
        {
            // The head object is named by the id, and its model is named id plus "_model". For
            // example, the id "goodguy_cat_shooty" gets a child model named
            // "goodguy_cat_shooty_model".
            var head = Kit.Make<CharacterHead>(id, prefabs);
            var info = head.gameObject.AddComponent<SpecialCharacterInformation>();
            // A pilot links to its page when the config (or a build flag) names one under "<id>_url".
            if (!string.IsNullOrEmpty(EnvironmentController.stringForKey(id + "_url"))) info.externalURLKey = id + "_url";
            Model(head.transform, id + "_model");
            return head;
        }

        public static GameObject ShareController(Transform prefabs)
        {
            // The share controller gets a Kino.Diffusion component on its own object.
            var share = Kit.Make<ShareController>("ShareController", prefabs);
            share.diffusionManager = share.gameObject.AddComponent<Kino.Diffusion>();
            return share.gameObject;
        }

        static EnemyController Enemy(Transform prefabs, string id, Bullet bullet, float health, bool homing = true)
        {
            var go = Kit.Go(id, prefabs);
            var enemy = go.AddComponent<EnemyController>();
            enemy.enemyID = id;
            // Enemies start at full health, because health and maxHealth hold the same value.
            enemy.maxHealth = enemy.health = health;
            enemy.geometry = Model(go.transform, id + "_model").gameObject;
            // Homing enemies move at 4 and use MovementZoneHoming. Non-homing enemies move
            // straight at 8 with a plain Movement.
            var mover = homing ? go.AddComponent<MovementZoneHoming>() : go.AddComponent<Movement>();
            mover.speed = homing ? 4f : 8f;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(1.2f, 1f, 1.2f);
            // Each enemy fires the given bullet from an AutoGun child at speed 6, and the gun
            // carries the enemy's id.
            var gun = Kit.Make<AutoGun>("Gun", go.transform);
            gun.bulletPrefab = bullet;
            gun.bulletSpeed = 6f;
            gun.enemyID = id;
            return enemy;
        }

        static GameObject Coin(Transform prefabs, string name)
        {
            // Coins, orbs and tickets all use FreeGiftCoin, and each gets one model named after
            // it.
            var coin = Kit.Make<FreeGiftCoin>(name, prefabs);
            Model(coin.transform, name + "_model");
            return coin.gameObject;
        }

        /// <summary>
        /// Bursts sets this before any Target call, and every wallet target follows this camera.
        /// </summary>
        static Camera burstCamera;

        // A wallet target held at a corner of the burst camera's view.
        static Transform Target(Transform parent, string name)
        {
            var follower = Kit.Make<FrustrumFollowerAtADistance>(name, parent);
            follower.theCamera = burstCamera;
            // The wallet target is held 10 units in front of the burst camera.
            follower.distance = 10f;
            return follower.transform;
        }

        static T Burst<T>(Transform parent, string name, GameObject coin, bool awardsCoins) where T : CoinExplosionController
        {
            // Every burst throws 20 coins into its own Coins child and flies them toward its own
            // wallet target.
            var burst = Kit.Make<T>(name, parent);
            burst.coinParent = Kit.Go("Coins", burst.transform).transform;
            burst.walletTarget = Target(burst.transform, "WalletTarget");
            burst.coinPrefab = coin;
            burst.coinCount = 20;
            burst.awardsCoins = awardsCoins;
            return burst;
        }

        // The coin, XP, health and ticket bursts (BonusCoinExploder) and the free gift box.
        public static void Bursts(Transform world, Transform prefabs, GameController gc)
        {
            // The particle camera has to exist before the first Burst call, because each Burst
            // makes a Target that reads burstCamera.
            burstCamera = Kit.Make<Camera>("ParticleCamera", world);
            // The same GiftCoin prefab serves the coin, coin-shop and free-gift bursts, and these
            // award coins. The XP and health bursts use their own orbs and award none.
            var coin = Coin(prefabs, "GiftCoin");
            var exploder = Kit.Make<BonusCoinExploder>("BonusCoinExploder", world);
            exploder.coinExplosionController = Burst<CoinExplosionController>(exploder.transform, "CoinBurst", coin, true);
            exploder.xpExplosionController = Burst<CoinExplosionController>(exploder.transform, "XPBurst", Coin(prefabs, "XPOrb"), false);
            exploder.healthExplosionController = Burst<CoinExplosionController>(exploder.transform, "HealthBurst", Coin(prefabs, "HealthOrb"), false);
            exploder.coinShopExplosionController = Burst<CoinShopExplosionController>(exploder.transform, "CoinShopBurst", coin, true);
            // The ticket burst is built by hand rather than with Burst: it has no coin count or
            // awardsCoins setting, only a ticket prefab and its own wallet target.
            var tickets = Kit.Make<TicketExplosionController>("TicketBurst", exploder.transform);
            tickets.ticketParent = Kit.Go("Tickets", tickets.transform).transform;
            tickets.walletTarget = Target(tickets.transform, "TicketWalletTarget");
            tickets.giftTicketPrefab = Coin(prefabs, "GiftTicket");
            exploder.ticketExplosionController = tickets;
            var gift = Kit.Make<FreeGiftDisplay>("FreeGiftDisplay", world);
            gift.coinExplosionController = Burst<CoinExplosionController>(gift.transform, "GiftCoinBurst", coin, true);
            gc.freeGiftDisplay = gift;
        }

        // Pooled templates by id, the quests of the playlist and their enemies.
        public static void Templates(ObjectFactory factory, Transform prefabs, PlaylistController playlist)
        {
            // Pilots and items both become heads, so items get a SpecialCharacterInformation and
            // an optional link as well. Ships become bare swapper models.
            foreach (string id in Data.Pilots) factory.templates.Add(Head(prefabs, id).gameObject);
            foreach (string id in Data.Items) factory.templates.Add(Head(prefabs, id).gameObject);
            foreach (string id in Data.Ships) factory.templates.Add(Model(prefabs, id).gameObject);
            foreach (string id in Data.TerrainTiles)
            {
                var tile = Kit.Make<TerrainTile>(id, prefabs);
                Model(tile.transform, id + "_model");
                // A ground tile holds one feature spot, which a building of its loot table fills as the tile leaves the pool.
                if (!id.Contains("_building_"))
                {
                    // Tiles whose id contains "_building_" get neither the feature spot nor the
                    // fill hook.
                    Kit.Make<TerrainFeatureSpawn>("FeatureSpot", tile.transform);
                    tile.gameObject.AddComponent<FeatureSpotFill>();
                }
                factory.templates.Add(tile.gameObject);
            }
            // The target reticle and the default explosion are kept on the factory and are also
            // added to its pool templates.
            factory.targetRetical = Kit.Go("targetRetical", prefabs);
            factory.defaultExplosionTemplate = Kit.Make<PoolableParticleSystem>("defaultExplosionTemplate", prefabs).gameObject;
            factory.templates.Add(factory.targetRetical);
            factory.templates.Add(factory.defaultExplosionTemplate);
            factory.templates.Add(Kit.Go("killonpooling", prefabs));

            // All four enemy types share this one bullet. Health is 1 for grunts and flybys, 4 for
            // toughs and 40 for the boss.
            var enemyBullet = Bullet(prefabs, "EnemyBullet");
            var grunt = Enemy(prefabs, "enemy_grunt", enemyBullet, 1f);
            var tough = Enemy(prefabs, "enemy_tough", enemyBullet, 4f);
            // The flyby is the only enemy without homing, which is why the tutorial uses it.
            var flyby = Enemy(prefabs, "enemy_flyby", enemyBullet, 1f, false);
            var boss = Enemy(prefabs, "enemy_boss", enemyBullet, 40f);
            boss.isBoss = true;

            var tutorial = ScriptableObject.CreateInstance<QuestDefinitionHolder>();
            tutorial.name = "tutorial";
            tutorial.isTutorial = true;
            // The tutorial: one wave of enemies flying straight across the screen, to shoot or let pass.
            tutorial.waves = 1;
            // Three flybys spawn 0.4 seconds apart, so the single wave is fully spawned 0.8
            // seconds after it starts.
            tutorial.enemiesPerWave = 3;
            tutorial.spawnInterval = 0.4f;
            tutorial.waveInterval = 0.5f;
            tutorial.enemies.Add(flyby);
            tutorial.terrainTable = "forest_terrain_table";
            playlist.tutorialQuest = tutorial;
            // The quests keep the pilot's terrain (SpecialCharacterController sets it when the pilot changes).
            for (int i = 0; i < 4; i++)
            {
                var quest = ScriptableObject.CreateInstance<QuestDefinitionHolder>();
                quest.name = "quest_" + (i + 1);
                quest.enemies.Add(grunt);
                if (i > 0) quest.enemies.Add(tough);
                quest.boss = boss;
                playlist.quests.Add(quest);
            }
        }

        // Ids named by the bootstrap script: pilots, ships, items, packs and terrain tiles get a blank model each.
        public static class Data
        {
            public static readonly List<string> Pilots = new List<string>();
            public static readonly List<string> Ships = new List<string>();
            public static readonly List<string> Items = new List<string>();
            public static readonly List<string> TerrainTiles = new List<string>();
            /// <summary>
            /// Each pack id maps to its item ids in the order the script lists them. The first item
            /// decides where the pack sits in the carousel.
            /// </summary>
            public static readonly Dictionary<string, List<string>> Packs = new Dictionary<string, List<string>>();

            /// <summary>
            /// This runs once, on first use of any Data member. If there is no "bootstrap"
            /// resource, every list stays empty, and so do the ships, templates and packs built
            /// from them.
            /// </summary>
            static Data()
            {
                var script = Resources.Load<TextAsset>("bootstrap");
                if (script == null) return;
                foreach (string raw in script.text.Split('\n'))
                {
                    // Lines are split on tabs after a trailing carriage return is dropped. Lines
                    // with fewer than two fields, or whose first field starts with "#", are
                    // skipped.
                    string[] f = raw.TrimEnd('\r').Split('\t');
                    if (f.Length < 2 || f[0].StartsWith("#")) continue;
                    switch (f[0])
                    {
                        case "enableCharacter":
                            // Field 1 is the pilot and field 2 its ship. Field 14, if present, is
                            // a comma list of further ships; for example "a,b" adds a and b.
                            Add(Pilots, f[1]);
                            if (f.Length > 2) Add(Ships, f[2]);
                            if (f.Length > 14) foreach (string s in f[14].Split(',')) Add(Ships, s);
                            break;
                        case "enableItem": Add(Items, f[1]); break;
                        case "defineIAPPack":
                            var items = new List<string>();
                            // Every field from index 2 onward is an item. If the same pack id is
                            // defined again, the later list replaces the earlier one.
                            for (int i = 2; i < f.Length; i++) items.Add(f[i]);
                            Packs[f[1]] = items;
                            break;
                        case "lootEntry":
                            // Only entries whose table name ends in "_terrain_table" or
                            // "_building_table" add the id in field 2 as a terrain tile.
                            if (f.Length > 2 && (f[1].EndsWith("_terrain_table") || f[1].EndsWith("_building_table"))) Add(TerrainTiles, f[2]);
                            break;
                    }
                }
            }

            static void Add(List<string> list, string id)
            {
                // Ids are trimmed. Empty ids, "--" and repeats are dropped, so each list keeps the
                // order in which ids first appear.
                id = id.Trim();
                if (id.Length > 0 && id != "--" && !list.Contains(id)) list.Add(id);
            }
        }
    }

    // A ground tile's hook: each time the pool hands the tile out, its feature spots (TerrainFeatureSpawn) fill afresh.
    public class FeatureSpotFill : MonoBehaviourThatPools
    {
        /// <summary>
        /// A pool hands the tile out again each time, so its feature spots are refilled on every
        /// reuse, not only once.
        /// </summary>
        public override void OnExitPool(MonoBehaviourObjectPool pool)
        {
            // The message reaches this object and all its children. DontRequireReceiver means no
            // error is raised when a tile has nothing that handles randomizeTerrain.
            BroadcastMessage("randomizeTerrain", SendMessageOptions.DontRequireReceiver);
        }
    }
}
