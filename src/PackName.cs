/// <summary>
/// The character packs in release order; CurrentPackTimeController casts 0 to 3 to these.
/// </summary>
public enum PackName
{
	OriginalPack,
	SecondPack,
	ThirdPack,
	FourthPack
}
