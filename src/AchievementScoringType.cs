/// <summary>
/// Each value names the counter that an achievement's progress is read from.
/// </summary>
public enum AchievementScoringType
{
    Points,
    CoinsCollected,
    PilotsUnlocked,
    EnemiesDefeated,
    ObjectiveTypesCompleted,
    ConsecutiveDaysPlayed,
    UpgradeScreenBoostsBought,
    CoinsSpentOnBoosts,
    SidekicksUsed,
    BallBounces,
    DailyMissionsCompleted,
    DailyMissionMonthsCleared,
    GoldenTicketsCollected,
    ObjectiveVariantsCompleted,
    ObjectiveGoalCollected,
    QuestsCompleted
}
//these determine what stat the points are being earned from. if the listed counter is not the point type then an entry should be made in SessionStats
