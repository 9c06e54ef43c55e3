/*
 * Shows the What's New panel once per major version. On either of two notifications it compares
 * the version stored in player data with the current one. If the current one is newer, it
 * refreshes the panel, records the version and shows the panel a second later. Players still in
 * the tutorial are skipped.
 */
using System.Globalization;
using Assets.Code.UI.Panels;
using UnityEngine;

public class WhatsNewController : MonoBehaviour {
    public void bootstrap() {
        MDebug.Log("WhatsNewController starting up...");
        NotificationServer.instance.addObserver(gameObject, "ShowFitoutDidCompleteNotification", OnFitoutScreen);
        NotificationServer.instance.addObserver(gameObject, "GameShouldLoadNotification", OnFitoutScreen);
    }

    void OnFitoutScreen() {
        if (GameController.instance.shouldShowTutorial()) return;

        var lastPlayerVersionString = EconomyController.playerStringForKey("lastWhatsNewVersion");
        var newSinceLastTime = true;
        var currentVersionString = ConfigurationController.majorVersion();

        MDebug.LogPurple("Current version: " + currentVersionString);
        // A player with no stored version always counts as new.
        if (lastPlayerVersionString != null) {
            var previouslyReadVersionNumber = 0.0m;
            var currentVersionNumber = decimal.Parse(currentVersionString, CultureInfo.InvariantCulture);
            // Compared as decimals, so 2.10 is below 2.9; a stored value that fails to parse stays
            // 0, so the panel shows.
            decimal.TryParse(lastPlayerVersionString, NumberStyles.Number, CultureInfo.InvariantCulture, out previouslyReadVersionNumber);
            if (previouslyReadVersionNumber >= currentVersionNumber) newSinceLastTime = false;
        }

        if (newSinceLastTime) {
            SingletonMono<WhatsNewPanel>.instance.Update();
            // The version is marked at once, so the fitout's second notification (0.8 s after the
            // first) does not schedule the panel again.
            EconomyController.setPlayerStringForKey("lastWhatsNewVersion", currentVersionString);
            AnimationHelper.playAfterDelay(this, 1f, () => {
                GameController.instance.showPanelWithName("WhatsNewPanel", 0.1f);
                EconomyController.instance.saveLocalEconomicState();
            });
        }
    }
}
