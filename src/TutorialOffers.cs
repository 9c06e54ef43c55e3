/*
 * Drives the tutorial panels. bootstrap stores it as OfferController.tutorialOffers instead of
 * registering it, so calculateOffers checks it before the regular offers. While steps remain, it
 * must show the panels of the next step, alone.
 */
using UnityEngine;
using System.Collections.Generic;
using QuickButtonTutorial;

public class TutorialOffers : OfferPanel
{
	public override void bootstrap()
	{
		OfferController.instance.tutorialOffers = this;
	}
	
	public override void reset()
	{		
		currentState = OfferPanelShowState.doNotShow;	
		
		List<string> tutorial = EnvironmentController.stringListForKey("uiTutorialFlow");
		if (EnvironmentController.isPCversion())
		{
			tutorial = EnvironmentController.stringListForKey("uiTutorialFlowPC");
		}
		
		int maxTutorials = tutorial.Count;
		int amountSeen = EconomyController.playerIntForKey("numberOfTutorialPanelsSeen", 0);
		
		if (amountSeen >= maxTutorials)
		{
			return;
		}
		
		currentState = OfferPanelShowState.mustShow;
		panelsToShow.Clear();
		
		// Each flow entry is a space-separated list of panel names, chosen by the saved count of
		// steps seen. For example, an entry "A B" shows panels A and B together.
		string[] tutorialPanels = tutorial[amountSeen].Split(' ');
		
		for (int i = 0; i < tutorialPanels.Length; i++)
		{
			MDebug.LogRed("PANEL:"+tutorialPanels[i]);
			PanelMover pm = GameController.instance.interfacePanels.panelWithName(tutorialPanels[i]);
			panelsToShow.Add(pm);
		}
	}
	
	public override bool mustBeAlone()
	{
		return true;
	}
	
	public override void offerWasShown()
	{
		int amountSeen = EconomyController.playerIntForKey("numberOfTutorialPanelsSeen", 0);
		amountSeen++;
		EconomyController.setPlayerIntForKey("numberOfTutorialPanelsSeen", amountSeen);
	}
}
