// The menus' keyboard and controller navigation (the desktop build's arrows, Return and Esc): on each panel with controls
// its PanelUINavigation, with the control focused first, its controls linked in order, the on/off buttons that stand in
// for each other, and the button guide's hints; the leaderboard's list switches, the difficulty detail's redirects, the
// tutorial intro's submit button, and the kiosk's invisible options button.
using UnityEngine;
using UnityEngine.UI;
using static ButtonGuideLabel;

namespace Host
{
    public static class SceneNavigation
    {
        static Transform canvas;

        public static void Build(Transform canvasRoot, MenuController menu)
        {
            canvas = canvasRoot;

            // The hangar: one navigation over its three rows of buttons, Play first (Esc there asks to quit).
            // Left/right along a row; up/down to the first of the row above or below.
            string[] rows = { "FitoutTopButtons", "FitoutMiddleButtons", "FitoutBottomButtons" };
            for (int r = 0; r < rows.Length; r++)
            {
                Link(Controls(rows[r]), true);
                foreach (var control in Controls(rows[r]))
                    GoldenTicketShop.SetNavigation(control, r > 0 ? Controls(rows[r - 1])[0] : null, r + 1 < rows.Length ? Controls(rows[r + 1])[0] : null, null, null);
            }
            var bottom = Nav("FitoutBottomButtons", "PlayButton", None, Navigate, Navigate);
            bottom.linkedPanels = new[] { Find("FitoutTopButtons").GetComponent<PanelMover>(), Find("FitoutMiddleButtons").GetComponent<PanelMover>() };
            // In the kiosk build the options button is there for the staff only: clear, but still clickable.
            Find("FitoutTopButtons/options").gameObject.AddComponent<InvisibleButtonInPaxMode>();

            // The options: a column; each pair of on/off buttons (one shown at a time) stands in for each other; left/right move
            // the sensitivity slider by a tenth of its range.
            Link(Controls("OptionsPanel"), false);
            var options = Nav("OptionsPanel", "SoundOnButton", Back, Navigate, None);
            options.manualToggleSets = new[]
            {
                Set(menu.soundIsOnButton, menu.soundIsOffButton), Set(menu.shakeIsOnButton, menu.shakeIsOffButton),
                Set(menu.changeToDirectButton, menu.changeToRelativeButton),
                Set(menu.explosionQualityHighButton, menu.explosionQualityMedButton, menu.explosionQualityLowButton, menu.explosionQualityOffButton),
                Set(menu.difficultyEasyButton, menu.difficultyMediumButton, menu.difficultyHardButton, menu.difficultyExtremeButton),
            };
            options.toggleSetParents = new[] { Find("OptionsPanel/GoldModeBanner"), Find("OptionsPanel/BallModeBanner"), Find("OptionsPanel/FireModeToggle") };
            options.dontToggleToSameItem = true;
            options.sliderIncrements = 0.1f;
            Nav("CreditsPanel", "DebugStatusButton", Back, None, None);
            foreach (string debug in new[] { "DebugOptionsPanel", "DebugCoinsPanel", "DebugTicketsPanel", "DebugXpPanel", "DebugTimePanel" })
            {
                Link(Controls(debug), false);
                Nav(debug, null, Back, Navigate, None);
            }

            // The difficulty list (its default is the current level): the levels and the info in a column, each level's
            // detail button to its right. The detail page: previous, set, next in a row; an arrow greyed at the end hands
            // the focus to the other one.
            var difficulty = Find("DifficultyPanel").GetComponent<DifficultyPanel>();
            var levels = new Selectable[difficulty.difficultyButtons.Length + 1];
            var details = new Selectable[difficulty.difficultyButtons.Length];
            for (int i = 0; i < details.Length; i++)
            {
                levels[i] = difficulty.difficultyButtons[i];
                details[i] = Find("DifficultyPanel/" + levels[i].name.Replace("Button", "DetailButton")).GetComponent<Selectable>();
                Link(new[] { levels[i], details[i] }, true);
            }
            levels[details.Length] = Find("DifficultyPanel/DifficultyInfoButton").GetComponent<Selectable>();
            Link(levels, false);
            Link(details, false);
            Nav("DifficultyPanel", null, Back, Navigate, Navigate);
            var detail = Find("DifficultyDetailPanel").GetComponent<DifficultyDetailPanel>();
            Link(new Selectable[] { detail.prevButton, detail.setButton, detail.nextButton }, true);
            Link(new[] { detail.setButton, Find("DifficultyDetailPanel/DetailInfoButton").GetComponent<Selectable>() }, false);
            detail.prevButton.gameObject.AddComponent<InactiveNavRedirect>().redirectTarget = detail.nextButton;
            detail.nextButton.gameObject.AddComponent<InactiveNavRedirect>().redirectTarget = detail.prevButton;
            Nav("DifficultyDetailPanel", "SetButton", Back, Navigate, Navigate);

            // The video options: a column; left/right move a slider by one step.
            Link(Controls("VideoOptions"), false);
            var video = Nav("VideoOptions", "ResolutionSlider", Back, Navigate, Change);
            video.sliderIncrements = 1f;
            video.manualToggleSets = new[] { Set("VideoOptions/FullscreenOnButton", "VideoOptions/FullscreenOffButton"), Set("VideoOptions/VSyncOnButton", "VideoOptions/VSyncOffButton") };
            video.dontToggleToSameItem = true;
            Link(Controls("LanguagesPanel"), false);
            Nav("LanguagesPanel", null, Back, Navigate, None);   // its default is the current language

            // The achievements list scrolls (right stick or wheel); Return there presses back.
            var achievements = Nav("AchievementsPanel", null, Back, Scroll, None);
            achievements.defaultSelectable = achievements.GetComponent<AchievementsPanel>().backButton;
            // The leaderboard: two list switches, global/friends and normal/ball, each flipped by left/right.
            var board = Find("LeaderboardPanel").GetComponent<LeaderboardPanel>();
            var switches = new Selectable[] { Switch(board.globalButton, board.friendsButton, "BoardSwitch"), Switch(board.normalModeButton, board.ballModeButton, "ModeSwitch") };
            Link(switches, false);
            Nav("LeaderboardPanel", "BoardSwitch", Back, Navigate, Change);

            // The daily missions and the carousel have their navigation; their hints. A day's detail: a column, unlock or play.
            Guide("DailyMissionsPanel", Back, Select, Navigate, Navigate);
            Guide("CharacterSelectButtons", Back, Select, Navigate, SwapPilot);
            Link(Controls("DailyMissionDetailPanel"), false);
            var day = Nav("DailyMissionDetailPanel", "PlayButtons/PlayMissionButton", Back, Navigate, None);
            day.manualToggleSets = new[] { Set("DailyMissionDetailPanel/UnlockButtons/UnlockMissionButton", "DailyMissionDetailPanel/PlayButtons/PlayMissionButton") };
            day.dontToggleToSameItem = true;
            foreach (string panel in new[] { "CharacterDetailButtons", "PrizeButtons", "GoldPrizeButtons", "PrizeChoiceButtons" })
            {
                Link(Controls(panel), false);
                Nav(panel, null, Back, Navigate, None);
            }
            foreach (string shop in new[] { "GoldenTicketShop", "CoinShop" })   // their default and order: the shop's own; Esc presses their back button
            {
                Nav(shop, null, Back, Navigate, None);
                Find(shop).GetComponentInChildren<BackButton>(true).gameObject.AddComponent<ExitButton>();
            }

            // The daily reward: its one control, claim, focused (the code shows it with no back), then the coins' continue.
            // More games: the back button first; the catalogue's entries, made as it loads, are the list's banners below it.
            Nav("DailyRewardButtons", "ClaimButton", None, None, None);
            Nav("BonusCoinContinueButtons", "ContinueButton", None, None, None);
            var games = Nav("MoreGamesPanel", null, Back, Navigate, None);
            games.defaultSelectable = Find("TopButtons/OptionsBackButtonToFitout/backbutton").GetComponent<Selectable>();
            games.regenerateBannersUnderParent = Find("MoreGamesPanel/Games");

            // The game over and the pause menus: a row, play again or resume first; the other-platform popup after a round: a row.
            foreach (string[] menuPanel in new[] { new[] { "GameOverMenu", "Restart" }, new[] { "PausedGamePanel", "ResumeButton" }, new[] { "PlayOnOtherPlatformPanel", "dismiss button" } })
            {
                Link(Controls(menuPanel[0]), true);
                Nav(menuPanel[0], menuPanel[1], None, None, Navigate);
            }

            // The popups over these menus: one button, focused and pressed by Return; two side by side, the second their
            // own back button (the controller's cancel; Esc on the desktop), so the menu's back button below is not theirs.
            foreach (string popup in new[] { "WhatsNewPanel", "DifficultyInfoPanel", "AchievementsInfoPanel", "DailyMissionsInfoPanel", "RestoreSuccessPanel", "RestoreErrorPanel",
                "PurchaseErrorPanel", "PurchaseTicketsErrorPanel", "RedeemSuccessPanel", "RedeemAlreadyClaimed", "RedeemErrorPanel", "SupportDataSentPanel",
                "SupportDataErrorPanel", "SaveSpaceErrorPanel", "ShareErrorPanel", "ShareSpaceErrorPanel", "DailyMissionsOfflinePopup", "AdRemovalConfirmPanel" })
            {
                Nav(popup, null, None, None, None).isModalDialog = true;
            }
            foreach (string[] popup in new[] { new[] { "QuitConfirmationPanel", "NoButton" }, new[] { "UnappliedVideoOptionsPanel", "PromptApplyButton" }, new[] { "ClearAdCacheConfirmationPanel", "NoButton" },
                new[] { "NotEnoughCoinsPanel", "GetMoreButton" }, new[] { "NotEnoughTicketsPanel", "GetMoreButton" }, new[] { "LatestThingPanel", "LatestThingButton" },
                new[] { "VoteYes", "RateUsButton" }, new[] { "REMOVE_ADS", "RemoveAdsButton" } })
            {
                var buttons = Controls(popup[0]);
                Link(buttons, true);
                buttons[buttons.Length - 1].gameObject.AddComponent<BackButton>();
                buttons[buttons.Length - 1].gameObject.AddComponent<ExitButton>();
                Nav(popup[0], popup[1], Back, None, Navigate);
            }
            // The desktop's tutorial intro: Return (or the controller's submit) continues.
            Find("TutorialInputIntroPanel/dismiss button").gameObject.AddComponent<SimpleSubmitButton>();
        }

