// The development build's tools: the debug options button and menus (DebugSettings), the debug status button in
// the credits, the god mode mark, the dev console and error panels, the big screenshot key.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Host
{
    public static partial class ScenePanels
    {
        // A debug button: a plain English label, as the QA build's menus have.
        static Button D(PanelMover panel, string name, UnityAction action, string label)
        {
            // The label is plain Text, not localized, so it reads the same in every language.
            var b = Kit.Btn(panel.transform, name, action);
            Kit.Label(b.transform, "Label", label);
            return b;
        }

        /// <summary>
        /// Takes DebugSettings and MenuController methods directly as button actions, so a
        /// DebugSettings must already be in the scene.
        /// </summary>
        static void DevMenu(GameController gc, MenuController menu)
        {
            var debug = Object.FindObjectOfType<DebugSettings>();
            var options = menu.gameObject.AddComponent<DebugOptions>();
            // The options panel gets a single debug entry button.
            options.debugOptions = new[] { D(P("OptionsPanel"), "DebugOptionsButton", menu.showDevOptions, "Debug options").gameObject };

            var o = P("DebugOptionsPanel");
            Kit.Label(o.transform, "Title", "Debug options");
            // The god mode label's object is handed over so it can be shown or hidden.
            options.godModeIndicator = Kit.Label(o.transform, "GodModeIndicator", "God mode on").gameObject;
            D(o, "CoinsButton", menu.showDevCoinOptions, "Coins");
            D(o, "TicketsButton", menu.showDevTicketOptions, "Tickets");
            D(o, "XpButton", menu.showDevXpOptions, "XP");
            D(o, "TimeButton", menu.showDevTimeOptions, "Time travel");
            D(o, "UnlockAllButton", debug.unlockAll, "Unlock all");
            D(o, "UnlockStandardButton", debug.unlockStandard, "Unlock standard pilots");
            D(o, "UnlockStandardGoldButton", debug.unlockStandardGold, "Unlock standard gold pilots");
            D(o, "GodModeButton", debug.godMode, "God mode");
            D(o, "ShieldButton", debug.addLifeToPlayer, "Extra shield");
            D(o, "MusicButton", debug.toggleMusic, "Toggle music");
            D(o, "UIButton", debug.toggleUI, "Toggle UI");
            // The button's label Text is also handed to DebugSettings; includeInactive finds it
            // even while the panel is hidden.
            debug.widescreenToggleLabel = D(o, "WidescreenButton", debug.toggleFullWidescreen, "Toggle widescreen").GetComponentInChildren<Text>(true);
            D(o, "PilotLoopButton", debug.loopThroughPilots, "Loop through pilots");
            D(o, "AutoplayButton", debug.autoplay, "Autoplay");
            D(o, "ResetMissionsButton", debug.ResetDailyMissions, "Reset daily missions");
            D(o, "ResetAchievementsButton", debug.ResetAchievements, "Reset achievements");
            D(o, "ResetPilotsButton", debug.resetPilots, "Reset pilots");
            D(o, "ResetAllButton", debug.ResetAll, "Reset everything");
            D(o, "ClearCloudButton", debug.clearCloud, "Clear cloud");
            // The test ad button is given to a DebugAdButton on the same panel.
            o.gameObject.AddComponent<DebugAdButton>().adButton = D(o, "TestAdButton", debug.showDebugAd, "Test video ad");
            D(o, "TestInterstitialButton", debug.showDebugInterstitial, "Test interstitial");
            D(o, "HideDebugButton", debug.hideDebugPanel, "Hide debug panel");
            D(o, "StatusButton", gc.showDebugStatus, "Debug status");   // runs the debugStatus script
            // uiToggles and fitoutUI are the same array instance, not copies.
            debug.uiToggles = new[] { P("FitoutTopButtons").gameObject, P("FitoutMiddleButtons").gameObject, P("FitoutBottomButtons").gameObject };
            debug.fitoutUI = debug.uiToggles;

            var coins = P("DebugCoinsPanel");
            // Each iteration's lambda captures its own n, so Add1000CoinsButton, labelled "+1000
            // coins", calls addCoins(1000).
            foreach (int n in new[] { 100, 1000, 10000 }) D(coins, "Add" + n + "CoinsButton", () => debug.addCoins(n), "+" + n + " coins");
            var tickets = P("DebugTicketsPanel");
            foreach (int n in new[] { 10, 100 }) D(tickets, "Add" + n + "TicketsButton", () => debug.addTickets(n), "+" + n + " tickets");
            var xp = P("DebugXpPanel");
            foreach (int n in new[] { 100, 1000 }) D(xp, "Add" + n + "XpButton", () => debug.addXP(n), "+" + n + " XP");
            D(xp, "ClearXpButton", debug.clearXP, "Clear XP");
            D(xp, "ResetLevelButton", debug.resetLevel, "Reset level");
            var time = P("DebugTimePanel");
            // The cloud time label sits on the time panel with the travel buttons.
            time.gameObject.AddComponent<DebugDisplayCloudTime>().cloudTimeDisplay = Kit.Label(time.transform, "CloudTime");
            D(time, "ForwardFiveMinutesButton", debug.TimeForwardFiveMinutes, "+5 minutes");
            D(time, "BackwardFiveMinutesButton", debug.TimeBackwardFiveMinutes, "-5 minutes");
            D(time, "ForwardTwentyMinutesButton", debug.TimeForwardTwentyMinutes, "+20 minutes");
            D(time, "BackwardTwentyMinutesButton", debug.TimeBackwardTwentyMinutes, "-20 minutes");
            D(time, "ForwardOneHourButton", debug.TimeForwardOneHour, "+1 hour");
            D(time, "BackwardOneHourButton", debug.TimeBackwardOneHour, "-1 hour");
            D(time, "ForwardOneDayButton", debug.TimeForwardOneDay, "+1 day");
            D(time, "BackwardOneDayButton", debug.TimeBackwardOneDay, "-1 day");
            D(time, "ForwardOneWeekButton", debug.TimeForwardOneWeek, "+1 week");
            D(time, "BackwardOneWeekButton", debug.TimeBackwardOneWeek, "-1 week");
            D(time, "ForwardFourWeeksButton", debug.TimeForwardFourWeeks, "+4 weeks");
            D(time, "BackwardFourWeeksButton", debug.TimeBackwardFourWeeks, "-4 weeks");
            D(time, "ResetTimeButton", debug.resetDebugCloudTime, "Reset time");

            // The credits' debug status button (shown in the development build) and the status panel.
            var credits = P("CreditsPanel").gameObject.AddComponent<CreditsController>();
            // The debug status button and its controller share the credits panel.
            credits.debugButton = D(P("CreditsPanel"), "DebugStatusButton", credits.showDebugStatus, "Debug status").gameObject;
            var creditsButton = P("OptionsPanel").transform.Find("CreditsButton").GetComponent<Button>();
            // The existing listeners are removed first, so the credits button calls only
            // showCredits.
            creditsButton.onClick.RemoveAllListeners();
            creditsButton.onClick.AddListener(credits.showCredits);
            Kit.Label(P("DebugStatusPanel").transform, "Title", "Debug status");
            // The controller is made under canvas, outside the panels.
            Kit.Make<DebugStatusController>("DebugStatusController", canvas);
            Kit.Label(P("DevConsolePanel").transform, "Title", "Dev console");
            // The error text label goes on the dev error panel and is handed to the menu.
            menu.errorText = Kit.Label(P("DevErrorPanel").transform, "ErrorText");

            // The development build's big screenshot key (=) and its error panel for uncaught exceptions.
            if (!EnvironmentController.boolForKey("developmentBuild")) return;
            DevExceptionHandler.setupExceptionHandling();
            Kit.Make<Ellavex.BigScreenshot>("BigScreenshot", canvas).uiCanvas = canvas.GetComponent<CanvasGroup>() ?? canvas.gameObject.AddComponent<CanvasGroup>();
        }
    }
}
