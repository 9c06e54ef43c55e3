/*
 * Shows a scrolling leaderboard that switches between global and friends scores, and between the
 * high-score and ball-mode boards. Opening the panel collects the pooled LeaderboardListing
 * children once and then requests data on the next frame: first the player's own entry, then the
 * top entries, and for a player far down a global board a second range around them. PopulateList
 * fills the pooled listings in order, hides the rest, and can show a spacer between the two
 * sections. The overrides convert between entry indexes, banner-space positions and scroll
 * positions, counting the spacer as a fraction of a banner height.
 */
using Ellavex;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 1591

public class LeaderboardPanel : ScrollPanel<LeaderboardListing, LeaderboardPanel>
{
    private const string globalHighScoresHeaderKey = "GLOBAL_HIGH_SCORES_HEADER";
    private const string friendsHighScoresHeaderKey = "FRIENDS_HIGH_SCORES_HEADER";
    private const string globalBallModeScoresHeaderKey = "GLOBAL_BALL_MODE_SCORES_HEADER";
    private const string friendsBallModeScoresHeaderKey = "FRIENDS_BALL_MODE_SCORES_HEADER";

    public Color bannerSelfTint;
    public Text descriptionText;
    public Text currRank;
    public Text boardHeader;
    public Transform listParent;
    public GameObject waitOverlay;
    public GameObject headerText;

    public RectTransform sectionSpacer;
    /// <summary>
    /// Rows fetched from the top of the board, and on each side of the player's rank when a second
    /// request is made.
    /// </summary>
    public int numTopEntries;
    public int numEntriesNearPlayer;

    public Button globalButton;
    public Button friendsButton;
    public Button normalModeButton;
    public Button ballModeButton;

    /// <summary>
    /// True between panelWillMoveIn and panelWillMoveOut.
    /// </summary>
    public static bool isShowing { get; private set; }

    private bool showingGlobalScores = false;
    private bool showingBallScores = false;
    /// <summary>
    /// Position in activeListings at which the spacer starts; equal to the number of top entries
    /// last shown.
    /// </summary>
    private int spacerIndex;

    void panelWillMoveIn()
    {
        // While inSetup is set, the Set* handlers only change their flag, and the deferred
        // RequestEntries below picks that flag up.
        inSetup = true;
        isShowing = true;
        waitOverlay.SetActive(true);
        // First opening only. PopulateList fills these listings by index, so there must be at
        // least as many as the entries a request returns.
        if (!sizesInitialised)
        {
            InitialiseSizes();
            for (int i = 0; i < listParent.childCount; i++)
            {
                LeaderboardListing listEntry = listParent.GetChild(i).GetComponent<LeaderboardListing>();
                if (listEntry)
                {
                    listEntries.Add(listEntry);
                }
            }
            // Defaults apply only on the first opening; later openings keep the last board chosen.
            showingGlobalScores = true;
            showingBallScores = false;
            UpdateButtonStates();
        }

        AnimationHelper.playOnNextFrame(this, () =>
        {
            // SetBannerPositions starts half a viewport down, and the content height adds a full
            // viewport height, so the first and last entries can scroll to the middle.
            paddingHeight = scrollRect.viewport.rect.height * 0.5f;
            RequestEntries();
        });
        // Setup ends four frames later, after the deferred request has been sent.
        AnimationHelper.playAfterFrames(this, 4, () =>
        {
            inSetup = false;
        });
        if (!EconomyController.playerStringForKey("hasViewedLeaderboard").parseBool())
        {
            EconomyController.setPlayerStringForKey("hasViewedLeaderboard", "true");
        }
        
        // Paired with the unsubscribe in panelWillMoveOut; the direct call applies the current
        // input type at once.
        ControllerSupportManager.instance.InputTypeChanged += UpdateScrollbarVisibility;
        UpdateScrollbarVisibility(ControllerSupportManager.instance.LastInputType);
    }

    void panelWillMoveOut()
    {
        isShowing = false;
        ControllerSupportManager.instance.InputTypeChanged -= UpdateScrollbarVisibility;
        GameController.instance.hidePanelWithName("LeaderboardErrorPanel");
    }

