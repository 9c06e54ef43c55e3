/*
 * Drives controller and keyboard navigation for a UI panel that has a PanelMover. When a panel
 * moves in it joins a static stack ordered by panel index, and only the first panel on that stack,
 * the current one, handles input in Update. refreshNavigation rebuilds the panel's selectables,
 * toggle sets, redirects and banner list, and rewires the explicit navigation of the shared
 * tickets, share and back buttons. Each frame the current panel moves the selection one step per
 * direction change, skipping inactive targets through toggle sets and redirects. It also adjusts
 * sliders, auto-scrolls a ScrollRect and drives an optional scroll panel. Moving out removes the
 * panel from the stack and drops its selection.
 */
using InControl;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Ellavex;
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class PanelUINavigation : MonoBehaviour {
	/// <summary>
	/// Posted through NotificationServer: the first when this panel is first on the stack after
	/// panelWillMoveIn, the second at the end of panelDidMoveIn when it is still current.
	/// </summary>
	public const string CURRENT_UI_PANEL_CHANGE_NOTIFICATION = "currentUIPanelWasChanged",
		CURRENT_UI_PANEL_MOVED_IN_NOTIFICATION = "currentUIPanelDidMoveIn";

	/// <summary>
	/// Gates every verbose MDebug.Log call in this class; the few unconditional logs are
	/// unaffected.
	/// </summary>
	static bool debug = false;

	/// <summary>
	/// Every Selectable this panel navigates among, rebuilt by refreshNavigation; under controller
	/// input a selection outside this set is replaced by the default selectable.
	/// </summary>
	internal HashSet<Selectable> selectables = new HashSet<Selectable>();
	/// <summary>
	/// Shared across panels; refreshNavigation takes the first entry whose GameObject is active as
	/// this panel's share button.
	/// </summary>
	public static List<Button> shareButtons = new List<Button>();

	Selectable ticketsButton, shareButton, backButton;

	/// <summary>
	/// Filled once, on the first panelWillMoveIn of any panel, from every BackButton under
	/// "TopButtons", inactive ones included; backButtonSelectableSet holds their Selectables so
	/// refreshNavigation can spot up-links to any of them.
	/// </summary>
	public static BackButton[] backButtons;
	static HashSet<Selectable> backButtonSelectableSet = new HashSet<Selectable>();
	static bool backButtonsInitialised = false;

	public Selectable defaultSelectable;
	/// <summary>
	/// Set when refreshNavigation had to fall back to the first banner as default, so
	/// panelWillMoveOut knows to clear that default and let the next move-in derive it again.
	/// </summary>
	bool defaultSelectableIsBanner = false;
	bool ignoreTicketsButton = false;
	IVariableDefaultSelectable defaultSelector;

	/// <summary>
	/// Computed in refreshNavigation: topmost is the highest selectable other than the top buttons,
	/// and the other two are selectables whose up-link targets tickets, or share or back; they
	/// become the down targets of those buttons.
	/// </summary>
	Selectable topmost, pointsToTickets, pointsToShareOrBack;

	/// <summary>
	/// While this object is the EventSystem selection, externalNavAllowed reports true.
	/// </summary>
	public GameObject externalNavSurrogate;

	/// <summary>
	/// Comparer that never returns 0, so a SortedList accepts duplicate keys; banners at the same
	/// height are all kept instead of Add throwing. Key lookups cannot find an entry again, so such
	/// a list only supports adding and iterating.
	/// </summary>
	public class DuplicateKeyComparer<TKey>
				:
				IComparer<TKey> where TKey : IComparable {
		bool descending;
		public DuplicateKeyComparer(bool descending = false) {
			this.descending = descending;
		}
		public int Compare(TKey x, TKey y) {
			int result = descending ? y.CompareTo(x) : x.CompareTo(y);
			// A tie is reported as "greater", which keeps equal keys as separate entries.
			return result == 0 ? 1 : result;
		}
	}

	/// <summary>
	/// A group of selectables that can stand in for one another: when the selection lands on a
	/// member that is inactive or not interactable, firstActiveInToggleSet picks the first usable
	/// member in array order.
	/// </summary>
	[System.Serializable]
	public class ToggleSet {
		public Selectable[] elements;
	}

	/// <summary>
	/// Each parent's descendant Selectables, inactive ones included, form one toggle set; an
	/// InactiveNavRedirect on the parent also sets redirects for every member.
	/// </summary>
	public Transform[] toggleSetParents;
	internal List<Transform> dynamicToggleSetParents = new List<Transform>();

	public ToggleSet[] manualToggleSets;
	internal List<ToggleSet> dynamicToggleSets = new List<ToggleSet>();

	/// <summary>
	/// Maps each member to its whole set. A member of several sets keeps the last one assigned, in
	/// the order parents, dynamic parents, manual sets, dynamic manual sets.
	/// </summary>
	Dictionary<Selectable, Selectable[]> toggleSets = new Dictionary<Selectable, Selectable[]>();
	/// <summary>
	/// submitRedirects: pressing submit on the key clicks the target button. inactiveNavRedirects
	/// and its backup are fallbacks used when a toggle set yields nothing. refreshNavigation only
	/// adds or overwrites entries in these three maps.
	/// </summary>
	Dictionary<Selectable, Selectable> submitRedirects = new Dictionary<Selectable, Selectable>(), inactiveNavRedirects = new Dictionary<Selectable, Selectable>(), backupInactiveNavRedirects = new Dictionary<Selectable, Selectable>();
	/// <summary>
	/// Per-selectable button-guide settings that replace the panel's own settings while that
	/// selectable is selected.
	/// </summary>
	Dictionary<Selectable, ButtonGuideSettings> buttonGuideOverrides = new Dictionary<Selectable, ButtonGuideSettings>();

	/// <summary>
	/// Selection as it stood at the end of the previous updateButtonPanel; a difference means
	/// something else changed the selection in between.
	/// </summary>
	GameObject lastSelected;

	Coroutine autoScrollRoutine;

	/// <summary>
	/// scrollSensitivity scales the scroll stick value, autoScrollDuration is the length of the
	/// scroll lerp, and sliderIncrements is added or subtracted per directional press on a slider.
	/// </summary>
	public float scrollSensitivity, minAutoScrollEdgeDistance, autoScrollDuration, sliderIncrements;
	/// <summary>
	/// The -1000 start lets the first regenerate check pass at once; refreshNavigation stamps the
	/// time, so banners regenerate at most once a second. lastScrollVelocity lets EndScroll fire
	/// only on the frame scroll input drops to zero.
	/// </summary>
	float lastBannerRegenerateTime = -1000f, lastScrollVelocity = 0f;
	int lastOnGUIFrame;

	IScrollPanel scrollPanel;
	public PanelMover[] linkedPanels;
	internal List<PanelMover> dynamicLinkedPanels = new List<PanelMover>();
	public UnityEngine.UI.ScrollRect autoScrollRect;
	public bool isModalDialog, dontToggleToSameItem;
	public Transform backButtonParent, regenerateBannersUnderParent;
	List<Selectable> _bannerButtons = null;
	internal bool suppressBackNavigation;

	/// <summary>
	/// Sorted by descending PanelMover index, so First is the current panel; addToStack places each
	/// incoming panel.
	/// </summary>
	static LinkedList<PanelUINavigation> panelStack = new LinkedList<PanelUINavigation>();
	public static bool active { get { return panelStack.Count > 0; } }
	public static PanelUINavigation current { get { return panelStack.Count > 0 ? panelStack.First.Value : null; } }
	/// <summary>
	/// True only when the current panel's externalNavSurrogate is what the EventSystem has
	/// selected.
	/// </summary>
	public static bool externalNavAllowed { get { return current && EventSystem.current.currentSelectedGameObject == current.externalNavSurrogate; } }
	public static bool scrollPanelActive { get { return current && current.scrollPanel != null; } }

	/// <summary>
	/// Assigning through the property refreshes navigation at once; internal regeneration writes
	/// _bannerButtons directly and refreshes on its own.
	/// </summary>
	public List<Selectable> bannerButtons {
		get { return _bannerButtons; }
        set {
			_bannerButtons = value;
            MDebug.Log(logPrefix + "Banner buttons were set; refreshing navigation");
			refreshNavigation();
		}
    }

	/// <summary>
	/// Back is allowed only for the current, non-modal panel whose back navigation is not
	/// suppressed; each read is also logged.
	/// </summary>
	public bool canNavigateBack { get {
			MDebug.Log(logPrefix + "Back navigation; isCurrent: " + isCurrent + "; suppressBackNavigation: " + suppressBackNavigation);
			return isCurrent && !suppressBackNavigation && !isModalDialog;
	} }
	public bool isCurrent { get { return panelStack.Count > 0 && panelStack.First.Value == this; } }

	internal PanelMover panel;
	internal ButtonGuideSettings buttonGuideSettings;
	internal BackButton internalBackButton;
	internal SimpleSubmitButton internalSubmitButton;

	/// <summary>
	/// Returns null when the panel has no ButtonGuideSettings, even if the selected element has an
	/// override; otherwise the override for the current selection wins.
	/// </summary>
	public ButtonGuideSettings currButtonGuideSettings { get {
			if (!buttonGuideSettings) return null;
			GameObject currentSelection = EventSystem.current.currentSelectedGameObject;
			var s = currentSelection ? currentSelection.GetComponent<Selectable>() : null;
			if (!s) return buttonGuideSettings;

			if (buttonGuideOverrides.ContainsKey(s)) return buttonGuideOverrides[s];
			return buttonGuideSettings;
	}}

	/// <summary>
	/// Components are cached on the first move-in only. The refresh is deferred one frame, and
	/// dynamicToggleSets is cleared now, so only sets added after this call reach that refresh.
	/// </summary>
	void panelWillMoveIn() {

		if (backButtons == null) {
			backButtons = GameObject.Find("TopButtons").GetComponentsInChildren<BackButton>(true);
			for (int i = 0; i < backButtons.Length; i++) {
				var button = backButtons[i].GetComponent<Selectable>();
				if (!button) continue;
				backButtonSelectableSet.Add(button);
			}
		}

		if (!panel) {
			panel = GetComponent<PanelMover>();
			defaultSelector = GetComponentInParent<IVariableDefaultSelectable>();
			buttonGuideSettings = GetComponent<ButtonGuideSettings>();
			// True when any ancestor, or this object, has a GoldenTicketShop; refreshNavigation
			// then never looks up the tickets button.
			ignoreTicketsButton = GetComponentInParent<GoldenTicketShop>();
		}

		if (scrollPanel == null) scrollPanel = GetComponent<IScrollPanel>();

		addToStack();

		if (defaultSelector != null) defaultSelectable = defaultSelector.defaultSelectable;

		// addToStack may have placed a higher-index panel ahead of this one, so the change
		// notification is posted only if this panel really became current.
		if (isCurrent) NotificationServer.instance.postNotification(CURRENT_UI_PANEL_CHANGE_NOTIFICATION);

		AnimationHelper.playOnNextFrame(this, refreshNavigation);

		dynamicToggleSets.Clear();

	}

	/// <summary>
	/// If the selected element's image is not showing its highlighted sprite, the selection is
	/// cleared and the element is reselected on the next frame so the highlight visual gets applied
	/// again.
	/// </summary>
	void panelDidMoveIn() {
		if (!isCurrent) return;
		GameObject currentSelection = EventSystem.current.currentSelectedGameObject;
		Selectable selected = currentSelection ? currentSelection.GetComponent<Selectable>() : null;
		if (!selected)
			return;
		Image sprite = selected.targetGraphic as Image;
		if (!sprite)
			return;

		if (sprite.sprite != selected.spriteState.highlightedSprite) {
			EventSystem.current.SetSelectedGameObject(null);
			AnimationHelper.playOnNextFrame(this, () => { selected.Select(); });
		}

		if (selected)
			selected.Select();
		if (isCurrent) NotificationServer.instance.postNotification(CURRENT_UI_PANEL_MOVED_IN_NOTIFICATION);
	}

	/// <summary>
	/// Also true when child is checkTransform itself.
	/// </summary>
	bool isAncestor(Transform child, Transform checkTransform) {
		for (Transform t = child; t != null; t = t.parent) {
			if (t == checkTransform) return true;
		}
		return false;
	}

	/// <summary>
	/// Clearing InControlInputModule.externalNavigation once the stack is empty returns navigation
	/// to the input module. Banner-derived state is dropped because banners are rebuilt on the next
	/// move-in.
	/// </summary>
	void panelWillMoveOut() {
		panelStack.Remove(this);
		if (panelStack.Count == 0)
			InControlInputModule.externalNavigation = false;

		if (defaultSelectableIsBanner) {
			defaultSelectable = null;
			defaultSelectableIsBanner = false;
		}
		_bannerButtons = null;
		shareButton = null;

		//deselect control from this panel to prevent flicker for next panel in
		GameObject currentSelection = EventSystem.current.currentSelectedGameObject;
		if (currentSelection && isAncestor(currentSelection.transform, this.transform))
			EventSystem.current.SetSelectedGameObject(null);

	}

	string nameOrNone(UnityEngine.Object thing) {
		return thing ? thing.name : "[none]";
	}

	/// <summary>
	/// Only the current panel acts, and only once it is fully in and not leaving.
	/// </summary>
	void Update() {
		if (!isCurrent || (panel && panel.onTheWayOut) || !panel.panelIsIn)
			return;

		if (scrollPanel != null) updateScrollPanel();

		if (isModalDialog)
			updateModalDialog();
		else
			updateButtonPanel();
	}

	bool navDirIsVertical(MoveDirection direction) {
		return direction == MoveDirection.Down || direction == MoveDirection.Up;
	}

	bool sliderIsVertical(Slider slider) {
		return slider.direction == Slider.Direction.BottomToTop || slider.direction == Slider.Direction.TopToBottom;
	}

	/// <summary>
	/// Refreshes the default from the variable default selector, if any, before selecting it;
	/// nothing happens when there is no default.
	/// </summary>
	public void selectDefault() {
		if (defaultSelector != null)
			defaultSelectable = defaultSelector.defaultSelectable;

		if (defaultSelectable) {
			defaultSelectable.Select();
			if (debug) MDebug.Log(logPrefix + "selected default: " + defaultSelectable.name);
		}
	}

	/// <summary>
	/// Keeps controller focus inside the dialog. Note that s is read before the correction, so the
	/// submit and cancel checks below use the selection from the start of this frame.
	/// </summary>
	void updateModalDialog() {
		if (!defaultSelectable) return;

		var currentSelection = EventSystem.current.currentSelectedGameObject;
		var s = currentSelection ? currentSelection.GetComponent<Selectable>() : null;

		// On mobile, or after mouse or touch input, modal dialogs leave the selection alone.
		if (Application.isMobilePlatform || SingletonMono<ControllerSupportManager>.instance.LastInputType == ControllerSupportManager.InputType.MouseOrTouch) {
			return; 
		}

		// Pulls the selection back when nothing is selected or the selected element is not part of
		// this dialog.
		if (!s || !selectables.Contains(s)) defaultSelectable.Select();

		if (s is Button) {
			if (SingletonMono<ControllerSupportManager>.instance.PlayerActions.UISubmit.WasPressed) {
				BackButton.lastBackNavFrame = Time.frameCount;
			}

			// Cancel on a single-button dialog clicks that button and records the frame in
			// BackButton.lastBackNavFrame.
			if (SingletonMono<ControllerSupportManager>.instance.PlayerActions.UICancel.WasPressed) {
				if (selectables.Count == 1) {
					MDebug.Log(logPrefix + "Invoking default selectable on modal dialog from back button");
					BackButton.lastBackNavFrame = Time.frameCount;
					(s as Button).onClick.Invoke();
				}
			}
		}

	}

	/// <summary>
	/// Per-frame navigation for ordinary panels: optional banner regeneration, handling of an
	/// outside selection change, one move per direction change, then submit redirects.
	/// </summary>
	void updateButtonPanel() {

		if (!defaultSelectable) return;

		// PC only: rebuilds banners from the active Buttons under the parent, sorted by world y
		// from highest to lowest, so index 0 is the top banner. Example: buttons at y 300, 100 and
		// 200 become banners 0, 1 and 2 in the order 300, 200, 100.
		if (regenerateBannersUnderParent && lastBannerRegenerateTime < Time.time - 1f && EnvironmentController.isPCversion()) {
			if (debug) MDebug.Log(logPrefix + "regenerating banners...");
			Button[] buttons = regenerateBannersUnderParent.GetComponentsInChildren<Button>();

			SortedList<float, Button> sortBanners = new SortedList<float, Button>(new DuplicateKeyComparer<float>(true));
			for (int i = 0; i < buttons.Length; i++) sortBanners.Add(buttons[i].transform.position.y, buttons[i]);

			_bannerButtons = new List<Selectable>();
			foreach (Button banner in sortBanners.Values) _bannerButtons.Add(banner);

			if (debug) MDebug.Log(logPrefix + "Found " + _bannerButtons.Count + " active banner buttons...");

			refreshNavigation();
		}

		GameObject currentSelection = EventSystem.current.currentSelectedGameObject;
		Selectable change = null;

		// An outside change is accepted as is, unless the previously selected element has become
		// unusable; then a replacement from its toggle set is taken and processing continues this
		// frame.
		if (lastSelected != currentSelection) {
			if (debug) MDebug.Log(logPrefix + "Selection was changed externally from " + nameOrNone(lastSelected) + " to " + nameOrNone(currentSelection));
			if (lastSelected) {
				var s = lastSelected.GetComponent<Selectable>();
				if (s && (!s.interactable || !s.gameObject.activeInHierarchy)) {
					change = firstActiveInToggleSet(s);
				}
			}
			lastSelected = EventSystem.current.currentSelectedGameObject;
			if (!change) return;
		}


		// Controller or keyboard path; mouse, touch and mobile input take the else branch.
		if (!Application.isMobilePlatform && SingletonMono<ControllerSupportManager>.instance.LastInputType != ControllerSupportManager.InputType.MouseOrTouch) {
			var direction = SingletonMono<ControllerSupportManager>.instance.currentNavDirection;
			if (!change) {
				change = currentSelection ? currentSelection.GetComponent<Selectable>() : null;
			}
			// A selection outside this panel is replaced by the default; an unusable one is
			// swapped for the first usable member of its toggle set when there is one.
			if (!change || !selectables.Contains(change)) { selectDefault(); }
			else if (change) {
				if (!change.gameObject.activeInHierarchy || !change.interactable) {
					change = firstActiveInToggleSet(change) ?? change;
				}
			}	
			// Acts only on the frame the nav direction changes, so holding a direction gives one
			// step.
			if (change && SingletonMono<ControllerSupportManager>.instance.navDirectionChanged && direction != MoveDirection.None) {
				var slider = change as Slider;
				// Along the slider's axis the value changes instead of the selection. Example: Up
				// on a BottomToTop slider gives true == true and adds sliderIncrements; Up on
				// TopToBottom gives true == false and subtracts; Left on LeftToRight gives false
				// == true and subtracts.
				if (slider && navDirIsVertical(direction) == sliderIsVertical(slider)) { // nav direction coincides with orientation of slider
					if (navDirIsVertical(direction)) {
						slider.value += (direction == MoveDirection.Up) == (slider.direction == Slider.Direction.BottomToTop) ? sliderIncrements : -sliderIncrements;
					} else {
						slider.value += (direction == MoveDirection.Right) == (slider.direction == Slider.Direction.LeftToRight) ? sliderIncrements : -sliderIncrements;
					}
				} else {
					Selectable next = nextSelectableForDirection(change, direction);

					// Skips unusable targets through toggle sets, or else by continuing in the
					// same direction, with a cap of 20 steps so a cycle of inactive elements
					// cannot hang the frame. Passing change lets dontToggleToSameItem avoid
					// landing back on the origin.
					int infiniteLoopAvoidance = 0;
					while (next && (!next.gameObject.activeInHierarchy || !next.interactable)) {
						++infiniteLoopAvoidance;
						if (debug) MDebug.Log(logPrefix + "Selectable '" + next.name + "' is inactive. Moving on...");
						next = firstActiveInToggleSet(next, change) ?? nextSelectableForDirection(next, direction);
						if (infiniteLoopAvoidance >= 20) {
							if (debug) MDebug.Log(logPrefix + " found an infinite loop maybe; next: " + nameOrNone(next));
							break;
						}
					
					}
					// The selection moves only if the final candidate is usable; otherwise it
					// stays where it was.
					if (next && next.interactable && next.gameObject.activeInHierarchy) {
						EventSystem.current.SetSelectedGameObject(next.gameObject);
						if (autoScrollRect) {
							// Scrolls the ScrollRect just enough to show the new selection, easing
							// from the current position over autoScrollDuration; a running scroll
							// is stopped first so two lerps do not fight.
							float autoScrollDelta = VerticalScrollDeltaToCoverElement(autoScrollRect, next.transform as RectTransform);
							if (autoScrollDelta != 0f) {
								cancelAutoScroll();
								float basePosition = autoScrollRect.verticalNormalizedPosition;
								autoScrollRoutine = AnimationHelper.lerpMe(this, autoScrollDuration, AnimationHelper.Instance.easeOut, t => {
									autoScrollRect.verticalNormalizedPosition = basePosition + t * autoScrollDelta;
								});
							}
						}
					}
				}
			} else if (change && change.gameObject != currentSelection) {
				change.Select();
			}
		} else {
			// Mouse, touch or mobile input clears the controller highlight entirely.
			if (currentSelection) EventSystem.current.SetSelectedGameObject(null);
		}
		// Submit on a redirected element clicks the target button, falling back to the first
		// usable member of the target's toggle set when the target itself is unusable.
		if (change && SingletonMono<ControllerSupportManager>.instance.PlayerActions.UISubmit.WasPressed && submitRedirects.ContainsKey(change)) {
			Selectable target = submitRedirects[change];
			if (!target.interactable || !target.gameObject.activeInHierarchy) {
				target = firstActiveInToggleSet(submitRedirects[change]);
			}
			var button = target as Button;
			if (target && button) {
				if (debug) MDebug.Log(logPrefix + "Submit redirect from " + change.name + " to " + target.name);
				button.onClick.Invoke();
			}
		}

		// Recorded after this frame's own changes, so they are not mistaken next frame for an
		// outside change.
		lastSelected = EventSystem.current.currentSelectedGameObject;

	}

	void cancelAutoScroll() {
		if (autoScrollRoutine != null) StopCoroutine(autoScrollRoutine);
	}

	//returns the change in normalized position needed to show element in the viewport, or 0 if it is fully visible or not in the scroll content
	public static float VerticalScrollDeltaToCoverElement(ScrollRect scrollRect, RectTransform element) {
		// Climbs to the ancestor that is a direct child of the content; the whole row is what gets
		// scrolled into view.
		while (element.parent != scrollRect.content && element.parent != null) {
			element = element.parent as RectTransform;
		}

		if (scrollRect.content != element.parent) return 0f; //not actually a direct child of the scroll view

		RectTransform viewportRect = scrollRect.viewport.transform as RectTransform;
		// Content height the viewport cannot show; for example content 1000 and viewport 400 give
		// 600.
		float scrollableGold = scrollRect.content.rect.height - viewportRect.rect.height;

		Bounds elementBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(viewportRect, element);
		// When the content fits inside the viewport there is nothing to scroll.
		if (scrollableGold <= 0f) return 0f;

		// The element's bounds are in viewport local space, and this treats that space's origin as
		// the viewport's vertical centre. Example: viewport 400, centre 250, extents 50 gives 300
		// - 200 = 100 above, so the result is 100 / 600, about 0.167. A bottom edge of -250 gives
		// -250 + 200 = -50, so the result is -50 / 600.
		float exceedsTopBy = elementBounds.center.y + elementBounds.extents.y - viewportRect.rect.height / 2f;
		float exceedsBottomBy = elementBounds.center.y - elementBounds.extents.y + viewportRect.rect.height / 2f;

		if (exceedsTopBy > 0f) return exceedsTopBy / scrollableGold;
		if (exceedsBottomBy < 0f) return exceedsBottomBy / scrollableGold;

		return 0f; //fully visible
	}

	/// <summary>
	/// Applies a 0.05 dead zone to the scroll axis, forwards scaled input each frame, and calls
	/// EndScroll once when input stops; the section buttons switch lists.
	/// </summary>
	void updateScrollPanel() {

		float scrollInput = SingletonMono<ControllerSupportManager>.instance.PlayerActions.Scroll.Y;
		if (Mathf.Abs(scrollInput) < 0.05f) scrollInput = 0f;

		if (scrollInput != 0f) {
			scrollPanel.Scroll(scrollInput * scrollSensitivity);
		} else if (lastScrollVelocity != 0f) {
			scrollPanel.EndScroll();
		}

		lastScrollVelocity = scrollInput;

		if (SingletonMono<ControllerSupportManager>.instance.PlayerActions.PrevSection.WasPressed) scrollPanel.ShowPreviousList();
		if (SingletonMono<ControllerSupportManager>.instance.PlayerActions.NextSection.WasPressed) scrollPanel.ShowNextList();

	}

	/// <summary>
	/// Looks first for the first usable member of the selectable's toggle set, skipping current
	/// when dontToggleToSameItem is set. If none is usable, a banner returns the default
	/// selectable; otherwise the primary inactive redirect is tried, then the backup. It returns
	/// null when all of these fail.
	/// </summary>
	Selectable firstActiveInToggleSet(Selectable selectable, Selectable current = null) {
		if (debug) {
			MDebug.Log(logPrefix + "firstActiveInToggleSet() for: " + selectable.name, selectable);
		}
		if (toggleSets.ContainsKey(selectable)) {
			Selectable[] toggles = toggleSets[selectable];
			if (debug) {
				MDebug.Log(logPrefix + "looking for another element in toggle set for " + selectable.name + "; set length: " + toggles.Length);
			}
			for (int i = 0; i < toggles.Length; i++) {
				if (toggles[i].gameObject.activeInHierarchy && toggles[i].interactable ) {
					if (!dontToggleToSameItem || current != toggles[i]) {
						if (debug) {
							MDebug.Log(logPrefix + "Found active toggle item: " + toggles[i].name);
						}
						return toggles[i];
					}
				}
			}
			int bannerIndex = BannerIndexForSelectable(selectable);
			if (bannerIndex >= 0) {
				if (debug) {
					MDebug.Log("Returning to default since everything in the current banner's toggle set is inactive");
				}
				return defaultSelectable;
			}
		}
		if (inactiveNavRedirects.ContainsKey(selectable)) {
			if (debug) 
				MDebug.Log(logPrefix + selectable.name + " has an inactive nav redirect", selectable);
			var fallback = inactiveNavRedirects[selectable];
			if (fallback.gameObject.activeInHierarchy && fallback.interactable) {
				if (!dontToggleToSameItem || fallback != current) {
					return fallback;
				}
			}
			// The backup is consulted only when a primary redirect exists for this selectable and
			// is unusable.
			if (backupInactiveNavRedirects.ContainsKey(selectable)) {
				fallback = backupInactiveNavRedirects[selectable];
				if (fallback.gameObject.activeInHierarchy && fallback.interactable) {
					if (!dontToggleToSameItem || fallback != current) {
						return fallback;
					}
				}
			}
		}
		if (debug) 
			MDebug.Log(logPrefix + "firstActiveInToggleSet() for: " + selectable.name + " returning null", selectable);

		return null;

	}

	/// <summary>
	/// Linear search; -1 when there are no banners or the selectable is not one of them.
	/// </summary>
	int BannerIndexForSelectable(Selectable selectable) {

		if (bannerButtons == null || bannerButtons.Count == 0) return -1;

		for (int i = 0; i < bannerButtons.Count; i++) {
			if (bannerButtons[i] == selectable) {
				if (debug) MDebug.Log(logPrefix + "Banner index for " + selectable.name + ": " + i);
				return i;
			}
		}

		if (debug) MDebug.Log(logPrefix + "No banner index for " + selectable.name);
		return -1;
	}

	/// <summary>
	/// Explicit Unity navigation links come first. Up and down fall back to the banner list and
	/// then to the top buttons, while left and right use the explicit links only. Any other
	/// direction uses the down link.
	/// </summary>
	Selectable nextSelectableForDirection(Selectable current, MoveDirection direction) {

		Selectable next = null;

		switch (direction) {
			case MoveDirection.Up:
				next = current.navigation.selectOnUp;
				if (!next && bannerButtons != null && bannerButtons.Count > 0 && current != ticketsButton) {
					if (debug) {
						MDebug.Log(logPrefix + "Attempting upward banner navigation");
					}

					int currentBannerIndex = BannerIndexForSelectable(current);

					// Index 0 has no banner above it, so next stays null and falls through to the
					// top buttons. A selectable that is not a banner enters the list at its last,
					// lowest banner.
					if (currentBannerIndex > 0) next = bannerButtons[currentBannerIndex - 1];
					else if (currentBannerIndex == -1) next = bannerButtons[bannerButtons.Count - 1];

					// An inactive starter-pack target sends upward navigation to the first banner
					// instead.
					if (next && !next.gameObject.activeInHierarchy && next.GetComponentInParent<StarterPackPanel>()) {
                        // BACKING OUT OF STARTER PACK GO TO TOP OF A GIANT TALL LIST
                        next = bannerButtons[0];
                    }

				}
				// Upward fallbacks in order: share, then back unless the panel's own back button
				// keeps its own navigation, then tickets; the current button is never its own
				// fallback.
				if (ticketsButton && next == ticketsButton && !ticketsButton.gameObject.activeInHierarchy) next = null;
				if (!next && shareButton && current != shareButton) next = shareButton;
				if (!next && backButton && current != backButton && (!internalBackButton || !internalBackButton.dontOverrideNav)) next = backButton;
				if (!next && ticketsButton && current != ticketsButton) next = ticketsButton;
				break;
			case MoveDirection.Down:
				next = current.navigation.selectOnDown;
				if (!next && bannerButtons != null && bannerButtons.Count > 0) {

					if (debug) {
						MDebug.Log(logPrefix + "Attempting downward banner navigation");
					}

					// From a top button, down enters the banner list at its top.
					if (current == ticketsButton || current == shareButton || (current == backButton && !shareButton && (!internalBackButton || !internalBackButton.dontOverrideNav)))
						next = bannerButtons[0];

					int currentBannerIndex = BannerIndexForSelectable(current);
					// Down from the last banner goes to the default selectable, unless the default
					// is itself a banner; then next keeps whatever was found above.
					if (currentBannerIndex == bannerButtons.Count - 1) {
						if (!defaultSelectableIsBanner) 
							next = defaultSelectable;
					} else if (currentBannerIndex >= 0)
						next = bannerButtons[currentBannerIndex + 1];

					if (next && !next.gameObject.activeInHierarchy && next.GetComponentInParent<StarterPackPanel>()) {
						next = defaultSelectable;
					}

				}
				break;
			case MoveDirection.Left:
				next = current.navigation.selectOnLeft;
				break;
			case MoveDirection.Right:
				next = current.navigation.selectOnRight;
				break;
            default:
				next = current.navigation.selectOnDown;
				break;
		}

		if (debug) MDebug.Log(logPrefix + "Next selectable for '" + current.name + "' in dir " + direction + ": " + nameOrNone(next), next);

		return next;
	}

	/// <summary>
	/// Walks past nodes with a higher index and inserts ahead of the first node whose index is not
	/// higher, so ties put the newcomer first. Example: with indices [5, 3], adding 4 gives [5, 4,
	/// 3], adding 1 gives [5, 3, 1] and adding 7 gives [7, 5, 3].
	/// </summary>
	void addToStack() {
		var probe = panelStack.First;
		var first = probe;
		if (probe == null) panelStack.AddFirst(this);
		else {
			while (probe.Next != null && (probe.Next != first && panel.index < probe.Value.panel.index)) probe = probe.Next;
			// AddBefore the probe puts the panel ahead of the first lower-index node. If the walk
			// reaches the tail and the panel is still lower, it goes after the last node.
			if (panel.index < probe.Value.panel.index) panelStack.AddAfter(probe, this);
			else panelStack.AddBefore(probe, this);
		}
		// Any panel on the stack switches the input module to external navigation;
		// panelWillMoveOut switches it back when the stack empties.
		InControlInputModule.externalNavigation = true;
	}

	string logPrefix { get { return "[PANEL UI NAV (" + name + ")] "; } }

	/// <summary>
	/// Rebuilds the navigation state from the hierarchy. Top buttons are gathered only for
	/// non-modal panels, and then come toggle sets, this panel's selectables, linked panels and
	/// banners. Last, the explicit down, left and right links of the tickets, share and back
	/// buttons are rewired to point into this panel.
	/// </summary>
	public void refreshNavigation() {

		lastBannerRegenerateTime = Time.time;

		if (debug) MDebug.Log(logPrefix + "refreshing selectables");

		selectables.Clear();

		buttonGuideOverrides.Clear();

		backButton = null;
		internalBackButton = null;
		internalSubmitButton = null;
		shareButton = null;

		topmost = null;

		bool ticketsActive = false;

		// The tickets button is looked up once and kept across refreshes.
		if (!ticketsButton && !ignoreTicketsButton) {
			var ticketsPanel = GameController.instance.interfacePanels.panelWithName("TicketsPanel");
			if (ticketsPanel) {
				ticketsButton = ticketsPanel.GetComponentInChildren<Button>(true);
			}
		}
        if (!isModalDialog)
        {

            if (ticketsButton && ticketsButton.gameObject.activeInHierarchy && ticketsButton.interactable)
            {
                selectables.Add(ticketsButton);
                ticketsActive = true;
            }
            for (int i = 0; i < shareButtons.Count; i++)
            {
                if (shareButtons[i].gameObject.activeInHierarchy)
                {
                    shareButton = shareButtons[i];
                    selectables.Add(shareButton);
                    break;
                }
            }

            int backButtonPanelIndex = -1;

            // The panel's own BackButton wins; otherwise the active, available global back button
            // with the highest panel index is used.
            internalSubmitButton = GetComponentInChildren<SimpleSubmitButton>(true);
            internalBackButton = GetComponentInChildren<BackButton>(true);
            if (internalBackButton) backButton = internalBackButton.GetComponent<Selectable>();

            if (!backButton)
            {
                for (int i = 0; i < backButtons.Length; i++)
                {
                    if (debug) MDebug.Log(logPrefix + "checking back button: " + backButtons[i].panelName);
                    if (backButtons[i].gameObject.activeInHierarchy && backButtons[i].panel.index > backButtonPanelIndex && backButtons[i].buttonAvailable)
                    {
                        backButton = backButtons[i].button;
                        backButtonPanelIndex = backButtons[i].panel.index;
                    }
                }
            }

		

            if (backButton && !selectables.Contains(backButton))
            {
                if (debug) MDebug.LogGreen(logPrefix + "found a back button: " + backButton.GetComponentInParent<PanelMover>().name);
                selectables.Add(backButton);
            }
            else
            {
                if (debug) MDebug.LogCarnation(logPrefix + "found no back button");
            }

        }

		toggleSets.Clear();
		for (int i = 0; i < toggleSetParents.Length; i++) {
			Selectable[] set = toggleSetParents[i].GetComponentsInChildren<Selectable>(true);
			InactiveNavRedirect inactiveNavRedirect = toggleSetParents[i].GetComponent<InactiveNavRedirect>();
			for (int j = 0; j < set.Length; j++) {
				toggleSets[set[j]] = set;
				if (inactiveNavRedirect) {
					inactiveNavRedirects[set[j]] = inactiveNavRedirect.redirectTarget;
					if (inactiveNavRedirect.backupRedirectTarget)
						backupInactiveNavRedirects[set[j]] = inactiveNavRedirect.backupRedirectTarget;
				}
			}
			if (debug) MDebug.Log(logPrefix + "initialised toggle set '" + toggleSetParents[i].name + "'; length: " + set.Length);
		}

		for (int i = 0; i < dynamicToggleSetParents.Count; i++) {
			Selectable[] set = dynamicToggleSetParents[i].GetComponentsInChildren<Selectable>(true);
			InactiveNavRedirect inactiveNavRedirect = dynamicToggleSetParents[i].GetComponent<InactiveNavRedirect>();
			for (int j = 0; j < set.Length; j++) {
				toggleSets[set[j]] = set;
				if (inactiveNavRedirect)
					inactiveNavRedirects[set[j]] = inactiveNavRedirect.redirectTarget;
			}
			if (debug) MDebug.Log(logPrefix + "initialised dynamic parented toggle set '" + dynamicToggleSetParents[i].name + "'; length: " + set.Length, dynamicToggleSetParents[i]);
		}

		for (int i = 0; i < manualToggleSets.Length; i++) {
			for (int j = 0; j < manualToggleSets[i].elements.Length; j++) {
				Selectable selectable = manualToggleSets[i].elements[j];
				toggleSets[selectable] = manualToggleSets[i].elements;
				if (debug) MDebug.Log(logPrefix + "added " + selectable.name + " to toggle set.", selectable);
			}

			if (debug) MDebug.Log(logPrefix + "initialised manual toggle set of length: " + manualToggleSets[i].elements.Length);
		}

		for (int i = 0; i < dynamicToggleSets.Count; i++) {
			for (int j = 0; j < dynamicToggleSets[i].elements.Length; j++) {
				Selectable selectable = dynamicToggleSets[i].elements[j];
				toggleSets[selectable] = dynamicToggleSets[i].elements;
				if (debug) MDebug.Log(logPrefix + "added " + selectable.name + " to toggle set.", selectable);
			}

			if (debug) MDebug.Log(logPrefix + "initialised dynamic manual toggle set of length: " + dynamicToggleSets[i].elements.Length);
		}

		// Includes inactive children; elements marked IgnoreInNavigation are left out, along with
		// their redirects and guide overrides.
		Selectable[] buttons = GetComponentsInChildren<Selectable>(true);

		for (int i = 0; i < buttons.Length; i++) {

			if (buttons[i].GetComponent<IgnoreInNavigation>()) continue;

			selectables.Add(buttons[i]);

			RedirectSubmitEvent redirectSubmit = buttons[i].GetComponent<RedirectSubmitEvent>();
			if (redirectSubmit) submitRedirects[buttons[i]] = redirectSubmit.targetToggleSetMember;

			ButtonGuideSettings guideSettings = buttons[i].GetComponent<ButtonGuideSettings>();
			if (guideSettings)
				buttonGuideOverrides[buttons[i]] = guideSettings;
		}

		// Linked panels' selectables are added as is, with no IgnoreInNavigation check and no
		// redirect or guide lookup.
		for (int i = 0; i < linkedPanels.Length; i++) {
			var linkedButtons = linkedPanels[i].GetComponentsInChildren<Selectable>(true);
			for (int j = 0; j < linkedButtons.Length; j++) selectables.Add(linkedButtons[j]);
		}

		if (_bannerButtons != null) {
			for (int i = 0; i < _bannerButtons.Count; i++) {
				if (!selectables.Contains(_bannerButtons[i])) selectables.Add(_bannerButtons[i]);
			}
			// Without a configured default, the first banner becomes the default and is flagged so
			// panelWillMoveOut can clear it.
			if (!defaultSelectable && _bannerButtons.Count > 0) {
				defaultSelectable = _bannerButtons[0];
				defaultSelectableIsBanner = true;
			}

			if (debug) MDebug.Log(logPrefix + "Added " + _bannerButtons.Count + " selectables to banner list");
		}

		// If several selectables link up to the same top button, whichever the HashSet enumerates
		// last is kept.
		foreach (Selectable selectable in selectables) {

			InactiveNavRedirect inactiveNavRedirect = selectable.GetComponent<InactiveNavRedirect>();
			if (inactiveNavRedirect) inactiveNavRedirects[selectable] = inactiveNavRedirect.redirectTarget;

			Selectable up = selectable.navigation.selectOnUp;

			if (ticketsButton && up == ticketsButton) {
				if (debug) MDebug.Log(logPrefix + selectable.name + " points to tickets", selectable);
				pointsToTickets = selectable;
			}
			if ((backButton != null && (up == backButton || (up != null && backButtonSelectableSet.Contains(up)))) || (shareButton && up == shareButton)) {
				if (debug) MDebug.Log(logPrefix + selectable.name + " points to share or back", selectable);
				pointsToShareOrBack = selectable;
			}

			if (!topmost || selectable.transform.position.y > topmost.transform.position.y) {
				if (selectable != ticketsButton && selectable != shareButton && selectable != backButton)
					topmost = selectable;
			}

			// A topmost within 10 units of the default's height is replaced by the default.
			// Example: topmost at y 500 and default at y 495 make the default the entry point; a
			// later, higher selectable can still replace it.
			if (topmost && defaultSelectable) {
				if (Mathf.Abs(topmost.transform.position.y - defaultSelectable.transform.position.y) < 10f) topmost = defaultSelectable;
			}

		}

		// Each link falls back to the other, so both top-button groups get a down target if either
		// exists.
		if (!pointsToShareOrBack && pointsToTickets) pointsToShareOrBack = pointsToTickets;
		if (!pointsToTickets && pointsToShareOrBack) pointsToTickets = pointsToShareOrBack;

		bool backDontOverride = internalBackButton && internalBackButton.dontOverrideNav;

		// Navigation is a struct, so each copy is edited and then assigned back for the change to
		// take effect.
		if (ticketsButton) {
			Navigation ticketsNav = ticketsButton.navigation;
			ticketsNav.selectOnDown = pointsToTickets ?? topmost;
			if (debug) MDebug.Log(logPrefix + "Setting tickets down nav to point to " + nameOrNone(ticketsNav.selectOnDown));
	
			if (backButton && !backDontOverride) ticketsNav.selectOnLeft = backButton;
			ticketsButton.navigation = ticketsNav;
		}

		// The share and back buttons are forced to Explicit mode so the assigned links are the
		// ones used; right goes to tickets only when tickets was active and added this refresh.
		if (shareButton) {
			Navigation shareNav = shareButton.navigation;
			shareNav.mode = Navigation.Mode.Explicit;
			shareNav.selectOnDown = pointsToShareOrBack ?? topmost;
			if (debug) MDebug.Log(logPrefix + "Setting share down nav to point to " + nameOrNone(shareNav.selectOnDown));
			if (ticketsActive) shareNav.selectOnRight = ticketsButton;
			shareButton.navigation = shareNav;
		}

		if (backButton && !backDontOverride) {
			Navigation backNav = backButton.navigation;
			backNav.mode = Navigation.Mode.Explicit;
			// Down from back prefers the share button, then the element linked up to share or
			// back, then topmost.
			backNav.selectOnDown = shareButton ?? pointsToShareOrBack ?? topmost;
			if (debug) MDebug.Log(logPrefix + "Setting back button down nav to point to " + nameOrNone(backNav.selectOnDown));
			if (ticketsActive) backNav.selectOnRight = ticketsButton;
			backButton.navigation = backNav;
		}

		if (!isModalDialog) SetButtonGuide();

	}

	/// <summary>
	/// Only the current panel with its own settings updates the shared ButtonGuide, using the
	/// selected element's override when there is one.
	/// </summary>
	public void SetButtonGuide() {
		if (!isCurrent || !buttonGuideSettings) return;
		var settings = currButtonGuideSettings;
		ButtonGuide.instance.SetLabels(settings.backButtonLabelKey, settings.submitButtonLabelKey, settings.yNavLabelKey, settings.xNavLabelKey, settings.darkButtonGuideLabels);
	}

}
