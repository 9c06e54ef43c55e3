/*
 * Drives a vertically scrolling list of banners in which the banner nearest the scroll position is
 * enlarged and focused, and the list eases onto whole entries after a drag or flick. Scroll
 * positions are converted into banner space, where 0 is the first active listing and Count-1 the
 * last, so a normalized position of 1 (top) maps to entry 0. UpdateFocus runs on every ScrollRect
 * change; it refocuses and decides whether to start a coasting snap. ScrollToEntry and SnapToEntry
 * move to an entry on request, and Scroll and EndScroll feed external velocity into the same
 * coasting path. InitialiseSizes must run before scrolling so the size ratios and the change
 * listener exist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// TPanel is the concrete subclass itself, so SingletonMono can expose it as the single instance;
/// subclasses supply SetEntryFocus and may override the banner-space mapping.
/// </summary>
public abstract class ScrollPanel<TListingBanner, TPanel> : SingletonMono<TPanel>, IScrollPanel where TListingBanner : MonoBehaviour, IScrollListing where TPanel : ScrollPanel<TListingBanner, TPanel>
{
    public ScrollRect scrollRect;
    public float bannerHeight;
    public float focusedHeight;
    public float bannerSpacing;
    public float snapProjection = 1.0f;
    public float snapAtVelocity;
    public float snapDuration;
    public Color bannerGrey;
    public Color focusColor;
    public float scrollbarWidth = 50.0f;
    
    /// <summary>
    /// While true, UpdateFocus ignores scroll changes and FocusOnEntry reapplies focus even to the
    /// entry that is already focused; SnapToEntry holds it for two frames.
    /// </summary>
    protected bool inSetup;
    /// <summary>
    /// Set during ScrollToEntry so the animated position changes neither cancel the animation nor
    /// start coasting; CancelSnap clears it.
    /// </summary>
    protected bool suppressSnap;
    protected bool suppressButtonClicks;
    protected bool sizesInitialised;
    /// <summary>
    /// Top offset of the first banner in SetBannerPositions; nothing here assigns it, so subclasses
    /// set it.
    /// </summary>
    protected float paddingHeight;
    /// <summary>
    /// focusedHeight over bannerHeight, and its excess over one in the next field, both set by
    /// InitialiseSizes; heights of 300 and 200 give 1.5 and 0.5.
    /// </summary>
    protected float focusedSizeRatio;
    protected float focusedSizeDifference;
    /// <summary>
    /// Normalized position seen by the previous UpdateFocus, used by StartCoasting to estimate
    /// velocity when none is passed.
    /// </summary>
    protected float lastVertNormPos;
    protected LayoutElement scrollbarElement;
    protected TListingBanner focusedEntry;
    protected Coroutine snapRoutine;
    /// <summary>
    /// Frame in which Scroll last ran; isManualScrolling treats that frame and the next as manual.
    /// </summary>
    protected int lastExternalScrollFrame;
    protected int currentEntryIndex;

    protected List<TListingBanner> listEntries = new List<TListingBanner>();
    /// <summary>
    /// Listings that take part in scrolling, in display order; every index and banner-space
    /// position refers to this list, not to listEntries.
    /// </summary>
    protected List<TListingBanner> activeListings = new List<TListingBanner>();
    /// <summary>
    /// The last one or two values given to Scroll, kept to smooth input and to pick the coasting
    /// speed in EndScroll.
    /// </summary>
    protected List<float> recentVelocities = new List<float>();

    protected virtual float totalBannerSpaceHeight
    {
        get
        {
            // With one listing this is 0, which TargetScrollPosForEntry checks before dividing.
            return activeListings.Count - 1;
        }
    }

    protected bool isManualScrolling
    {
        get
        {
            // Manual if the primary mouse button is held, Scroll ran this frame or the last, or
            // the controller manager reports wheel use; manual scrolling cancels snaps and
            // prevents coasting.
            return Input.GetMouseButton(0) || lastExternalScrollFrame >= Time.frameCount - 1 || ControllerSupportManager.instance.usingScrollWheel;
        }
    }

    protected void InitialiseSizes()  
    {
        sizesInitialised = true;
        focusedSizeRatio = focusedHeight / bannerHeight;
        focusedSizeDifference = focusedSizeRatio - 1.0f;
        // Each call registers UpdateFocus again, so this should run only once per panel.
        scrollRect.onValueChanged.AddListener(UpdateFocus);

        if(scrollRect.verticalScrollbar)
        {
            scrollbarElement = scrollRect.verticalScrollbar.GetComponent<LayoutElement>();
        }
    }   
    
    protected void UpdateScrollbarVisibility(ControllerSupportManager.InputType inputType)
    {
        if (!scrollbarElement)
        {
            return;
        }
        MDebug.Log("[AchievementsPanel] Updating scrollbar visibility for input type: " + inputType);
        // The scrollbar keeps its width only off mobile and with mouse or touch input; a zero min
        // width lets the layout collapse it.
        var visible = !Application.isMobilePlatform && inputType == ControllerSupportManager.InputType.MouseOrTouch;
        scrollbarElement.minWidth = visible ? scrollbarWidth : 0;
    }

    public void PickerSelectItem(GameObject item)
    {
        FocusOnEntry(item.GetComponent<TListingBanner>());
    }

    protected virtual int EntryForBannerSpacePos(float pos)
    {
        // Rounds to the nearest slot and clamps into the list, so with at least four listings 2.6
        // gives 3 and -0.4 gives 0.
        return Mathf.Clamp(Mathf.RoundToInt(pos), 0, activeListings.Count - 1);
    }

    protected virtual float BannerSpacePosForEntry(int entry)
    {
        return entry;
    }

    protected virtual float TargetScrollPosForEntry(int entry)
    {
        if (totalBannerSpaceHeight == 0f)
        {
            return 1.0f;
        }
        // Inverts the banner-space mapping: with five listings, entry 1 gives 1 - 1/4 = 0.75.
        return 1.0f - entry / totalBannerSpaceHeight;
    }

    protected void SnapToEntry(int entry)
    {
        // Indices past the end are ignored.
        if (entry >= activeListings.Count)
        {
            return;
        }

        // inSetup keeps the position change below from driving UpdateFocus and forces FocusOnEntry
        // to reapply sizes; it is released two frames later, after the layout has settled.
        inSetup = true;
        currentEntryIndex = entry;
        CancelSnap();
        scrollRect.verticalNormalizedPosition = TargetScrollPosForEntry(entry);
        FocusOnEntry(activeListings[entry]);
        AnimationHelper.playAfterFrames(this, 2, () => {
            inSetup = false;
        });
    }

    protected void ScrollToEntry(int entry)
    {
        CancelSnap();
        // CancelSnap clears suppressSnap, so it is set again here to keep UpdateFocus from
        // cancelling this animation or starting a coast while it runs.
        suppressSnap = true;
        currentEntryIndex = entry;

        if (activeListings.Count == 0)
        {
            return;
        }

        float targetScrollPos = TargetScrollPosForEntry(entry);
        float basePosition = scrollRect.verticalNormalizedPosition;

        snapRoutine = AnimationHelper.lerpMe(this, snapDuration, (t) => {
            scrollRect.verticalNormalizedPosition = Mathf.Lerp(basePosition, targetScrollPos, t);
        }, () => {
            // One frame after the lerp ends, the routine is cleared, snapping is re-enabled,
            // button clicks are allowed again and focus is recomputed from the final position.
            AnimationHelper.playOnNextFrame(this, () => {
                CancelSnap();
                suppressButtonClicks = false;
                UpdateFocus(scrollRect.normalizedPosition);
            });
        }, AnimationHelper.Instance.easeOut);
    }

    protected void UpdateFocus(Vector2 scrollPos)
    {
        if (inSetup || activeListings.Count == 0)
        {
            return;
        }

        // Converts the normalized position to banner space: with five listings, y = 0.5 gives 2.0,
        // so entry 2 is focused.
        float positionAsBannerSlots = (1.0f - scrollPos.y) * totalBannerSpaceHeight;
        int actualEntry = EntryForBannerSpacePos(positionAsBannerSlots);

        currentEntryIndex = actualEntry;
        FocusOnEntry(activeListings[actualEntry]);

        if (!suppressSnap)
        {
            // A running snap is abandoned as soon as the user takes over.
            if (snapRoutine != null && isManualScrolling)
            {
                CancelSnap();
            }
            // Coasting starts only once the user has let go, no snap is running and the
            // ScrollRect's own inertia has slowed below snapAtVelocity.
            if (!isManualScrolling && snapRoutine == null)
            {
                if (Mathf.Abs(scrollRect.velocity.y) < snapAtVelocity)
                {
                    StartCoasting();
                }
            }
        }

        // Stored after every handled change so the next coasting estimate measures the movement of
        // a single frame.
        lastVertNormPos = scrollRect.verticalNormalizedPosition;
    }

    protected virtual void StartCoasting(float? velocity = null)
    {
        int numEntriesMinusOne = activeListings.Count - 1;
        float currentPosOnBannerSpace = (1.0f - scrollRect.verticalNormalizedPosition) * totalBannerSpaceHeight;
        // Velocity is in normalized units per second; a rising normalized position means moving
        // toward the top.
        float normalizedVelocity = velocity != null ? (float)velocity : (scrollRect.verticalNormalizedPosition - lastVertNormPos) / Time.deltaTime;
        
        // Projects ahead by the distance the velocity would cover over snapProjection snap
        // durations, converted to banner slots; it is subtracted because banner space runs
        // opposite to normalized position.
        float correspondingPositionBannerSpace = currentPosOnBannerSpace - normalizedVelocity * snapDuration * snapProjection * (numEntriesMinusOne);
        int correspondingEntry = EntryForBannerSpacePos(correspondingPositionBannerSpace);
        float correspondingSnappedPosOnBannerSpace = BannerSpacePosForEntry(correspondingEntry);
        // For example, five listings at y = 0.7 (banner 1.2) moving at 0.1 per second, with
        // snapDuration 0.5 and snapProjection 1, project to 1.2 - 0.2 = 1.0. That gives entry 1, a
        // difference of 0.2 and a target of 0.7 + 0.2/4 = 0.75, which is entry 1's position.
        float bannerSpaceDifference = currentPosOnBannerSpace - correspondingSnappedPosOnBannerSpace;
        // Differences under 0.001 slots count as already aligned, so no routine starts.
        bool snapIsNecessary = Mathf.Abs(bannerSpaceDifference) > 0.001f;

        if (snapIsNecessary)
        {
            float basePosition = scrollRect.verticalNormalizedPosition;
            float targetPosition = basePosition + bannerSpaceDifference / numEntriesMinusOne;

            snapRoutine = AnimationHelper.lerpMe(this, snapDuration, (t) => {
                // The start point keeps drifting with three quarters of the release velocity while
                // t squared eases the blend toward the target, so motion carries on before it
                // settles.
                scrollRect.verticalNormalizedPosition = Mathf.Lerp(basePosition + normalizedVelocity * 0.75f * t * snapDuration, targetPosition, t * t);
            }, () =>
            {
                // Clearing the handle lets UpdateFocus start a new coast later.
                snapRoutine = null;
            }, AnimationHelper.Instance.linear);
        }
    }

    protected void CancelSnap()
    {
        // Snapping is re-enabled even when no routine was running.
        suppressSnap = false;
        if (snapRoutine == null)
        {
            return;
        }
        StopCoroutine(snapRoutine);
        snapRoutine = null;
    }

    protected abstract void SetEntryFocus(TListingBanner entry);

    protected virtual void FocusOnEntry(TListingBanner entry)
    {
        // Refocusing the same entry is skipped except during setup, when sizes and positions must
        // be reapplied.
        if (entry == focusedEntry && !inSetup)
        {
            return;
        }

        if (focusedEntry)
        {
            focusedEntry.revertFocus();
            // Each banner is bannerSpacing shorter than its slot, which leaves that gap before the
            // next banner.
            focusedEntry.rectTransform.sizeDelta = new Vector2(focusedEntry.rectTransform.sizeDelta.x, bannerHeight - bannerSpacing);
        }

        focusedEntry = entry;

        // A null entry only clears focus, with no relayout.
        if (!entry)
        {
            return;
        }

        SetEntryFocus(entry);
        entry.rectTransform.sizeDelta = new Vector2(entry.rectTransform.sizeDelta.x, focusedHeight - bannerSpacing);
        UpdateInfo();
        SetBannerPositions();
    }

    protected virtual void UpdateInfo()
    {

    }

    protected virtual void SetBannerPositions()
    {
        // Starting half the extra height above -paddingHeight puts a focused first entry exactly
        // at -paddingHeight.
        float posY = -paddingHeight + 0.5f * bannerHeight * focusedSizeDifference;

        for (int i = 0; i < activeListings.Count; i++)
        {
            if (activeListings[i] == focusedEntry)
            {
                // The focused entry is pushed down by half its extra height both before and after
                // placement, which centres it in an enlarged slot. With bannerHeight 200 and a
                // difference of 0.5, entry 0 sits at 50, a focused entry 1 at -200 and entry 2 at
                // -450, each 250 apart.
                posY -= focusedSizeDifference * bannerHeight * 0.5f;
            }

            activeListings[i].rectTransform.anchoredPosition = new Vector2(0, posY);
            if (activeListings[i] == focusedEntry)
            {
                posY -= focusedSizeDifference * bannerHeight * 0.5f;
            }
            posY -= bannerHeight;
        }

    }

    public virtual void ShowInfo()
    {

    }

    public virtual void ShowPreviousList()
    {

    }

    public virtual void ShowNextList()
    {
        
    }

    public virtual void GoToPreviousItem()
    {

        // Deferred by one frame; ScrollToEntry updates currentEntryIndex itself.
        AnimationHelper.playOnNextFrame(this, () => {
            ScrollToEntry(currentEntryIndex - 1);
        });
    }

    public virtual void GoToNextItem()
    {
        AnimationHelper.playOnNextFrame(this, () => {
            ScrollToEntry(currentEntryIndex + 1);
        });
        
    }

    public virtual void Scroll(float velocity)
    {
        recentVelocities.Add(velocity);
        // Only the two most recent values are kept.
        while (recentVelocities.Count > 2)
        {
            recentVelocities.RemoveAt(0);
        }
        float average = 0;
        for (int i = 0; i < recentVelocities.Count; i++)
        {
            average += recentVelocities[i];
        }
        average /= recentVelocities.Count;
        // Taking the larger of the new value and the average keeps a sudden drop from cutting the
        // speed: after 4 then 2, the applied velocity is 3.
        velocity = Mathf.Max(velocity, average);


        // Dividing by Count-1 makes the velocity a rate in banner slots per second.
        this.scrollRect.verticalNormalizedPosition += velocity * Time.deltaTime / (activeListings.Count - 1);
        // Marks this frame as manual, so UpdateFocus does not start coasting while external
        // scrolling continues.
        lastExternalScrollFrame = Time.frameCount;
    }

    public virtual void EndScroll()
    {
        // Clears the manual marker at once rather than after a frame.
        lastExternalScrollFrame = 0;
        // Coasts with the fastest recent value converted to normalized units, then drops the
        // history before the next gesture.
        StartCoasting(Mathf.Max(recentVelocities.ToArray()) / (activeListings.Count - 1));
        recentVelocities.Clear();
    }

    public virtual void Select()
    {

    }
}
