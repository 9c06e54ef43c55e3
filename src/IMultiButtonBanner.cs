using UnityEngine.UI;

/// <summary>
/// A banner with several buttons, listed in navigation order.
/// </summary>
public interface IMultiButtonBanner
{
	Selectable[] GetOrderedBannerButtons();
}