        static Transform Find(string path) => canvas.Find(path);

        // The controls of the panels that are there, in hierarchy order.
        static Selectable[] Controls(params string[] panels)
        {
            var all = new System.Collections.Generic.List<Selectable>();
            foreach (string panel in panels)
                all.AddRange(Find(panel).GetComponentsInChildren<Selectable>(true));
            return all.ToArray();
        }

        // Each control's previous and next, up/down or left/right (the game's own sequence).
        static void Link(Selectable[] controls, bool horizontal) => GoldenTicketShop.SetNavigationSequence(controls, horizontal);

        // A panel's navigation: the control focused first (its path under the panel; null: the panel's own default or its
        // first control), the guide's hints for back, submit and the two axes.
        static PanelUINavigation Nav(string panel, string first, ButtonGuideLabel back, ButtonGuideLabel yNav, ButtonGuideLabel xNav)
        {
            var p = Find(panel);
            var nav = p.gameObject.AddComponent<PanelUINavigation>();
            var controls = p.GetComponentsInChildren<Selectable>(true);
            nav.defaultSelectable = first != null ? p.Find(first).GetComponent<Selectable>() : p.GetComponent<IVariableDefaultSelectable>() == null && controls.Length > 0 ? controls[0] : null;
            SceneSupportInput.Guide(p, back, Select, yNav, xNav);
            return nav;
        }

        static void Guide(string panel, ButtonGuideLabel back, ButtonGuideLabel submit, ButtonGuideLabel yNav, ButtonGuideLabel xNav)
        {
            SceneSupportInput.Guide(Find(panel), back, submit, yNav, xNav);
        }

        static PanelUINavigation.ToggleSet Set(params GameObject[] buttons) =>
            new PanelUINavigation.ToggleSet { elements = System.Array.ConvertAll(buttons, b => b.GetComponent<Selectable>()) };

        static PanelUINavigation.ToggleSet Set(params string[] paths) => Set(System.Array.ConvertAll(paths, p => Find(p).gameObject));

        // A list switch beside its two buttons: while it has the focus, left presses the first, right the second.
        static ListSwitch Switch(Button prev, Button next, string name)
        {
            var list = Kit.MakeUi<ListSwitch>(name, prev.transform.parent);
            list.prev = prev;
            list.next = next;
            return list;
        }
    }
}
