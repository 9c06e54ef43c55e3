/// <summary>
/// A pilot slot shows the normal pilot or its gold version.
/// </summary>
public enum PilotVariant
{
	Normal,
	Gold
}
