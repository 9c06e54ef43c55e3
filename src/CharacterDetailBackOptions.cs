/// <summary>
/// Lists where going back from character detail can lead.
/// </summary>
public enum CharacterDetailBackOptions
{
    carousel,
    unlockDisplay,
    none
}
