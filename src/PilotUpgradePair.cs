using System;

// c# tuples are better (http://www.dotnetperls.com/tuple) but this is more unity-serializable
[Serializable]
public class PilotUpgradePair
{
    public string characterId;
    public string upgradeKey;
}
