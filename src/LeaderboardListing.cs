/*
 * Drives one leaderboard row. setup copies a LeaderboardEntry's name, rank, score, pilot and boost
 * into the text fields and icons, and toggles the self and friend markers. setFocusColours saves
 * the current banner colour and enlarges the name and rank text, and revertFocus puts both back.
 * Each focus must be reverted before the next setFocusColours, or the saved colour becomes the
 * focus colour itself.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 1591

[RequireComponent(typeof(LayoutElement))]
public class LeaderboardListing : MonoBehaviour, IScrollListing
{
    public RectTransform rectTransform { get; private set; }
    
    public Text nameText;
    public Text rankText;
    public Text scoreText;
    public Text pilotText;
    public Text boostText;
    public int normalTextSize;
    public int focusedTextSize;
    
    public GameObject selfImage;
    public GameObject friendImage;
    public GameObject focusImage;
    public Image bannerImage;
    public RawImage icon;
    public RawImage boostIcon;

    internal LayoutElement layoutElement;

    internal LeaderboardEntry leaderboardEntry;
    Color lastBannerColour;
    
    public void Awake()
    {
        layoutElement = GetComponent<LayoutElement>();
        // Cached once so the panel can set anchoredPosition directly; the cast gives null if the
        // transform is not a RectTransform.
        rectTransform = transform as RectTransform;
    }

    public void setup(LeaderboardEntry entry)
    {
        leaderboardEntry = entry;
        
        nameText.text = entry.displayName;
        rankText.text = entry.rank.ToString();
        scoreText.text = entry.score.ToString();
        
        // A null pilot key falls back to the "goodguy_random" key, for both the pilot text and the
        // pilot icon below.
        if (entry.pilotKey == null)
        {
            pilotText.text = LocalizationController.stringForKey("goodguy_random");
        }
        else
        {
            pilotText.text = LocalizationController.stringForKey(entry.pilotKey);
        }
        boostText.text = LocalizationController.stringForKey(entry.boostKey);
        if (entry.pilotKey == null)
        {
            icon.texture = ItemIconCache.IconForItem("goodguy_random", false, true);
        }
        else
        {
            icon.texture = ItemIconCache.IconForItem(entry.pilotKey, false, true);
        }
        boostIcon.texture = ItemIconCache.IconForItem(entry.boostKey, true, true);

        selfImage.SetActive(entry.isCurrentPlayer);
        friendImage.SetActive(entry.isFriend);
    }

    public void setBannerColours(Color bannerColour)
    {
        bannerImage.color = bannerColour;
        // Kept in step with the banner so that revertFocus after a later focus restores this
        // colour.
        lastBannerColour = bannerColour;
    }
    public void setFocusColours(Color bannerColour)
    {
        lastBannerColour = bannerImage.color;
        bannerImage.color = bannerColour;
        nameText.resizeTextMaxSize = rankText.resizeTextMaxSize = focusedTextSize;

    }

    public void revertFocus()
    {
        bannerImage.color = lastBannerColour;
        nameText.resizeTextMaxSize = rankText.resizeTextMaxSize = normalTextSize;
    }
};
