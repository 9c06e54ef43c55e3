/// <summary>
/// Analytics segments a player can join; SegmentController saves their names.
/// </summary>
public enum PlayerSegment {
    buyer,
    doublerBuyer,
    goldenTicketBuyer,
    boostRenterCoins,
    boostAdsWatcher,
    continueAdWatcher,
    dailyMissionsContinueAdWatcher,
    dailyMissionsPlayer,
    earnCoinsAdWatcher
}
