// Scene 1: the main scene. GameController boots the objects in bootstrapObjects, then shows the tutorial or the hangar.
using System.Collections.Generic;
using InControl;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class SceneMain
    {
        /// <summary>
        /// Makes an empty object with a tag and a world position, and returns its transform for the
        /// caller to keep or parent under. The tag must be defined in the project's tag list,
        /// because Unity throws when an unknown tag is assigned.
        /// </summary>
        static Transform Tagged(string name, string tag, Vector3 position, Transform parent = null)
        {
            var go = Kit.Go(name, parent);
            go.tag = tag;
            go.transform.position = position;
            return go.transform;
        }

        /// <summary>
        /// Creates the ScriptableObject in memory rather than loading it from disk. The name is set
        /// because the mission rows find these assets by it, so a typo in a name breaks the match.
        /// </summary>
        static T Asset<T>(string name) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        // The daily missions' objectives, modifiers and packs, matched by name from the mission rows.
        static void Missions(DailyMissionController missions, PlaylistController playlist, Transform prefabs)
        {
            // Each objective's localization keys come from its name. For example, kill_enemies
            // gives nameKey objective_kill_enemies and hintKey objective_kill_enemies_hint.
            missions.allObjectives = new List<Objective>();
            foreach (string name in new[] { "kill_enemies", "collect_coins", "score_points", "escort" })
            {
                var objective = Asset<Objective>(name);
                objective.nameKey = "objective_" + name;
                objective.hintKey = "objective_" + name + "_hint";
                // score_points needs 1000. The other three need 20 of their own unit: 20 kills, 20
                // pick-ups or 20 seconds of escort.
                objective.goalScore = name == "score_points" ? 1000 : 20;
                // What it scores (ObjectiveController): grunt kills, pick-ups of a collectable, seconds of escort, points.
                if (name == "kill_enemies") objective.scoreObject = prefabs.Find("enemy_grunt").gameObject;
                // The grunt for kill_enemies must already sit under Prefabs, because Find returns
                // null for a missing child and the .gameObject read would then throw. Build calls
                // this method only after ScenePrefabs.Templates. The coin and escort targets are
                // instead fresh empty objects made here under the Prefabs root.
                if (name == "collect_coins") objective.scoreObject = Kit.Go("objective_coin", prefabs);
                if (name == "escort") objective.scoreObject = Kit.Go("escort", prefabs);
                missions.allObjectives.Add(objective);
            }
            // The modifiers the code acts on by name: the game runs faster (GameController.accelerationModSpeedFactor),
            // missiles charge faster (MovementTouchControl.missileFastChargeMultiplier); the tag marks the listing plus or minus.
            var acceleration = Asset<GameModifier>("DifficultyAcceleration");
            // Each modifier and the pack get an empty questBlacklist, so no quest is excluded from
            // any of them.
            acceleration.questBlacklist = new List<QuestDefinitionHolder>();
            acceleration.tags.Add("negative");
            var fastCharge = Asset<GameModifier>("MissilesFastCharge");
            fastCharge.questBlacklist = new List<QuestDefinitionHolder>();
            fastCharge.tags.Add("positive");
            // The acceleration modifier is listed on its own and also sits inside pack_hard, so
            // the same instance can be reached either way.
            missions.allModifiers = new List<GameModifier> { fastCharge, acceleration };
            var hard = Asset<GameModifierPack>("pack_hard");
            hard.questBlacklist = new List<QuestDefinitionHolder>();
            hard.modifiers.Add(acceleration);
            missions.allModifierPacks = new List<GameModifierPack> { hard };
            // new List copies the quests present at this moment, and quests added to the playlist
            // later are not in this copy. That is why Build calls Missions only after
            // ScenePrefabs.Templates, which is handed the playlist.
            missions.allQuests = new List<QuestDefinitionHolder>(playlist.quests);
            // Two of these IDs are the table names the ocean and space handlers in Build check.
            // Renaming a table means changing it in both places.
            missions.allTerrainIDs = new List<string> { "forest_terrain_table", "western_terrain_table", "ocean_terrain_table", "space_terrain_table" };
        }

        public static void Build()
        {
            // Prefabs is made with the false flag, the same flag Build uses for the hidden water
            // overlay and space backdrop. Templates parked under it stay out of play.
            var prefabs = Kit.Go("Prefabs", null, false).transform;
            var world = Kit.Go("World").transform;
            var controllers = Kit.Go("Controllers").transform;

            // Cameras: the play camera looks straight down on the play field (y = 1); z runs up the screen.
            var camera = Kit.Make<Camera>("Main Camera", world);
            camera.gameObject.tag = "MainCamera";
            // The camera sits at y = 31, pitched 90° down, with a 30° vertical field of view. At
            // the play plane y = 1, which is 30 units away, the view is 2 × 30 × tan 15° ≈ 16
            // units tall.
            camera.transform.position = new Vector3(0f, 31f, 0f);
            camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            camera.fieldOfView = 30f;
            camera.gameObject.AddComponent<CameraAnimator>();

            // Play field anchors.
            var gc = Kit.Make<GameController>("GameController");
            gc.mainCamera = camera;
            // Only the enemy container and the four homes below get real tags. The culling and
            // boss anchors are reached through these GameController fields instead.
            gc.enemyContainer = Tagged("EnemyContainer", "enemyContainer", Vector3.zero, world);
            // The culling anchors sit 10 units up and down the screen and 9 units to each side.
            // This puts them just past the roughly 16-unit-tall view computed above.
            gc.upperCullingTransform = Tagged("UpperCull", "Untagged", new Vector3(0f, 1f, 10f), world);
            gc.lowerCullingTransform = Tagged("LowerCull", "Untagged", new Vector3(0f, 1f, -10f), world);
            gc.leftCullingTransform = Tagged("LeftCull", "Untagged", new Vector3(-9f, 1f, 0f), world);
            gc.rightCullingTransform = Tagged("RightCull", "Untagged", new Vector3(9f, 1f, 0f), world);
            gc.bossAnchor = Tagged("BossAnchor", "Untagged", new Vector3(0f, 1f, 5f), world);
            // The curve runs linearly from (0, 1) to (20, 1.5). A count of 10 gives 1.25, and
            // counts past 20 stay at 1.5 because the curve clamps at its last key.
            gc.countVsTimeScale = AnimationCurve.Linear(0f, 1f, 20f, 1.5f);
            // No field keeps these four homes, so other code can reach them only by looking them
            // up, and each tag must exist in the project. Along z the player home is at -5, the
            // bonus home at -3 and the fitout home at -1.
            Tagged("PlayerHome", "playerHome", new Vector3(0f, 1f, -5f), world);
            Tagged("FitoutHome", "fitoutHome", new Vector3(0f, 1f, -1f), world);
            Tagged("BonusHome", "bonusHome", new Vector3(0f, 1f, -3f), world);
            // The exit at z = 12 lies past the upper cull at z = 10, off the top of the screen.
            Tagged("FitoutExit", "fitoutExit", new Vector3(0f, 1f, 12f), world);

            // Build flags (GameController sends bootstrap/bootstrapDidComplete to it).
            var buildTime = Kit.Go("BuildTimeConfig", controllers);
            var prefabulator = buildTime.AddComponent<BuildTimePrefabulator>();
            // The prefabulator and the config it points to share one object, so its config
            // "prefab" is this live component and not a separate asset.
            prefabulator.buildTimeConfigPrefab = buildTime.AddComponent<BuildTimeConfig>();
            gc.buildTimeConfigObject = buildTime;
            gc.configController = Kit.Make<ConfigurationController>("ConfigurationController", controllers);

            var localization = Kit.Make<LocalizationController>("LocalizationController", controllers);
            // The English file is loaded once and reused as the English entry of jsonFiles, so
            // both fields hold the same TextAsset. Resources.Load returns null for a name that is
            // not in a Resources folder.
            localization.englishJSON = Resources.Load<TextAsset>("localization_english");
            // This list also drives the languages panel: SceneLanguages makes one button per
            // entry, in this order.
            localization.supportedLanguages = new List<SystemLanguage> { SystemLanguage.English, SystemLanguage.French, SystemLanguage.Arabic };
            localization.jsonFiles = new[]
            {
                new JSONForLanguage { language = SystemLanguage.English, jsonFile = localization.englishJSON },
                new JSONForLanguage { language = SystemLanguage.French, jsonFile = Resources.Load<TextAsset>("localization_french") },
                new JSONForLanguage { language = SystemLanguage.Arabic, jsonFile = Resources.Load<TextAsset>("localization_arabic") },
            };
            localization.interfaceFont = Kit.Art<Font>("InterfaceFont");

            // Sound: one blank clip per event, the character group routed through a mixer.
            var sound = Kit.Make<SoundController>("SoundController", controllers);
            var mixer = Kit.Art<AudioMixer>("MainMixer");
            // Both groups are given the same mixer. Every sound this method adds is routed to
            // sfxGroup; charGroup is set up here but gets no sound from this method.
            sound.library.charGroup = Kit.Art<AudioMixerGroup>("Characters");
            sound.library.charGroup.audioMixer = mixer;
            sound.library.sfxGroup = Kit.Art<AudioMixerGroup>("SFX");
            sound.library.sfxGroup.audioMixer = mixer;
            // There is one entry per enum value, keyed and clipped by the value's name. A new
            // SoundEventType member therefore gets its entry and a clip named after it with no
            // change here.
            foreach (SoundEventType e in System.Enum.GetValues(typeof(SoundEventType)))
                sound.library.sounds.Add(new SoundLibrary.Sound { eventType = e, key = e.ToString(), clips = new[] { Kit.Art<AudioClip>(e.ToString()) }, mixerGroup = sound.library.sfxGroup });
            // The fitout loop is kept outside the event list, has no event type, and is the only
            // sound here marked to loop.
            sound.library.fitoutLoop = new SoundLibrary.Sound { key = "fitoutLoop", clips = new[] { Kit.Art<AudioClip>("fitoutLoop") }, loops = true, mixerGroup = sound.library.sfxGroup };

            var economy = Kit.Make<EconomyController>("EconomyController", controllers);
            var loot = Kit.Make<LootDropTableController>("LootDropTableController", controllers);
            var specials = Kit.Make<SpecialCharacterController>("SpecialCharacterController", controllers);
            gc.specials = specials;
            var difficulty = Kit.Make<DifficultyController>("DifficultyController", controllers);
            var deterministic = Kit.Make<DeterministicController>("DeterministicController", controllers);
            var dailyMissions = Kit.Make<DailyMissionController>("DailyMissionController", controllers);
            var missionsProgress = Kit.Make<DailyMissionsProgressController>("DailyMissionsProgressController", controllers);
            var analytics = Kit.Make<ShootySkiesAnalyticsController>("AnalyticsController", controllers);
            var appsFlyer = Kit.Make<AppsFlyerController>("AppsFlyerController", controllers);
            Kit.Go("AppsFlyerTrackerCallbacks", controllers).AddComponent<AppsFlyerTrackerCallbacks>();
            var attract = Kit.Make<AttractMode>("AttractMode", controllers);
            var achievements = Kit.Make<AchievementController>("AchievementController", controllers);
            var deepLink = Kit.Make<DeepLinkController>("DeepLinkController", controllers);
            // The support-code server: the config key (or a -customerSupportURL flag) names it; empty, the redeem fails.
            Kit.Make<CodeRedeemController>("CodeRedeemController", controllers).customerSupportURL = EnvironmentController.stringForKey("customerSupportURL") ?? "";
            var fonts = Kit.Make<FontBooter>("FontBooter", controllers);
            var heatmap = Kit.Make<HeatmapTouchCollector>("HeatmapTouchCollector", controllers);
            var progression = Kit.Make<ProgressionController>("ProgressionController", controllers);
            var vertical = Kit.Make<VerticalProgressionController>("VerticalProgressionController", controllers);
            var whatsNew = Kit.Make<WhatsNewController>("WhatsNewController", controllers);
            // Unlike most controllers, ZoneController goes under World, and every zone anchor
            // below is its child.
            var zones = Kit.Make<ZoneController>("ZoneController", world);
            // Hover zones: a 3x3 grid read row by row from the back (top of the screen), the back wall, two boss spots.
            var zoneList = new List<Transform>();
            // i % 3 gives the column, x = -5, 0 or 5, and i / 3 gives the row, z = 7, 4 or 1. For
            // example, Zone4 lands at (0, 1, 4) and Zone8 at (5, 1, 1).
            for (int i = 0; i < 9; i++) zoneList.Add(Tagged("Zone" + i, "Untagged", new Vector3(-5f + 5f * (i % 3), 1f, 7f - 3f * (i / 3)), zones.transform));
            // Zone9 to Zone13 line the back wall at z = 9, 3 units apart from x = -6 to x = 6.
            for (int i = 0; i < 5; i++) zoneList.Add(Tagged("Zone" + (9 + i), "Untagged", new Vector3(-6f + 3f * i, 1f, 9f), zones.transform));
            // The two boss spots flank the boss anchor's z = 5, at x = -3 and x = 3.
            zoneList.Add(Tagged("Zone14", "Untagged", new Vector3(-3f, 1f, 5f), zones.transform));
            zoneList.Add(Tagged("Zone15", "Untagged", new Vector3(3f, 1f, 5f), zones.transform));
            // The array order matches the names: indices 0–8 are the grid, 9–13 the back wall and
            // 14–15 the boss spots. Zone index and name number are always equal.
            zones.zones = zoneList.ToArray();
            // The flee points at x = ±14, z = 12 lie beyond both side culls at ±9 and beyond the
            // upper cull at 10.
            zones.fleeZones = new[] { Tagged("FleeLeft", "Untagged", new Vector3(-14f, 1f, 12f), zones.transform), Tagged("FleeRight", "Untagged", new Vector3(14f, 1f, 12f), zones.transform) };
            // The top screen corners use the side culls' x of ±9 and sit at z = 8, inside the
            // upper cull.
            zones.topLeftScreen = Tagged("TopLeftScreen", "Untagged", new Vector3(-9f, 1f, 8f), zones.transform);
            zones.topRightScreen = Tagged("TopRightScreen", "Untagged", new Vector3(9f, 1f, 8f), zones.transform);
            var turnOn = Kit.Make<TurnOnFunctionalityAfterBoot>("TurnOnFunctionalityAfterBoot", controllers);
            var debug = Kit.Make<DebugSettings>("DebugSettings", controllers);
            Kit.Make<OfferController>("OfferController", controllers);
            gc.powerups = Kit.Make<PowerupController>("PowerupController", controllers);
            Kit.Make<ObjectiveController>("ObjectiveController", controllers);
            Kit.Make<UpgradeController>("UpgradeController", controllers);
            Kit.Make<BulletController>("BulletController", controllers);
            Kit.Make<EnemyInfoController>("EnemyInfoController", controllers);
            Kit.Make<FiringTargetController>("FiringTargetController", controllers);
            // The boost carousel: its camera, item root and input, which its bootstrap turns off.
            var slotItems = Kit.Make<SlotItemController>("SlotItemController", controllers);
            // The carousel camera and slot root are children of the controller. They are then
            // handed to the input handler too, so the controller and its input read the same
            // camera and parent.
            slotItems.itemSelectionCamera = Kit.Make<Camera>("ItemCamera", slotItems.transform);
            slotItems.selectionRoot = Kit.Go("ItemSelectionRoot", slotItems.transform);
            slotItems.inputControl = Kit.Make<CarouselInputHandler>("ItemInput", slotItems.transform);
            slotItems.inputControl.carouselCamera = slotItems.itemSelectionCamera;
            slotItems.inputControl.carouselSlotParent = slotItems.selectionRoot.transform;
            Kit.Make<LODController>("LODController", controllers);
            var playlist = Kit.Make<PlaylistController>("PlaylistController", controllers);
            var factory = Kit.Make<ObjectFactory>("ObjectFactory", controllers);
            var autoPlayer = Kit.Make<GameAutoplayer>("GameAutoplayer", controllers);
            // One autoplayer instance is shared by GameController and AttractMode.
            gc.autoPlayer = autoPlayer;
            attract.autoPlayer = autoPlayer;

            // PrizeController goes under World rather than Controllers.
            var prizes = Kit.Make<PrizeController>("PrizeController", world);
            gc.prizes = prizes;

            // Terrain.
            var terrain = Kit.Make<TerrainMachine>("TerrainMachine", world);
            // The machine's own object is the terrain root, and tiles are worked on under a
            // separate TerrainWorkspace.
            terrain.terrainRoot = terrain.gameObject;
            terrain.workspaceRoot = Kit.Go("TerrainWorkspace", world).transform;
            // The tile positions at z = ±15 sit on y = 0, one unit below the play plane at y = 1
            // where the craft and zones live.
            terrain.upperTilePosition = Tagged("UpperTile", "Untagged", new Vector3(0f, 0f, 15f), world);
            terrain.lowerTilePosition = Tagged("LowerTile", "Untagged", new Vector3(0f, 0f, -15f), world);
            // The speed rises linearly from 4 at time 0 to 6 at time 60. At 30 the curve gives 5,
            // and past 60 it stays at 6.
            terrain.treadmillSpeedOverTime = AnimationCurve.Linear(0f, 4f, 60f, 6f);
            terrain.treadmillReverseSpeed = 2f;
            // A row's side tiles sit one tile width (the row spacing: square tiles) either side of its centre tile.
            terrain.leftOffset = new Vector3(-terrain.zSpacing, 0f, 0f);
            // zSpacing is read once here and copied into the offset vectors, so a later change to
            // zSpacing does not move these offsets.
            terrain.rightOffset = new Vector3(terrain.zSpacing, 0f, 0f);
            var treadmill = terrain.gameObject.AddComponent<MovementTreadmill>();
            treadmill.direction = Vector3.forward;
            // The treadmill moves things along +z, up the screen, but it starts still at speed 0;
            // this method does not tie its speed to the curve above.
            treadmill.speed = 0f;
            // The ocean's water overlay and the space backdrop, hidden under the main camera until their table is flown.
            terrain.oceanTerrainTable = "ocean_terrain_table";
            var ocean = terrain.gameObject.AddComponent<SpecialTerrainOcean>();
            ocean.waterOverlay = Kit.Go("WaterOverlay", camera.transform, false);
            // The ocean table name appears on the machine, in this list and in Missions'
            // allTerrainIDs, so renaming the table means changing all three.
            ocean.oceanTableNames = new List<string> { "ocean_terrain_table" };
            var space = terrain.gameObject.AddComponent<SpecialTerrainSpace>();
            var spaceBackdrop = Kit.Go("SpaceBackdrop", camera.transform, false);
            spaceBackdrop.AddComponent<MeshRenderer>().sharedMaterial = Kit.Art<Material>("SpaceBackdrop");
            space.spaceBackground = spaceBackdrop.AddComponent<BackgroundTileAnimator>();
            // The backdrop's animator follows the same main camera it is parented under.
            space.spaceBackground.myCamera = camera;
            space.spaceTableName = new List<string> { "space_terrain_table" };

            // The player's craft.
            var player = ScenePrefabs.Player(world, prefabs);
            // Everything below that needs the craft takes this one reference: touch input, the
            // interface and the autoplayer. That is why the player is built before them.
            gc.player = player;
            gc.playerTarget = player.transform;

            // Input: the event system with InControl's module, the touch plane.
            var eventSystem = Kit.Go("EventSystem");
            eventSystem.AddComponent<EventSystem>();
            var inputModule = eventSystem.AddComponent<InControlInputModule>();
            var controllerSupport = eventSystem.AddComponent<ControllerSupportManager>();
            // The manager is given the InControl module added just above on the same EventSystem
            // object.
            controllerSupport.InputModule = inputModule;
            // The kiosk cabinet's arcade stick and fire button (an arcade encoder's player-one keys), bound in the kiosk build.
            controllerSupport.arcadeFireKey = Key.LeftControl;
            controllerSupport.arcadeUpKey = Key.UpArrow;
            controllerSupport.arcadeDownKey = Key.DownArrow;
            controllerSupport.arcadeLeftKey = Key.LeftArrow;
            controllerSupport.arcadeRightKey = Key.RightArrow;
            var touch = Kit.Make<TouchEventCollector>("TouchEventCollector", world);
            touch.playerCamera = camera;
            touch.player = player;
            touch.gameObject.layer = LayerMask.NameToLayer("playerInput");   // the flight plane the finger's ray hits
            // The mask holds only playerInput, the same layer the collector's object is put on.
            // NameToLayer returns -1 when that layer is not defined in the project.
            touch.playerInputMask = LayerMask.GetMask("playerInput");
            // The box is 200 × 200 and 0.01 thick, far wider than the roughly 16-unit view, so a
            // ray from any screen point lands on it.
            touch.gameObject.AddComponent<BoxCollider>().size = new Vector3(200f, 0.01f, 200f);
            // The finger's highest point sits below the top by the lead the direct mode gives the craft, so it stays on screen.
            touch.screenPointMax = new Vector2(1f, 0.8f);

            // The carousel (pilot selection) with its own camera.
            var carousel = ScenePrefabs.Carousel(world, prefabs, specials);

            // The interface.
            var ui = ScenePanels.Build(gc, player, carousel, prefabs);
            // gc.interfacePanels is set inside ScenePanels.Build, so it can only be read from this
            // point on.
            autoPlayer.panels = gc.interfacePanels;
            autoPlayer.eventCollector = touch;
            autoPlayer.mainRootCanvas = (RectTransform)ui.transform;
            autoPlayer.playerHealth = player.health;
            autoPlayer.characters = carousel;
            // This finds the SlotItemController made earlier in this method, the only one Build
            // creates.
            autoPlayer.items = Object.FindObjectOfType<SlotItemController>();

            // Templates runs before Missions, because Missions looks up the grunt under Prefabs
            // and copies the playlist's quests.
            ScenePrefabs.Templates(factory, prefabs, playlist);
            Missions(dailyMissions, playlist, prefabs);
            ScenePrefabs.Bursts(world, prefabs, gc);
            gc.shareControllerPrefab = ScenePrefabs.ShareController(prefabs);

            // The controllers made above without a variable, such as OfferController,
            // BulletController and LODController, are not in this list. ScenePanels.cockpit is
            // read here, so ScenePanels.Build must have run first, or .gameObject throws.
            gc.bootstrapObjects = new[]
            {
                loot.gameObject, analytics.gameObject, economy.gameObject, specials.gameObject, difficulty.gameObject, deterministic.gameObject,
                appsFlyer.gameObject, attract.gameObject, achievements.gameObject, camera.gameObject,
                dailyMissions.gameObject, missionsProgress.gameObject, deepLink.gameObject, fonts.gameObject,
                heatmap.gameObject, progression.gameObject, vertical.gameObject, whatsNew.gameObject, zones.gameObject,
                turnOn.gameObject, terrain.gameObject, ScenePanels.cockpit.gameObject,
                gc.menuController.gameObject, carousel.gameObject, autoPlayer.items.gameObject, controllerSupport.gameObject, debug.gameObject,
            };
            // The ScenePanels static storeBoot is added after the rest. Append and ToArray build a
            // new array, which replaces the old one.
            gc.bootstrapObjects = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Append(gc.bootstrapObjects, ScenePanels.storeBoot));
            Kit.Finish();
        }
    }
}
