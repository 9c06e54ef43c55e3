// Where the current daily-mission objective stands.
public enum ObjectivePlayState
{
    Idle,
    Playing,
    Completed,
    Failed
}
