/*
 * Per-screen choices for the button guide: a label for each of the four slots, and the label
 * color.
 */
using UnityEngine;

public class ButtonGuideSettings : MonoBehaviour
{
	public ButtonGuideLabel backButtonLabelKey;
	public ButtonGuideLabel submitButtonLabelKey;
	public ButtonGuideLabel yNavLabelKey;
	public ButtonGuideLabel xNavLabelKey;

	public bool darkButtonGuideLabels;
}
