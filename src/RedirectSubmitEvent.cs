using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A submit on this control also presses the target, or the active member of the target's toggle
/// set (PanelUINavigation does the redirect).
/// </summary>
public class RedirectSubmitEvent : MonoBehaviour
{
	public Selectable targetToggleSetMember;
}