    /// <summary>
    /// During setup only the flag changes, so the button states are not refreshed here.
    /// </summary>
    public void SetGlobal()
    {
        showingGlobalScores = true;
        if (inSetup)
        {
            return;
        }
        RequestEntries();
        UpdateButtonStates();
    }
    public void SetFriends()
    {
        showingGlobalScores = false;
        if (inSetup)
        {
            return;
        }
        RequestEntries();
        UpdateButtonStates();
    }

    public void SetHighScoreBoard()
    {
        showingBallScores = false;
        if (inSetup)
        {
            return;
        }
        RequestEntries();
        UpdateButtonStates();
    }

    public void SetBallModeBoard()
    {
        showingBallScores = true;
        if (inSetup)
        {
            return;
        }
        RequestEntries();
        UpdateButtonStates();
    }

    private void UpdateButtonStates()
    {
        // In each pair, the button for the choice already shown is made non-interactable.
        globalButton.interactable = !showingGlobalScores;
        friendsButton.interactable = showingGlobalScores;
        normalModeButton.interactable = showingBallScores;
        ballModeButton.interactable = !showingBallScores;

        // Update graphics
        foreach (var button in new Button[] { globalButton, friendsButton, normalModeButton, ballModeButton})
        {
            foreach (var graphic in button.GetComponentsInChildren<Graphic>())
            {
                if (button.targetGraphic != graphic)
                {
                    // Every child graphic except the button's target graphic is black on a
                    // pressable button and white on the current choice.
                    graphic.color = button.interactable ? Color.black : Color.white;
                }
            }
        }
        // Set text
        var headerKey = showingGlobalScores ? 
            (showingBallScores ? globalBallModeScoresHeaderKey : globalHighScoresHeaderKey) :
            (showingBallScores ? friendsBallModeScoresHeaderKey : friendsHighScoresHeaderKey);
        // For example, friends with ball mode selects FRIENDS_BALL_MODE_SCORES_HEADER.
        boardHeader.text = LocalizationController.stringForKey(headerKey);
    }

    void RequestEntries()
    {
        GameController.instance.hidePanelWithName("LeaderboardErrorPanel");
        waitOverlay.SetActive(true);
        var boardID = showingBallScores ? SingletonMono<SteamController>.instance.ballScoresBoardID : SingletonMono<SteamController>.instance.highScoresBoardID;
        // The player's own entry comes first, because its rank decides whether one or two range
        // requests are needed.
        SteamController.GetCurrentPlayerLeaderboardEntry(boardID, (playerEntry, success) =>
        {
            if (HandleRequestFailure(success)) return;
            int numTop = numTopEntries;
            // With numTopEntries 10 and numEntriesNearPlayer 2, rank 12 passes (12 ≤ 13) and
            // numTop becomes max(14, 10) = 14, so one request covers the player and two below.
            // Rank 20 keeps numTop at 10.
            if (playerEntry.Length > 0 && playerEntry[0].rank <= numTop + numEntriesNearPlayer + 1)
            {
                // If the player is in range of the top scores, we don't have to do 2 requests
                numTop = Mathf.Max(playerEntry[0].rank + numEntriesNearPlayer, numTop);
            }
            SteamController.GetLeaderboardEntries(boardID, (topEntries, topSuccess) =>
            {
                if (HandleRequestFailure(topSuccess)) return;
                // Only global boards get a second range. The test uses the number of entries
                // actually returned, so with 10 top entries rank 20 (> 13) requests ranks 18 to
                // 22; the friends board always shows one list.
                if (showingGlobalScores && playerEntry.Length > 0 && playerEntry[0].rank > topEntries.Length + numEntriesNearPlayer + 1)
                {
                    SteamController.GetLeaderboardEntries(boardID, (nearEntries, nearSuccess) =>
                    {
                        PopulateList(topEntries, nearEntries);
                    }, showingGlobalScores, playerEntry[0].rank - numEntriesNearPlayer, playerEntry[0].rank + numEntriesNearPlayer);
                }
                else
                {
                    PopulateList(topEntries, null);
                }
            }, showingGlobalScores, 1, numTop);
        });
    }

