/// <summary>
/// The pilot ability slot an ability fills.
/// </summary>
public enum Slot
{
	One,
	Two,
	Three
}
