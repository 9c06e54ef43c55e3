// The pilot screens: the carousel's slots, selector and buttons, the pilot detail and unlock pages, and the two
// prize machines (coins and golden tickets) with their choice, buy and back buttons.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class ScenePanels
    {
        static void Pilots(GameController gc, MenuController menu, CharacterSelectionController carousel)
        {
            // Slots are picked by the selector's trigger at the carousel's centre; spacing keeps one slot in it.
            var slots = new List<CarouselItemSlot> { carousel.itemPrefab.GetComponent<CarouselItemSlot>(),
                carousel.doublerPrefab.GetComponent<CarouselItemSlot>(), carousel.ticketDoublerPrefab.GetComponent<CarouselItemSlot>() };
            slots.AddRange(carousel.headPacks);
            foreach (var slot in slots)
            {
                slot.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.5f, 4f, 1f);
                slot.gameObject.AddComponent<CarouselSlot>();
                slot.gameObject.AddComponent<CarouselMoveOnSelect>().geometry = slot.geometry;
            }
            carousel.carouselSpacer.horizontalSpace = 2f;
            // Each pilot is a group of its normal and gold variant; a flip turns the group (kiosk builds drop gold at bootstrap).
            carousel.useItemGroups = true;
            carousel.useGoldPilots = true;
            // A terrain nubbin for each pilot block the bootstrap script sets.
            var script = Resources.Load<TextAsset>("bootstrap");
            if (script != null)
                foreach (string line in script.text.Split('\n'))
                {
                    string[] f = line.TrimEnd('\r').Split('\t');
                    if (f.Length < 2 || f[0] != "setCharacterBlock") continue;
                    var nubbin = Kit.Make<TerrainNubbin>(f[1] + "Nubbin", carousel.nubbins.nubbinSpacer.transform);
                    nubbin.characterPackID = f[1];
                    nubbin.floaty = nubbin.gameObject.AddComponent<BBFloaty>();
                }
            var input = carousel.inputControl;
            var trigger = input.selector.gameObject.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = Vector3.one * 0.5f;
            input.stickSensitivity = 8f;
            input.stickPowerCurve = 1f;
            input.arcadeStickSpeed = 8f;
            input.maxDirectionTapTime = 0.3f;
            input.stopDriftVelocityScreenPercentage = 0.001f;
            input.screenSpaceDragSpeed = 10f;
            input.inputMask = ~0;
            // The carousel camera looks along +z at the row of slots from 10 units away.
            var camera = carousel.itemSelectionCamera;
            camera.transform.localPosition = new Vector3(0f, 0f, -10f);
            camera.farClipPlane = 20f;

            // Touches and drags on the carousel land on a full-screen capture under the buttons.
            var world = P("CharacterSelectionWorldBanner");
            var capture = Kit.MakeUi<Image>("CarouselTouchArea", world.transform);
            ((RectTransform)capture.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            capture.gameObject.AddComponent<CarouselUIInputCapture>().myRect = (RectTransform)capture.transform;

            // The carousel's name plate and buttons (the vendor takes these when the panel moves in).
            var name = P("CharacterSelectName");
            var buttons = P("CharacterSelectButtons");
            var vending = buttons.gameObject.AddComponent<VendingButtonControllerCharacter>();
            vending.nameLabel = Kit.Label(name.transform, "Name");
            vending.infoLabel = Kit.Label(name.transform, "Info");
            vending.itemNameSlug = Kit.MakeUi<Image>("NameSlug", name.transform);
            vending.nameBannerObject = Kit.Ui("LockedNameBanner", name.transform);
            vending.lockedName = Kit.Label(vending.nameBannerObject.transform, "LockedName");
            vending.levelButtonObject = B(name, "nameButton", vending.characterNameButtonWasPressed).gameObject;
            var level = Kit.Ui("Level", name.transform);
            var levels = level.AddComponent<CharacterLevelUI>();
            levels.levelIcons = new GameObject[6];
            for (int i = 0; i < levels.levelIcons.Length; i++) levels.levelIcons[i] = Kit.MakeUi<Image>("LevelIcon" + i, level.transform).gameObject;
            vending.levelParent = level;
            vending.progressionLabel = Kit.Label(buttons.transform, "Progress");
            // The carousel's own selectable: arrow keys scroll the carousel while it holds the selection.
            var nav = B(buttons, "CarouselNav", null);
            nav.navigation = new Navigation { mode = Navigation.Mode.Explicit };
            nav.gameObject.AddComponent<CarouselUIInputCapture>().myRect = (RectTransform)nav.transform;
            vending.carouselNavSelectable = nav.gameObject;
            // With keys or a controller the panel's navigation selects the carousel first.
            var panelNav = buttons.gameObject.AddComponent<PanelUINavigation>();
            panelNav.defaultSelectable = nav;
            if (canvas.Find("TopButtons") == null) Kit.Ui("TopButtons", canvas);
            vending.playButton = B(buttons, "PlayButton", vending.playButtonWasPressed, "PLAY").gameObject;
            vending.buyButton = B(buttons, "BuyButton", vending.buyButtonWasPressed).gameObject;
            vending.priceLabel = Kit.Label(vending.buyButton.transform, "Price");
            vending.lockButton = B(buttons, "LockedButton", null).gameObject;
            vending.infoButton = B(buttons, "InfoButton", vending.infoButtonWasPressed).gameObject;
            vending.coinButton = B(buttons, "CoinMachineButton", vending.showPrizesFromItemSelector, "WIN_A_PRIZE").gameObject;
            vending.ticketButton = B(buttons, "TicketMachineButton", () => carousel.showGoldPrizesFromItemSelector(), "TICKET_SHOP").gameObject;
            vending.linkButton = B(buttons, "LinkButton", vending.linkButtonWasPressed).gameObject;
            vending.linkButton.SetActive(false);   // shown by the pilot's slot, outside demo builds
            vending.linkButtonImage = vending.linkButton.GetComponent<Image>();
            vending.linkLabel = Kit.Label(vending.linkButton.transform, "LinkLabel").gameObject;
            vending.shareButton = B(buttons, "ShareButton", vending.shareButtonWasPressed).gameObject;
            vending.creditsButton = B(buttons, "CreditsButton", () => gc.showPanelWithName("CharacterCreditsPanel", 0f)).gameObject;
            vending.creditsLabel = Kit.Label(P("CharacterCreditsPanel").transform, "Credits");
            // By keys: a column down from the carousel through play (or buy, or locked: one is shown, they stand in for each
            // other) and the other buttons; Return on the carousel presses the shown one of the three (RedirectSubmitEvent).
            var play = new[] { vending.playButton, vending.buyButton, vending.lockButton }.Select(b => b.GetComponent<Selectable>()).ToArray();
            GoldenTicketShop.SetNavigationSequence(new[] { nav.gameObject, vending.playButton, vending.coinButton, vending.ticketButton, vending.infoButton,
                vending.linkButton, vending.shareButton, vending.creditsButton }.Select(b => b.GetComponent<Selectable>()), false);
            play[1].navigation = play[2].navigation = play[0].navigation;
            panelNav.manualToggleSets = new[] { new PanelUINavigation.ToggleSet { elements = play } };
            nav.gameObject.AddComponent<RedirectSubmitEvent>().targetToggleSetMember = play[0];
            vending.selector = input.selector;
            vending.prizeArrow = Kit.Ui("PrizeArrow", buttons.transform, false);
            vending.duplicatePrizeBubble = Kit.MakeUi<Image>("DuplicateBubble", name.transform).gameObject;
            vending.uniquePrizeBubble = Kit.MakeUi<Image>("NewBubble", name.transform).gameObject;
            vending.duplicatePrizeBubble.SetActive(false);
            vending.uniquePrizeBubble.SetActive(false);

            // The pilot detail page and the unlock page.
            Kit.Make<CharacterDetailController>("CharacterDetailController", canvas);
            var detail = P("CharacterDetailButtons");
            var detailButtons = detail.gameObject.AddComponent<CharacterDetailButtons>();
            detailButtons.characterName = Kit.Label(detail.transform, "Name");
            B(detail, "PlayButton", detailButtons.playButtonWasPressed, "PLAY");
            B(detail, "backbutton", detailButtons.goBack, "BACK");
            Kit.Make<UnlockDisplayController>("UnlockDisplayController", canvas);
            var unlock = P("UnlockDisplayButtons");
            var unlockButtons = unlock.gameObject.AddComponent<UnlockDisplayButtons>();
            unlockButtons.progressIndicator = Kit.Label(unlock.transform, "Progress");
            unlockButtons.characterName = Kit.Label(unlock.transform, "Name");
            B(unlock, "PlayButton", unlockButtons.playButtonWasPressed, "PLAY");
            B(unlock, "nameButton", unlockButtons.characterNameButtonWasPressed);

            // The try-out banner is TryCharacterOffer's own panel (it shows when no try runs and the gameover_offers bag
            // names it): it offers a locked pilot, and its button flies that pilot for a few rounds.
            var tryPanel = P("TryCharacterOffer");
            var tryOut = tryPanel.gameObject.AddComponent<CharacterTryOutPanel>();
            tryOut.menuController = menu;
            tryOut.displayImage = Kit.MakeUi<RawImage>("Picture", tryPanel.transform);
            tryOut.titleLabel = Kit.Label(tryPanel.transform, "Name");
            B(tryPanel, "TryPilotButton", tryOut.tryCharacter, "TRY_PILOT");

            // The prize machines, below the play field: the coin machine (gc.prizes) and the golden-ticket machine;
            // PrizeMachineChoice picks one.
            gc.prizes.transform.position = new Vector3(0f, -100f, 0f);
            Kit.Make<PrizeMachineChoice>("PrizeMachineChoice", canvas);
            var prizeButtons = P("PrizeButtons", "WIN_A_PRIZE");
            var goldButtons = P("GoldPrizeButtons", "TICKET_SHOP");
            var choice = P("PrizeChoiceButtons", "WIN_A_PRIZE");
            Machine(gc.prizes, false, prizeButtons, choice, () => PrizeMachineChoice.instance.ChooseCoinMachine(), menu.purchaseMysteryWasBoxPressed);
            var gold = Kit.Make<PrizeController>("GoldenTicketPrizeController", gc.prizes.transform.parent);
            gold.transform.position = gc.prizes.transform.position + new Vector3(10f, 0f, 0f);
            Machine(gold, true, goldButtons, choice, () => PrizeMachineChoice.instance.ChooseGoldenTicketMachine(), menu.purchaseGoldMysteryWasBoxPressed);
            B(prizeButtons, "BuyUniquePrizeButton", menu.purchaseMysteryWasBoxPressedUnique, "WIN_A_PRIZE");
            B(goldButtons, "BuyRandomGoldPrizeButton", menu.purchaseGoldMysteryWasBoxPressedRandom, "TICKET_SHOP");
            gold.currencyErrorPanel = P("NotEnoughTicketsPanel").GetComponent<NotEnoughCurrencyPanel>();

            // The western terrain's secret: enough kills there arm the secret pilot's unlock banner.
            Kit.Make<SpecialTerrainWestern>("SpecialTerrainWestern", gc.prizes.transform.parent).unlockCharacterID = "goodguy_ghost";
        }

        static void Machine(PrizeController machine, bool golden, PanelMover buttons, PanelMover choice, UnityEngine.Events.UnityAction choose, UnityEngine.Events.UnityAction buy)
        {
            string prefix = golden ? "GoldMachine" : "CoinMachine";
            machine.isGoldenTicketMachine = golden;
            machine.machineChoicePosition = Kit.Go(prefix + "ChoicePosition", machine.transform).transform;
            machine.machineChoicePosition.localPosition = new Vector3(golden ? 3f : -3f, 0f, 0f);
            machine.choiceMoveTransform = machine.transform;
            machine.machineScaler = machine.transform;
            machine.machineResetScale = 1f;
            machine.machineExplosionScale = 1.5f;
            machine.choiceMovementDuration = 0.3f;
            machine.clawMax = new Vector3(0f, 2f, 0f);
            machine.clawMin = new Vector3(0f, 0f, 0f);
            machine.prizeCamera = Kit.Make<Camera>(prefix + "Camera", machine.transform);
            var backdrop = Kit.Make<MeshRenderer>(prefix + "Backdrop", machine.transform);
            backdrop.sharedMaterial = Kit.Art<Material>(prefix + "Backdrop");
            machine.background = backdrop.gameObject.AddComponent<BackgroundTileAnimator>();
            machine.background.myCamera = machine.prizeCamera;
            machine.prizeContainer = Kit.Go(prefix + "Prizes", machine.transform);
            machine.boxesContainer = Kit.Go(prefix + "Boxes", machine.prizeContainer.transform);
            machine.claw = Kit.Go(prefix + "Claw", machine.prizeContainer.transform);
            machine.clawAnimator = machine.claw.AddComponent<ModelSwapAnimation>();
            machine.buttonAnimator = Kit.Make<ModelSwapAnimation>(prefix + "Button", machine.prizeContainer.transform);
            machine.boxHolder = Kit.Go(prefix + "Box", machine.prizeContainer.transform);
            machine.pickedCollider = machine.boxHolder.AddComponent<BoxCollider>();
            var tap = Kit.Make<PrizeMachineTapController>(prefix + "Tap", machine.prizeContainer.transform);
            tap.movementTarget = machine.prizeContainer.transform;
            tap.bounceShape = Kit.Curve(0f, 0f);
            machine.tapControl = tap;
            machine.coinReturn = Kit.Make<CoinReturnTapController>(prefix + "CoinReturn", machine.prizeContainer.transform);
            machine.partyExplosions = new List<PartyParticles> { Kit.Make<PartyParticles>(prefix + "Confetti", machine.transform) };
            machine.confettiCloudExplosion = machine.partyExplosions[0];
            machine.mysteryBoxPurchasePrice = Kit.Label(buttons.transform, "Price");
            machine.choicePurchasePrice = Kit.Label(choice.transform, prefix + "Price");
            machine.choiceButton = B(choice, prefix + "ChoiceButton", choose, golden ? "TICKET_SHOP" : "WIN_A_PRIZE");
            B(buttons, golden ? "BuyGoldPrizeButton" : "BuyPrizeButton", buy, golden ? "TICKET_SHOP" : "WIN_A_PRIZE");
        }
    }
}
