/*
 * A singleton that shows button hints in four slots, with text built from localized keys derived
 * from each label's name. A slot set to None is hidden. While the vertical slot means scrolling,
 * input-type changes swap its text between a thumbstick hint and a mouse-scroll hint.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonGuide : SingletonMono<ButtonGuide>
{
	public RectTransform content;
	public RectTransform guide;

	public GameObject backParent;
	public GameObject submitParent;
	public GameObject yNavParent;
	public GameObject xNavParent;
	public GameObject rightStickIndicator;

	public Text backLabel;
	public Text submitLabel;
	public Text yNavLabel;
	public Text xNavLabel;

	public Color lightLabelColor;
	public Color darkLabelColor;

	public CanvasGroup canvasGroup;

	public ControllerSupportManager.InputType defaultIcons;

	private bool showing;
	/// <summary>
	/// This is set only through the vertical slot and decides whether input-type changes rewrite
	/// its text.
	/// </summary>
	private bool rightStickCurrentlyScrolls = false;
	/// <summary>
	/// This remembers the last input that was not mouse or touch, so touching the mouse does not
	/// change the scroll hint.
	/// </summary>
	private ControllerSupportManager.InputType lastNonMouseInputType;

	private void Awake()
	{
		// Subscribes in Awake, so input changes reach this guide from the moment it is created.
		SingletonMono<ControllerSupportManager>.instance.InputTypeChanged += InputTypeChanged;
	}

	private void Update()
	{
		bool up;
	}

	private void SetLabel(GameObject parent, Text label, ButtonGuideLabel labelKey, bool useDarkLabel, bool setRightStick = false)
	{
		parent.SetActive(labelKey != ButtonGuideLabel.None);
		if (labelKey != ButtonGuideLabel.None)
		{
			// For example, the label Scroll looks up the key BUTTON_GUIDE_SCROLL.
			label.text = LocalizationController.stringForKey($"BUTTON_GUIDE_{labelKey.ToString().ToUpper()}");
			label.color = useDarkLabel ? darkLabelColor : lightLabelColor;
		}

		if (setRightStick)
		{
			rightStickCurrentlyScrolls = labelKey == ButtonGuideLabel.Scroll;
			rightStickIndicator.SetActive(rightStickCurrentlyScrolls);
			// Refreshes the scroll hint right away with the current input type, and again on the
			// next frame.
			InputTypeChanged(SingletonMono<ControllerSupportManager>.instance.LastInputType);

			AnimationHelper.playOnNextFrame(GameController.instance, () => InputTypeChanged(SingletonMono<ControllerSupportManager>.instance.LastInputType));
		}
	}

	public void SetLabels(ButtonGuideLabel backButton, ButtonGuideLabel submitButton, ButtonGuideLabel yNav, ButtonGuideLabel xNav, bool useDarkLabels)
	{
		SetLabel(backParent, backLabel, backButton, useDarkLabels);
		SetLabel(submitParent, submitLabel, submitButton, useDarkLabels);
		SetLabel(yNavParent, yNavLabel, yNav, useDarkLabels, true);
		SetLabel(xNavParent, xNavLabel, xNav, useDarkLabels);
	}

	private void InputTypeChanged(ControllerSupportManager.InputType inputType)
	{
		// For mouse or touch, the remembered type is used instead. Before any other input has
		// arrived, that is the enum's default value.
		if (inputType == ControllerSupportManager.InputType.MouseOrTouch)
		{
			inputType = lastNonMouseInputType;
		}
		else
		{
			lastNonMouseInputType = inputType;
		}

		if (rightStickCurrentlyScrolls)
		{
			// Only Controller gets the thumbstick hint; every other type gets the mouse-scroll
			// hint.
			ButtonGuideLabel scrollLabel = inputType == ControllerSupportManager.InputType.Controller ? ButtonGuideLabel.RightThumbstick : ButtonGuideLabel.MouseScroll;
			yNavLabel.text = LocalizationController.stringForKey($"BUTTON_GUIDE_{scrollLabel.ToString().ToUpper()}");
		}
	}
}
