/*
 * Fields of one more-games entry, filled from JSON by field name.
 */
using System.Collections.Generic;

// A more-games entry as read from JSON.
[System.Serializable]
public class GameEntityRaw
{
    public string appID, adType, desc, logo, banner, store, lastUpdate, bgImg, mgButton, bgColour, borderColour, ctaImg, ctaLink, title;
    public bool hide, silentUpdate;
    public int bgTileCount;
    public float bgTileRotation;
    /// <summary>
    /// Starts as an empty list, so it is non-null even before any events are read.
    /// </summary>
    public List<GameEventRaw> events = new List<GameEventRaw>();
}
