// A friend's score loaded from the game service.
public class FriendScore
{
    public string userID;
    public int score;

    public FriendScore(string userID, int score)
    {
        this.userID = userID;
        this.score = score;
    }
}
