using System.Collections.Generic;

// What the game knows about one kind of enemy: its ID and its tags ("boss", "rare" …).
[System.Serializable]
public class EnemyInfo
{
    public string enemyID;
    public List<string> tags = new List<string>();

    public bool matchesTag(string tag)
    {
        if (string.IsNullOrEmpty(tag)) return false;
        for (int i = 0; i < tags.Count; i++)
        {
            if (string.Equals(tags[i], tag, System.StringComparison.OrdinalIgnoreCase)) return true;
        }
        return false;
    }

    public bool matchesTags(List<string> wanted)
    {
        if (wanted == null) return false;
        for (int i = 0; i < wanted.Count; i++)
        {
            if (matchesTag(wanted[i])) return true;
        }
        return false;
    }
}
