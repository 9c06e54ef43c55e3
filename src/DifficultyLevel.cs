// The player's difficulty level; saved as its int value, so the order is fixed.
public enum DifficultyLevel
{
    Easy = 0,
    Medium = 1,
    Hard = 2,
    Extreme = 3
}
