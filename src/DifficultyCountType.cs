// Which round counter the game-speed curve is read against (GameController.timeScaleCountType).
public enum DifficultyCountType
{
    questCount,
    waveCount,
    missionCount,
    roundSeconds
}
