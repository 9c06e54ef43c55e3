/*
 * Points PC players who use keyboard or controller toward the fire modes, alone on screen. It
 * stops once they have used fire modes or the banner has been shown maxTimesToShow times. Each
 * showing increments the saved count, and pressing opens the fire-modes menu.
 */
using UnityEngine;
using Ellavex;

public class ShowShootButton : OfferPanel
{
	public int maxTimesToShow = 3;

	public override void reset()
	{
        currentState = OfferPanelShowState.doNotShow;

        if (!EnvironmentController.isPCversion())
            return;

        int shown = EconomyController.playerIntForKey("ShootButtonBannerShownTimes");
        // With the default of 3, showings one to three are allowed, and a saved count of 3 stops
        // it.
        if (shown >= maxTimesToShow)
            return;

        string reward = EconomyController.playerStringForKey("HasUsedFireModes");
        bool usedFireModes = MathfExtensions.parseBool(reward);

        if (usedFireModes)
            return;

        if (SingletonMono<ControllerSupportManager>.instance.LastInputType == ControllerSupportManager.InputType.Keyboard ||
            SingletonMono<ControllerSupportManager>.instance.LastInputType == ControllerSupportManager.InputType.Controller)
        {
            currentState = OfferPanelShowState.needsToShow;
        }
    }
	
	public override bool mustBeAlone()
	{
		return true;
	}
	
	public override void offerButtonWasPressed()
	{
		GameController.instance.menuController.showFireModes();
	}
	
	public override void offerWasShown()
	{
		EconomyController.incrementPlayerIntForKey("ShootButtonBannerShownTimes");
	}

}
