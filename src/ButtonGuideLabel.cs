/// <summary>
/// Lists the labels a button guide can show, None included.
/// </summary>
public enum ButtonGuideLabel
{
	None,
	Back,
	Skip,
	Select,
	SwapPilot,
	Navigate,
	Change,
	Scroll,
	RightThumbstick,
	MouseScroll
}
