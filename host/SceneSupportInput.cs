// The death polaroid banners and the pilot-photo share, the more-games panel, the support-data panels, the fire-mode panel and toggle, and the keyboard-controls panel: their components, buttons and labels.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class SceneSupportInput
    {
        public static void Build(Transform canvas, MenuController menu)
        {
            // The death photo: the camera that takes it, and on each polaroid banner the picture and its share button.
            if (Object.FindObjectOfType<DeathCameraController>() == null)
                Kit.Make<Camera>("DeathCamera", GameObject.Find("World").transform).gameObject.AddComponent<DeathCameraController>();
            foreach (string name in new[] { "DeathPolaroidBanner", "Fullscreen DeathPolaroidBanner" })
            {
                var polaroidPanel = canvas.Find(name);
                var banner = polaroidPanel.gameObject.AddComponent<DeathPolaroidBanner>();
                banner.image = Kit.MakeUi<RawImage>("Polaroid", polaroidPanel);
                banner.sharePolaroid = banner.image.gameObject.AddComponent<SharePolariod>();
                // Its share, as the game over's: on the mobile players, not at the kiosk.
                if (Application.isMobilePlatform)
                {
                    var share = Kit.Btn(polaroidPanel, "share", () => menu.shareThisPolaroid(banner.sharePolaroid)).gameObject;
                    share.AddComponent<DisableInPaxMode>().nonSelfTarget = share;
                }
            }
            // The pilot photo: the carousel's share button, the share camera and its labels, the polaroid on the share panel.
            var shareButton = canvas.Find("CharacterSelectButtons/ShareButton");
            if (shareButton != null)
            {
                var carouselShare = shareButton.parent.gameObject.AddComponent<CarouselShareButton>();
                carouselShare.shareButtonObject = shareButton.gameObject;
                shareButton.GetComponent<Button>().onClick.AddListener(carouselShare.shareButtonWasPressed);
            }
            var sharePanel = canvas.Find("CarouselSharePanel");
            var camera = Kit.Make<CarouselShareCameraController>("CarouselShareCamera", GameObject.Find("World").transform);
            camera.shareCamera = camera.gameObject.AddComponent<Camera>();
            camera.shareLabel = Kit.Label(sharePanel, "PilotName");
            camera.shareProgressLabel = Kit.Label(sharePanel, "Collection");
            sharePanel.gameObject.AddComponent<CareShareBanner>().sharePolaroid = Kit.MakeUi<RawImage>("Polaroid", sharePanel).gameObject.AddComponent<SharePolariod>();

            // More games: the catalogue's list (an entry per game, copied from a hidden one, which keys skip), below the back
            // button, and its button in the options.
            Kit.Make<MoreGamesInterface>("MoreGamesInterface", canvas);
            var games = canvas.Find("MoreGamesPanel");
            var gamesPanel = games.gameObject.AddComponent<MoreGamesPanel>();
            gamesPanel.listParent = Kit.Ui("Games", games).transform;
            ((RectTransform)gamesPanel.listParent).anchoredPosition = new Vector2(0f, -100f);
            gamesPanel.loadingText = Kit.Label(games, "Loading", "...").gameObject;
            gamesPanel.entryPrefab = Kit.Btn(games, "GameEntry", null);
            gamesPanel.listParent.gameObject.AddComponent<ListRows>().rowHeight = ((RectTransform)gamesPanel.entryPrefab.transform).sizeDelta.y;
            Kit.Label(gamesPanel.entryPrefab.transform, "Label");
            gamesPanel.entryPrefab.gameObject.SetActive(false);
            gamesPanel.entryPrefab.gameObject.AddComponent<IgnoreInNavigation>();
            Kit.Btn(canvas.Find("OptionsPanel"), "MoreGamesButton", menu.showMoreGames);

            // Support data: restore, then post to the server the panel names.
            var support = canvas.Find("SupportDataPanel");
            var send = support.gameObject.AddComponent<SendSupportDataPanel>();
            send.restoreFirstText = Kit.Label(support, "RestoreFirstText").gameObject;
            send.restoreButton = Kit.Btn(support, "RestoreButton", send.restorePurchases).gameObject;
            send.sendButton = Kit.Btn(support, "SendButton", send.sendSupportData).gameObject;
            support.gameObject.AddComponent<ErrorPanelHider>().panelsToHide = new[] { "SupportDataPanel", "supportDarkDrop", "darkDrop" };
            canvas.Find("SupportDataSentPanel").gameObject.AddComponent<SupportDataSentPanel>().guidText = Kit.Label(canvas.Find("SupportDataSentPanel"), "ReferenceId");

            // Fire mode: the panel's two mode buttons, and the options toggle (the shown button names the mode; pressing it switches).
            var fire = canvas.Find("FireModePanel");
            var modes = fire.gameObject.AddComponent<FireModePanel>();
            modes.bulletsButton = Kit.Btn(fire, "BulletsButton", () => modes.SelectNewMode(false));
            modes.missilesButton = Kit.Btn(fire, "MissilesButton", () => modes.SelectNewMode(true));
            Link(modes.bulletsButton, null, null, null, modes.missilesButton);
            Link(modes.missilesButton, null, null, modes.bulletsButton, null);
            fire.gameObject.AddComponent<PanelUINavigation>();
            var fireBack = canvas.Find("FireModeBackButton/backbutton").GetComponent<Button>();
            fireBack.onClick.RemoveAllListeners();
            fireBack.onClick.AddListener(menu.backFromDifficulty);   // back to the options it was opened from (hangar or game over), as from its twin, the difficulty panel
            if (canvas.Find("TopButtons") == null) Kit.Ui("TopButtons", canvas);
            // The back-button panels sit under TopButtons, where panel navigation looks for their BackButtons; on the
            // desktop, Esc presses the one of the current panel (ExitButton).
            var top = canvas.Find("TopButtons");
            foreach (var backPanel in canvas.GetComponentsInChildren<PanelMover>(true))
            {
                var back = backPanel.GetComponentInChildren<Button>(true);
                if (!backPanel.name.Contains("BackButton") || backPanel.transform.parent != canvas || back == null) continue;
                backPanel.transform.SetParent(top, false);
                back.gameObject.AddComponent<BackButton>();
                back.gameObject.AddComponent<ExitButton>();
            }
            modes.modeNameLabel = Kit.Label(fire, "ModeName");
            modes.description = Kit.Label(fire, "Description");
            var toggle = Kit.Ui("FireModeToggle", canvas.Find("OptionsPanel")).AddComponent<FireButtonModeToggle>();
            toggle.theBanner = toggle.gameObject;
            toggle.mainGunIsOn = Kit.Btn(toggle.transform, "MainGunOnButton", () => toggle.SetMode(true)).gameObject;
            toggle.mainGunIsOnText = Kit.Localized(toggle.transform, "MainGunText", "BUTTON_FIRES_MAIN_GUN_MENU_ITEM").gameObject;
            toggle.chargeMissilesIsOn = Kit.Btn(toggle.transform, "ChargeMissilesOnButton", () => toggle.SetMode(false)).gameObject;
            toggle.chargeMissilesIsOnText = Kit.Localized(toggle.transform, "ChargeMissilesText", "BUTTON_CHARGES_MISSILES_MENU_ITEM").gameObject;

            // Keyboard controls: the five flight keys' labels, highlights and rebind buttons.
            var keys = canvas.Find("KeyboardControls");
            var panel = keys.gameObject.AddComponent<KeyboardControlsPanel>();
            panel.blinkInterval = 0.25f;
            panel.upKey = Kit.Label(keys, "UpKey");
            panel.downKey = Kit.Label(keys, "DownKey");
            panel.leftKey = Kit.Label(keys, "LeftKey");
            panel.rightKey = Kit.Label(keys, "RightKey");
            panel.fireKey = Kit.Label(keys, "FireKey");
            var rebinds = new Selectable[]
            {
                Kit.Btn(keys, "RebindUpButton", panel.RebindUp), Kit.Btn(keys, "RebindDownButton", panel.RebindDown),
                Kit.Btn(keys, "RebindLeftButton", panel.RebindLeft), Kit.Btn(keys, "RebindRightButton", panel.RebindRight),
                Kit.Btn(keys, "RebindFireButton", panel.RebindFire),
            };
            for (int i = 0; i < rebinds.Length; i++)
            {
                Link(rebinds[i], i > 0 ? rebinds[i - 1] : null, i + 1 < rebinds.Length ? rebinds[i + 1] : null, null, null);
                ((RectTransform)rebinds[i].transform).anchoredPosition = new Vector2(0f, 200f - 100f * i);   // a column, top to bottom
            }
            panel.panelNav = keys.gameObject.AddComponent<PanelUINavigation>();
            panel.panelNav.defaultSelectable = rebinds[0];
            Guide(keys, ButtonGuideLabel.Back, ButtonGuideLabel.Change, ButtonGuideLabel.Navigate, ButtonGuideLabel.None);
            Guide(fire, ButtonGuideLabel.Back, ButtonGuideLabel.Select, ButtonGuideLabel.None, ButtonGuideLabel.Navigate);

            // The desktop build's highlight frame over the focused control (pivot at its corner, as UINavFrame places it),
            // and the button guide, the hints of the keys the current panel takes.
            var frame = Kit.MakeUi<UINavFrame>("UINavFrame", canvas);
            ((RectTransform)frame.transform).pivot = Vector2.zero;
            Kit.MakeUi<Image>("Outline", frame.transform).enabled = false;
            menu.navFrame = frame;
            var guide = Kit.MakeUi<ButtonGuide>("ButtonGuide", canvas);
            guide.backParent = Kit.Ui("Back", guide.transform);
            guide.backLabel = Kit.Label(guide.backParent.transform, "Label");
            guide.submitParent = Kit.Ui("Submit", guide.transform);
            guide.submitLabel = Kit.Label(guide.submitParent.transform, "Label");
            guide.yNavParent = Kit.Ui("YNav", guide.transform);
            guide.yNavLabel = Kit.Label(guide.yNavParent.transform, "Label");
            guide.xNavParent = Kit.Ui("XNav", guide.transform);
            guide.xNavLabel = Kit.Label(guide.xNavParent.transform, "Label");
            guide.rightStickIndicator = Kit.Ui("RightStick", guide.transform, false);
            guide.lightLabelColor = Color.white;
            guide.darkLabelColor = Color.black;
            // No panel's list scrolls to follow the focus; only the more-games list has its banners regenerated: the rest stay unset.
            Kit.keepNull.Add("PanelUINavigation.autoScrollRect");
            Kit.keepNull.Add("PanelUINavigation.regenerateBannersUnderParent");
        }

        // A panel's button-guide hints: back, submit, up/down and left/right.
        internal static void Guide(Transform panel, ButtonGuideLabel back, ButtonGuideLabel submit, ButtonGuideLabel yNav, ButtonGuideLabel xNav)
        {
            var settings = panel.gameObject.AddComponent<ButtonGuideSettings>();
            settings.backButtonLabelKey = back;
            settings.submitButtonLabelKey = submit;
            settings.yNavLabelKey = yNav;
            settings.xNavLabelKey = xNav;
        }

        // The explicit keyboard/controller navigation a scene sets on a control.
        static void Link(Selectable s, Selectable up, Selectable down, Selectable left, Selectable right)
        {
            s.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = up, selectOnDown = down, selectOnLeft = left, selectOnRight = right };
        }
    }

    // A vertical list's layout: each entry one row below the one before, in the list's order.
    public class ListRows : MonoBehaviour
    {
        public float rowHeight;

        void OnTransformChildrenChanged()
        {
            for (int i = 0; i < transform.childCount; i++)
                ((RectTransform)transform.GetChild(i)).anchoredPosition = new Vector2(0f, -rowHeight * i);
        }
    }
}
