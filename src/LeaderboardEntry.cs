// One row of a leaderboard as the leaderboard panel lists it.
[System.Serializable]
public class LeaderboardEntry
{
    public string displayName;
    public int rank;
    public long score;
    public string pilotKey;
    public string boostKey;
    public bool isCurrentPlayer;
    public bool isFriend;
}
