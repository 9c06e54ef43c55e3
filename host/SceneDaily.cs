// The main scene's daily parts: the hangar's missions button and reward banner, the month calendar, a day's detail,
// the cockpit's objective, the mission complete/failed screens, the daily reward panel and the free gift's activator.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class ScenePanels
    {
        static GameObject State(Transform parent, string name, string word)
        {
            var go = Kit.Ui(name, parent);
            go.AddComponent<Image>();
            Kit.Label(go.transform, "State", word);
            return go;
        }

        static ModifierListing Modifier(Transform parent, string name)
        {
            var listing = Kit.MakeUi<ModifierListing>(name, parent);
            listing.modifierName = Kit.Label(listing.transform, "Name");
            listing.plusSymbol = Kit.Label(listing.transform, "Plus", "+").gameObject;
            listing.minusSymbol = Kit.Label(listing.transform, "Minus", "-").gameObject;
            listing.gameObject.SetActive(false);
            return listing;
        }

        // The hangar's daily missions button (hidden until tickets unlock; while the network time is unknown, a greyed one that
        // tells the player so)
        // and the daily reward banner (collect button, or the hours to the next reward).
        static void DailyFitout(PanelMover middle, MenuController menu)
        {
            var fitout = middle.gameObject.AddComponent<DailyMissionsFitoutPanel>();
            fitout.dailyMissionsButtonParent = Kit.Ui("DailyMissions", middle.transform);
            var parent = fitout.dailyMissionsButtonParent.transform;
            var button = B(middle, "DailyMissionsButton", menu.showDailyMissions, "DAILY_MISSIONS");
            button.transform.SetParent(parent, false);
            fitout.dailyMissionsButton = button.gameObject;
            fitout.dateText = Kit.Label(button.transform, "Date");
            var offline = Kit.Btn(parent, "DailyMissionsOfflineButton", menu.showDailyMissionsOfflinePopup);
            fitout.dailyMissionButtonGreyedOut = offline.gameObject;
            fitout.dateTextOffline = Kit.Label(offline.transform, "Date");

            var banner = Kit.Ui("DailyRewardBanner", middle.transform).AddComponent<DailyRewardBannerController>();
            banner.collectButton = Kit.Btn(banner.transform, "DailyRewardButton", menu.showDailyRewards).gameObject;
            banner.dailyPrizeLabel = Kit.Label(banner.transform, "Prize");
            banner.timeToDailyPrizeLabel = Kit.Label(banner.transform, "TimeToGo");
        }

        static void Daily(GameController gc, MenuController menu)
        {
            // The calendar: 6 week rows of 7 day cells, each cell one state image (with its word) and a button.
            var panel = P("DailyMissionsPanel", "DAILY_MISSIONS");
            panel.gameObject.AddComponent<PanelUINavigation>();
            var calendar = panel.gameObject.AddComponent<DailyMissionsPanel>();
            panel.gameObject.AddComponent<DailyMissionsFirstTimeCheck>();
            calendar.headerText = Kit.Ui("Header", panel.transform);
            calendar.monthPreviousButton = B(panel, "PrevMonthButton", calendar.goToPreviousMonth);
            calendar.currentMonthText = Kit.Label(panel.transform, "Month");
            calendar.monthNextButton = B(panel, "NextMonthButton", calendar.goToNextMonth);
            calendar.aboveGridSelectable = calendar.monthPreviousButton;
            calendar.weekRowsParent = Kit.Ui("Weeks", panel.transform).transform;
            calendar.missionButtonsParent = calendar.weekRowsParent;
            for (int row = 0; row < 6; row++)
            {
                var week = Kit.Ui("Week" + row, calendar.weekRowsParent);
                for (int d = 0; d < 7; d++)
                {
                    int index = row * 7 + d;
                    var cell = Kit.MakeUi<DailyMissionsCalendarButton>("Cell" + index, week.transform);
                    cell.dayNumberText = Kit.Label(cell.transform, "Day");
                    cell.lockedImages = new[] { State(cell.transform, "Locked", "locked") };
                    cell.unlockedImages = new[] { State(cell.transform, "Unlocked", "open") };
                    cell.completedImages = new[] { State(cell.transform, "Completed", "done") };
                    cell.todayImages = new[] { State(cell.transform, "Today", "today") };
                    cell.inFutureImages = new[] { State(cell.transform, "Future", "future") };
                    cell.highlightImage = Kit.Ui("Highlight", cell.transform);
                    Kit.Btn(cell.transform, "CellButton" + index, cell.ShowInfo);
                }
            }
            calendar.belowGridSelectable = B(panel, "InfoButton", calendar.ShowInfo);

            var info = P("DailyMissionsInfoPanel", "DAILY_MISSIONS_INFO");
            info.gameObject.AddComponent<FreeTicketsTextReference>().theThing = Kit.Localized(info.transform, "FreeTickets", "DAILY_MISSIONS_FREE_TICKETS").gameObject;
            B(info, "InfoBackButton", calendar.hideInfo, "CLOSE");
            var offline = P("DailyMissionsOfflinePopup", "DAILY_MISSIONS_OFFLINE");
            B(offline, "OkButton", menu.hideDailyMissionsOfflinePopup, "CLOSE");

            // A day's detail: date, objective, modifiers, the pilot's picture; unlock (past days) or play.
            var detailPanel = P("DailyMissionDetailPanel");
            var detail = detailPanel.gameObject.AddComponent<DailyMissionDetailPanel>();
            detail.dateLabel = Kit.Label(detailPanel.transform, "Date");
            detail.objectiveName = Kit.Label(detailPanel.transform, "Objective");
            detail.modifierListings = new[] { Modifier(detailPanel.transform, "Modifier0"), Modifier(detailPanel.transform, "Modifier1"), Modifier(detailPanel.transform, "Modifier2") };
            detail.pilotIcon = Kit.MakeUi<RawImage>("PilotIcon", detailPanel.transform);
            detail.modifierColorPositive = Color.green;
            detail.modifierColorNegative = Color.red;
            detail.modifierColorNeutral = Color.white;
            detail.prevDayButton = B(detailPanel, "PrevDayButton", detail.showPrevDay);
            detail.nextDayButton = B(detailPanel, "NextDayButton", detail.showNextDay);
            var unlock = Kit.Ui("UnlockButtons", detailPanel.transform);
            detail.unlockButton = Kit.Btn(unlock.transform, "UnlockMissionButton", detail.unlockMission);
            Kit.Localized(detail.unlockButton.transform, "Label", "UNLOCK_MISSION");
            var play = Kit.Ui("PlayButtons", detailPanel.transform);
            detail.playButton = Kit.Btn(play.transform, "PlayMissionButton", detail.playMission);
            Kit.Localized(detail.playButton.transform, "Label", "PLAY");
            B(detailPanel, "InfoButton", detail.ShowInfo);
            HeadDisplay();
            if (canvas.Find("TopButtons") == null) Kit.Ui("TopButtons", canvas);
            // The playlist's powerup dropper, whose rate the mission's modifiers multiply.
            var playlist = Object.FindObjectOfType<PlaylistController>();
            if (playlist.GetComponent<PowerupAutoDropper>() == null) playlist.gameObject.AddComponent<PowerupAutoDropper>();

            // The cockpit's objective and modifiers, filled in when the mission starts, on the mission's HUD panel.
            var display = Kit.MakeUi<CockpitMissionDisplay>("MissionDisplay", P("ObjectiveScorePanel").transform);
            display.objectiveListing = Kit.Label(display.transform, "Objective");
            display.modifierListings = new[] { Modifier(display.transform, "Modifier0"), Modifier(display.transform, "Modifier1") };
            display.modifierColorPositive = Color.green;
            display.modifierColorNegative = Color.red;
            display.modifierColorNeutral = Color.white;
            cockpit.missionDisplay = display;

            // The end of a mission: the progress bar, complete or failed, back to the calendar or replay.
            var progressBanner = P("DailyMissionProgressBanner");
            var progress = Object.FindObjectOfType<DailyMissionsProgressController>();
            progressBanner.gameObject.AddComponent<DailyMissionsProgressBanner>().controller = progress;
            progress.dotsHolder = Kit.Ui("Dots", progressBanner.transform).transform;
            for (int i = 0; i < 10; i++) Kit.MakeUi<Image>("Dot" + i, progress.dotsHolder).transform.localPosition = new Vector3(20f * i, 0f, 0f);
            progress.playhead = Kit.Ui("Playhead", progressBanner.transform).transform;
            progress.currentPointsLabel = Kit.Label(progressBanner.transform, "PointsToGo");
            progress.unlockPointsLabel = Kit.Label(progressBanner.transform, "Goal");
            progress.boxMoveTimeCurve = Kit.Curve(0.5f, 1.5f);
            progress.completedMissionBanner = Kit.Panel(progressBanner.transform, "ProgressCompleteStamp");
            P("DailyMissionsCompleteBanner", "mission_end_success");
            P("DailyMissionsFailScreen", "mission_end_fail");
            // The QA build's mission buttons (showQAPanel): complete or fail the mission on the spot.
            var debug = Object.FindObjectOfType<DebugSettings>();
            var qa = P("DailyMissionDebugButtons");
            B(qa, "CompleteMissionButton", debug.completeDailyMission);
            B(qa, "FailMissionButton", debug.failDailyMission);
            var done = P("DailyMissionCompleteButtons");
            B(done, "ContinueButton", menu.fromDailyMissionCompleteScreen, "CONTINUE");
            B(done, "ReplayButton", menu.replayCurrentMission, "RESTART");
            // A completed mission flown with a pilot still locked offers it for sale, or shows it as a secret; with tickets
            // enough, the golden-ticket machine. The sale banner is the purchase panel that fills itself as it moves in.
            var unlockBanner = P("DailyMissionsUnlockCharacterBanner");
            var purchase = unlockBanner.gameObject.AddComponent<CharacterPurchasePanel>();
            purchase.displayImage = Kit.MakeUi<RawImage>("Picture", unlockBanner.transform);
            purchase.titleLabel = Kit.Label(unlockBanner.transform, "Name");
            var buy = B(unlockBanner, "BuyPilotButton", purchase.purchaseCharacter, "BUY");
            purchase.priceLabel = Kit.Label(buy.transform, "Price");
            var secretBanner = P("DailyMissionsSecretCharacterBanner", "SECRET_CHARACTER_DESCRIPTION");
            var secret = secretBanner.gameObject.AddComponent<DailyMissionSecretPilotPanel>();
            secret.displayImage = Kit.MakeUi<RawImage>("Picture", secretBanner.transform);
            secret.nameLabel = Kit.Label(secretBanner.transform, "Name");
            B(P("DailyMissionsWinPrizeBanner"), "WinPrizeButton", menu.winAPrizeButtonWasPressedFromDailyMissions, "WIN_A_PRIZE");
            var failed = P("DailyMissionFailedButtons");
            B(failed, "ContinueButton", menu.fromDailyMissionFailScreen, "CONTINUE");
            B(failed, "ReplayButton", menu.replayCurrentMission, "RESTART");

            // The daily reward: today's amount and the next days', the claim; the mystery pilot's reveal.
            var rewardPanel = P("DailyRewardPanel", "DAILY_REWARD");
            var reward = rewardPanel.gameObject.AddComponent<DailyRewardPanel>();
            reward.todayLabel = Kit.Label(rewardPanel.transform, "Today");
            reward.todayCashButton = Kit.Ui("TodayCash", rewardPanel.transform);
            reward.todayCashLabel = Kit.Label(reward.todayCashButton.transform, "Amount");
            var days = new List<DailyRewardNotToday>();
            for (int i = 0; i < 3; i++)
            {
                var day = Kit.MakeUi<DailyRewardNotToday>("NextDay" + i, rewardPanel.transform);
                day.titleLabel = Kit.Label(day.transform, "Title");
                day.cashPrizeObject = Kit.Ui("Cash", day.transform);
                day.cashPrizeLabel = Kit.Label(day.cashPrizeObject.transform, "Amount");
                days.Add(day);
            }
            reward.notTodays = days.ToArray();
            Kit.Make<DailyRewardMysteryController>("DailyRewardMysteryController", gc.transform);
            B(P("BonusCoinContinueButtons"), "ContinueButton", menu.continueFromBonusCoins, "CONTINUE");

            // The free gift: the box waits for a tap on the activator; the amount shows on the money banner.
            menu.giftActivateButton = B(P("FreeGiftActivator"), "FreeGiftActivatorButton", menu.freeGiftWasActivated, "FREE_GIFT").gameObject;
            menu.giftContinueButton = P("FreeGiftButtons").transform.Find("ContinueButton").gameObject;
            menu.freeGiftMoneyAmount = Kit.Label(P("FreeGiftMoney").transform, "Amount");
            menu.freeTicketMoneyAmount = Kit.Label(P("FreeTicketMoney").transform, "Amount");
        }

        // The pilot's picture on the mission detail: a head camera and its mounts (the scene may have one already).
        static void HeadDisplay()
        {
            if (Object.FindObjectOfType<HeadDisplayRenderer>() != null) return;
            var heads = Kit.Make<HeadDisplayRenderer>("HeadDisplayRenderer");
            heads.transform.position = new Vector3(0f, -50f, 0f);
            heads.headCam = Kit.Make<Camera>("HeadCam", heads.transform);
            heads.geoMount = Kit.Go("GeoMount", heads.transform).transform;
            heads.starterPackMount = Kit.Go("StarterPackMount", heads.transform);
            heads.pilotSixPackMount = new ItemPackMount { thePackMount = Kit.Go("SixPackMount", heads.transform), theHeadMounts = new List<Transform>() };
            heads.pilotFourPackMount = new ItemPackMount { thePackMount = Kit.Go("FourPackMount", heads.transform), theHeadMounts = new List<Transform>() };
        }
    }
}
