using UnityEngine;

// A daily-mission objective: what to score (scoreObject: an enemy prefab to kill, a collectable prefab to pick up, or
// anything named "escort" for seconds survived, or none for the round's points), how much, and its localized texts.
[CreateAssetMenu(menuName = "Scriptable Objects/Objective")]
public class Objective : ScriptableObject
{
    public string nameKey;
    public string hintKey;
    public string icon;
    public bool cumulativeScore;
    public bool allowContinue = true;
    public int goalScore = 10;
    public Object scoreObject;
    public float timeLimit;

    public string localizedName { get { return localize(nameKey); } }
    public string localizedHint { get { return localize(hintKey); } }

    static string localize(string key)
    {
        if (string.IsNullOrEmpty(key)) return string.Empty;
        string text = LocalizationController.stringForKey(key);
        return string.IsNullOrEmpty(text) ? key : text;
    }
}
