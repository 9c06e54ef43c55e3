// A dated event of a more-games entry, as read from JSON.
[System.Serializable]
public class GameEventRaw
{
    public string title;
    public string start;
    public string end;
}
