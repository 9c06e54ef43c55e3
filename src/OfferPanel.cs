/*
 * Base for every offer banner. bootstrap registers it with OfferController, whose calculateOffers
 * calls reset so the subclass can set currentState, then reads that state through panelShowState.
 * By default an offer does not show and must be alone.
 */
using UnityEngine;
using System.Collections.Generic;

public class OfferPanel : MonoBehaviour
{
	protected OfferPanelShowState currentState = OfferPanelShowState.doNotShow;
	public List<PanelMover> panelsToShow = new List<PanelMover>();
	public bool grabActiveButton;
	
	public virtual void bootstrap()
	{
		OfferController.instance.registerOffer(this);
	}
	
	public virtual void reset()
	{
	}
	
	public virtual OfferPanelShowState panelShowState()
	{
		return currentState;
	}
	
	public virtual bool mustBeAlone()
	{
		return true;
	}
	
	public virtual void offerWasShown()
	{
	}
	
	public virtual void offerButtonWasPressed()
	{
	}
}
