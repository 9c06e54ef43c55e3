// How much an offer wants to be shown after a round.
public enum OfferPanelShowState
{
    doNotShow,
    canShow,
    wantsToShow,
    needsToShow,
    mustShow
}
