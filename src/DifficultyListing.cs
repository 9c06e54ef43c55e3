/*
 * One row of a difficulty scroll list. Setup fills the label, one-based number, icon and
 * description from a difficulty name. The focus methods swap banner colours, text size and icon
 * visibility, saving the earlier colours so revertFocus can put them back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DifficultyListing : MonoBehaviour, IScrollListing
{
    public RectTransform rectTransform { get; private set; }
    public Text labelText;
    public Text numberText;
	public int normalTextSize;
	public int focusedTextSize;

	public GameObject focusImage;
    public Image numberImage;
    public Image bannerImage;
	public Image icon;
    
	[HideInInspector]
	public string description;
	[HideInInspector]
	public string diffLevel;

	[System.Serializable]
	public struct DifficultyLevelDisplay
	{
		public DifficultyLevel difficulty;
		public Sprite icon;
		public string description;
	}

	public List<DifficultyLevelDisplay> difficultyDisplayInfo;

	private DifficultyLevel level;
    private Color lastBannerColour;
    private Color lastNumberColour;

    internal LayoutElement layoutElement;
    
    /// <summary>
    /// Caches the layout element and rect transform; both stay null until Awake runs.
    /// </summary>
    public void Awake()
    {
        layoutElement = GetComponent<LayoutElement>();
        rectTransform = transform as RectTransform;
    }
    
    public void setup(int num, string difficultyLevel)
    {


		diffLevel = difficultyLevel;
		// Parses the lower-cased name into the enum used to choose the display entry.
		level = DifficultyController.instance.getDifficultyFromString(difficultyLevel.ToLower());
		labelText.text = LocalizedName();
		
		// num is zero-based; index 0 displays as 1.
		numberText.text = (num+1).ToString();
		// List.Find returns a default struct when no entry matches, leaving the icon sprite null.
		var displaySettings = difficultyDisplayInfo.Find(dl => dl.difficulty == level);
		icon.sprite = displaySettings.icon;

		var diffSettings = DifficultyController.instance.getDifficultySettings(diffLevel);


		description = LocalizationController.stringForKey(("DIFFICULTY_DESCRIPTION_" + diffLevel).ToUpper()).Replace("<1>", diffSettings.bonusTickets.ToString());

	}

    /// <summary>
    /// Also records these colours as the restore point for revertFocus.
    /// </summary>
    public void setBannerColours(Color bannerColour, Color numberColour)
    {
        bannerImage.color = bannerColour;
        lastBannerColour = bannerColour;
        numberImage.color = numberColour;
        lastNumberColour = numberColour;
    }

	public void setFocusColours(Color bannerColour, Color numberColour)
	{
		// Saves the current colours first; a second call without a revert overwrites the saved
		// ones with the focused colours.
		lastBannerColour = bannerImage.color;
		lastNumberColour = numberImage.color;

		bannerImage.color = bannerColour;
		numberImage.color = numberColour;

		// Both labels share one maximum size for auto-resized text.
		labelText.resizeTextMaxSize = numberText.resizeTextMaxSize = focusedTextSize;
		icon.gameObject.SetActive(true);
	}

	public void revertFocus()
	{
		// Restores whatever setBannerColours or setFocusColours last saved.
		bannerImage.color = lastBannerColour;
		numberImage.color = lastNumberColour;

		labelText.resizeTextMaxSize = numberText.resizeTextMaxSize = normalTextSize;
		icon.gameObject.SetActive(false);
	}

	string LocalizedName()
	{
		return LocalizationController.stringForKey(("DIFFICULTY_LABEL_" + diffLevel).ToUpper());
	}
}