    /// <summary>
    /// Returns true after hiding the wait overlay and showing the error panel, so the callback
    /// stops there.
    /// </summary>
    bool HandleRequestFailure(bool success)
    {
        if (success) return false;
        waitOverlay.SetActive(false);
        GameController.instance.showPanelWithName("LeaderboardErrorPanel", 0.05f);
        return true;
    }

    public void PopulateList(LeaderboardEntry[] topEntries, LeaderboardEntry[] entriesNearPlayer)
    {
        waitOverlay.SetActive(false);
        // The spacer is shown only when there is a second section, and it is placed at the child
        // position that equals the count of top entries.
        sectionSpacer.gameObject.SetActive(entriesNearPlayer != null);
        spacerIndex = topEntries.Length;
        sectionSpacer.transform.SetSiblingIndex(spacerIndex);
        // Stays 0 unless a row is flagged as the current player. If the player appears in both
        // sections, the later, near-player row wins.
        currentEntryIndex = 0;
        var nameIndex = 0;
        for (var i = 0; i < topEntries.Length; i++)
        {
            listEntries[nameIndex].gameObject.SetActive(true);
            listEntries[nameIndex].setup(topEntries[i]);
            if (topEntries[i].isCurrentPlayer)
            {
                currentEntryIndex = nameIndex;
            }

            nameIndex++;
        }

        if (entriesNearPlayer != null)
        {
            for (var i = 0; i < entriesNearPlayer.Length; i++)
            {
                listEntries[nameIndex].gameObject.SetActive(true);
                listEntries[nameIndex].setup(entriesNearPlayer[i]);
                if (entriesNearPlayer[i].isCurrentPlayer)
                {
                    currentEntryIndex = nameIndex;
                }

                nameIndex++;
            }
        }
        
        // Pooled listings left over are hidden.
        for (; nameIndex < listEntries.Count; nameIndex++)
        {
            listEntries[nameIndex].gameObject.SetActive(false);
        }
        
        // Rebuilt in content child order from active listings only; the spacer and any other
        // children without a listing are skipped.
        activeListings.Clear();
        for (int i = 0; i < scrollRect.content.transform.childCount; i++)
        {
            LeaderboardListing banner = scrollRect.content.transform.GetChild(i).GetComponent<LeaderboardListing>();

            if (!banner)
            {
                continue;
            }
            
            if (banner.gameObject.activeSelf)
            {
                activeListings.Add(banner);
            }
        }
        // For example, 15 rows and no spacer give 14 banner heights plus one viewport height.
        scrollRect.content.sizeDelta = new Vector2(0.0f, totalBannerSpaceHeight * bannerHeight + scrollRect.viewport.rect.height);
        // Index 0 is focused at once. Otherwise scrolling waits a frame, using a copy of the index
        // taken now.
        if (currentEntryIndex == 0)
        {
            FocusOnEntry(listEntries[0]);
        }
        else
        {
            var cachedEntryIndex = currentEntryIndex;
            AnimationHelper.playOnNextFrame(this, () =>
            {
                ScrollToEntry(cachedEntryIndex);
            });
        }
    }
    protected override void UpdateInfo()
    {
        // Entries with a null pilot key leave the previous description in place.
        if (focusedEntry && focusedEntry.gameObject.activeSelf && focusedEntry.leaderboardEntry.pilotKey != null)
        {
            descriptionText.text = LocalizationController.stringForKey(focusedEntry.leaderboardEntry.pilotKey);
        }
    }
    
