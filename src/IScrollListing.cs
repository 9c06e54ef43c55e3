using UnityEngine;

/// <summary>
/// One row of a ScrollPanel: it is sized and placed through its rect, and drops its focus look on
/// revertFocus.
/// </summary>
public interface IScrollListing
{
	RectTransform rectTransform { get; }
	void revertFocus();
}