    protected override void SetBannerPositions()
    {
        // Positions run downward as negative y. Each focused entry gets half its extra size above
        // and half below, and the start is raised by that half so the first row keeps its place
        // when focused.
        float verticalSpace = -paddingHeight + 0.5f * bannerHeight * focusedSizeDifference;

        for (var i = 0; i < activeListings.Count; i++)
        {
            // The net step is minus the spacer height, with the spacer shifted by half the
            // banner/spacer difference. For a banner of 100 and a spacer of 40, it moves up 30, is
            // placed, and then moves down 70.
            if (i == spacerIndex && sectionSpacer.gameObject.activeSelf)
            {
                verticalSpace += 0.5f * (bannerHeight - sectionSpacer.rect.height);
                sectionSpacer.anchoredPosition = new Vector2(0.0f, verticalSpace);
                verticalSpace -= bannerHeight - 0.5f * (bannerHeight - sectionSpacer.rect.height);
            }

            if (activeListings[i] == focusedEntry)
            {
                verticalSpace -= focusedSizeDifference * bannerHeight * 0.5f;
            }
            activeListings[i].rectTransform.anchoredPosition = new Vector2(0.0f, verticalSpace);

            if (activeListings[i] == focusedEntry)
            {
                verticalSpace -= focusedSizeDifference * bannerHeight * 0.5f;
            }
            verticalSpace -= bannerHeight;
        }
    }
    
    protected override void SetEntryFocus(LeaderboardListing entry)
    {
        entry.setFocusColours(focusColor);
    }

    /// <summary>
    /// Distance from the first to the last entry in banner heights. For example, 15 rows with a
    /// spacer half a banner high give 14.5.
    /// </summary>
    protected override float totalBannerSpaceHeight
    {
        get
        {
            float result = activeListings.Count - 1.0f;
            if (sectionSpacer.gameObject.activeSelf)
            {
                result += sectionSpacer.rect.height / bannerHeight;
            }
            return result;
        }
    }
    
    /// <summary>
    /// 1 is the top and 0 the bottom. With a total of 14.5, spacerIndex 10 and a 0.5 spacer, entry
    /// 10 gives 1 − 10/14.5 − 0.5/14.5 ≈ 0.276. The zero guard covers a single row without a
    /// spacer.
    /// </summary>
    protected override float TargetScrollPosForEntry(int entry)
    {
        if (totalBannerSpaceHeight == 0f)
        {
            return 1.0f;
        }
        float result = 1.0f - entry / totalBannerSpaceHeight;
        if (sectionSpacer.gameObject.activeSelf && entry >= spacerIndex)
        {
            result -= sectionSpacer.rect.height / bannerHeight / totalBannerSpaceHeight;
        }

        return result;
    }
    
    /// <summary>
    /// Inverse of BannerSpacePosForEntry. With spacerIndex 10 and a spacer of 0.5, pos 11.4 is past
    /// 10.25, so it becomes 10.9, which rounds to entry 11. The result is clamped to valid indexes.
    /// </summary>
    protected override int EntryForBannerSpacePos(float pos)
    {
        var sectionSpacerSize = sectionSpacer.rect.height / bannerHeight;
        // Cut off at 50% of the size.
        var minSpacerPos = spacerIndex + sectionSpacerSize * 0.5f;
        if (sectionSpacer.gameObject.activeSelf && pos >= minSpacerPos)
        {
            pos -= sectionSpacer.rect.height / bannerHeight;
        }
        var result = Mathf.Clamp(Mathf.RoundToInt(pos), 0, activeListings.Count - 1);
        return result;
    }
    /// <summary>
    /// Entries at or after the spacer are shifted by its fraction; for example, entry 10 with a 0.5
    /// spacer maps to 10.5.
    /// </summary>
    protected override float BannerSpacePosForEntry(int entry)
    {
        float result = entry;
        if (sectionSpacer.gameObject.activeSelf && result >= spacerIndex)
        {
            result += sectionSpacer.rect.height / bannerHeight;
        }

        return result;
    }

    /// <summary>
    /// Swaps the back button for the info panel and hides the header; hideInfo undoes each step.
    /// </summary>
    public override void ShowInfo()
    {
        GameController.instance.showPanelWithName("LeaderboardInfoPanel", 0.1f);
        GameController.instance.hidePanelWithName("LeaderboardBackButton");
        headerText.SetActive(false);
    }

    public void hideInfo()
    {
        GameController.instance.showPanelWithName("LeaderboardBackButton", 0.1f);
        GameController.instance.hidePanelWithName("LeaderboardInfoPanel");
        headerText.SetActive(true);
    }
};
