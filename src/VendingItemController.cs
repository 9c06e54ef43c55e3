/*
 * Runs a 3D item carousel. It gathers the CarouselItemSlot under each child of selectionRoot,
 * switches the camera and root on or off, and snaps the input handler to a chosen item. When the
 * selection changes it refreshes labels and action buttons at once, but a short coroutine
 * countdown delays the backdrop swap until scrolling settles. Single-item and pack purchases share
 * the static itemIsBeingPurchased flag and call the economy's in-app purchase after a delay. On
 * success they unlock, refresh displays and move to the bought item. Prize-machine unlocks pick a
 * key (optionally picked in advance), flag duplicates, play sounds, unlock and reopen the carousel
 * on that item, while editor helpers rebuild slot geometry from a prefab list and step through
 * every item for screenshots.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Ellavex;

public class VendingItemController : MonoBehaviour {
	/// <summary>
	/// show reads this player string when called with a null key; purchaseItemPack writes the same
	/// literal text directly, so the two match only while this keeps its default value.
	/// </summary>
	public string stateKey = "slot item selected";				//Key to save user profile location.
	public string defaultItemKey = string.Empty;			//If none other, default to this item at the of an array.
	public string itemGeometryPrefix = "goodguy_";
	/// <summary>
	/// Sent as the payload of TerrainDidChangeNotification each time the carousel is shown.
	/// </summary>
	public string lightRigKey = string.Empty;
	public string prefabPath = "Assets/Project/Prefabs/CharacterHeads";
	/// <summary>
	/// Rebuilt by fillOrderList from slot keys in the child order of selectionRoot.
	/// </summary>
	public List<string> itemOrderList = new List<string>();
	/// <summary>
	/// setBackdropTextureWithID searches this by texture name, ignoring case; the first name match
	/// wins.
	/// </summary>
	public List<Texture> backdropTextureList = new List<Texture>();
	public string lootDropTableName;
	
	/// <summary>
	/// Source for allGeometryNames and geometryWithName; updateGeometry builds slot models only
	/// from prefabs found here.
	/// </summary>
	public ListOfPrefabs geometryPrefabs;
	public GameObject itemPrefab;				//Prefab that we instantiate as item geometry.
	public Texture defaultBackdropTexture;						//Pull backgrounds from here.
	public MeshRenderer backdropRenderer;
    public Camera itemSelectionCamera;
	public GameObject selectionRoot;			//Parent/parent object of all items.
	public CarouselInputHandler inputControl;
	public BackgroundTileAnimator background;					//Backdrop behind everything.
	public GameObject buttonController;
	public Text itemNameLabel;
	public Image itemNameSlug;
	/// <summary>
	/// Both bubbles are null-checked before use, so they may be left unassigned. Both are hidden
	/// when a new backdrop countdown starts, and unlockItem shows one of them 0.333 s after an
	/// unlock.
	/// </summary>
	internal GameObject duplicatePrizeBubble;
	internal GameObject uniquePrizeBubble;
	public Text itemInfoLabel;
	public Text priceLabel;
	public Text progressionLabel;
	public Text creditsLabel;

	public GameObject linkButton;
	public Image linkButtonImage;
	public GameObject linkLabel;
	public GameObject shareButton;

	public GameObject creditsButton;
	public GameObject levelParent;
	
	public GameObject playButton;
	public GameObject buyButton;
	public GameObject lockButton;
	public GameObject infoButton;
	public GameObject coinButton;
	public GameObject ticketButton;
	
	/// <summary>
	/// Hidden on every selection change; activateBuyButton shows it again only when billing is
	/// unavailable and the item is available in the prize machine.
	/// </summary>
	internal GameObject prizeArrow;

	public Transform itemRotator;
	public Material forceMaterial;		//Used to disable target sticker geometry
	public Material blackMaterial;		//Used to mask geometry for upgrades
	
	/// <summary>
	/// Appended to by findAllItems in selectionRoot child order, so index 0 is the slot that
	/// moveToItem(null) selects; slotForID fills it lazily when empty.
	/// </summary>
	protected List<CarouselItemSlot> allItems = new List<CarouselItemSlot>();
	/// <summary>
	/// Set only by changeSelection and null until the first selection; activateBuyButton and
	/// buyButtonWasPressed dereference it without a check.
	/// </summary>
	protected CarouselItemSlot currentSelection;

	private CarouselItemGroup currentGroup;
	/// <summary>
	/// Chooses how resetAllToIdle settles items: per group through allGroups, or per child of
	/// selectionRoot.
	/// </summary>
	public bool useItemGroups = false;
	public CarouselItemSlot lastItemViewed;
	protected List<CarouselItemGroup> allGroups = new List<CarouselItemGroup>();

	//Delay between updating display so we don't glitch while scrolling fast
	private bool slotClockIsActive = false;
	/// <summary>
	/// Reset to 1 by each selection change; the coroutine subtracts one per 0.1 s tick and swaps
	/// the backdrop when it reaches zero.
	/// </summary>
	private int slotClockCountdown = 0;
	/// <summary>
	/// The most recently requested slot; the backdrop uses whichever slot is stored here when the
	/// countdown ends, not the one that started the coroutine.
	/// </summary>
	private CarouselItemSlot changeToSlot;

	//Gets set if prizemachine/cointap explicitly asks for a specific unlock key to be featured.
	//Used as a fail safe if they have already collected that character. VendingItemController randomly chooses
	//to prevent giving the special character twice.
	private string prepickedUnlockKey;

	public List<string> paxModeItemWhitelist = new List<string>();
	/// <summary>
	/// Static, so it is shared by every instance; unlockItem sets it before unlocking, and the
	/// delayed bubble display reads it when the delay fires.
	/// </summary>
	public static bool lastUnlockWasDuplicate;
	
	/// <summary>
	/// Fetched lazily by prepickUnlockForPrizeMachine and unlockItem; itemCanBeUnlocked reads it
	/// without fetching, so one of those must have run first.
	/// </summary>
	private SpecialCharacterController special;
	
    /// <summary>
    /// These three sound fields are overwritten with the matching enum value right before they
    /// play, so inspector values do not survive the first play.
    /// </summary>
    public SoundEventType newCharacterUnlockSound;
    public SoundEventType sameCharacterUnlockSound;
    public SoundEventType characterPackUnlockSound;

	/// <summary>
	/// Stored by takeAutoScreenshots and invoked by autoscreenshots once the index passes the last
	/// item.
	/// </summary>
	private System.Action<string> autoscreenshotsCompletion;
	private InAppPurchaseScreenshotMaker screenShooter;

    /// <summary>
    /// Static, so it blocks purchases across all instances. It is set before the delayed biller
    /// call and cleared on failure, or in the delayed success block after the refresh or pack
    /// animations.
    /// </summary>
    public static bool itemIsBeingPurchased = false;

	/// <summary>
	/// Returns null while nothing is selected, otherwise the selected slot's key in its stored
	/// case.
	/// </summary>
	public string currentSelectedID()
	{
		if (currentSelection == null)
		{
			return null;
		}
		else
		{
			return currentSelection.itemIdKey;
		}
	}

    /// <summary>
    /// The camera component, the camera's GameObject and the selection root are always switched
    /// together.
    /// </summary>
    public virtual void enableVendingController(bool state) {
        itemSelectionCamera.enabled = state;
        itemSelectionCamera.gameObject.SetActive(state);
        selectionRoot.SetActive(state);
    }

	/// <summary>
	/// Starts with the carousel and its input off, then collects slots; findAllItems appends, so
	/// this should run once.
	/// </summary>
	public virtual void bootstrap() {
        enableVendingController(false);
        inputControl.gameObject.SetActive(false);
        findAllItems();
    }

	/// <summary>
	/// For each direct child of selectionRoot, this takes the first CarouselItemSlot in that child
	/// or its descendants and skips children with none. It never clears the list first.
	/// </summary>
	public void findAllItems() {
        for (int i=0; i < selectionRoot.transform.childCount; i++) {
			CarouselItemSlot theSlot = selectionRoot.transform.GetChild(i).GetComponentInChildren<CarouselItemSlot>();
			if (theSlot != null)
		    {
				allItems.Add(theSlot);
			}
		}
	}

	/// <summary>
	/// Delegates to hide(), so the fit-out screen loads according to GameController.needsLoading.
	/// </summary>
	public void backButtonWasPressed() {
		hide();
	}

	// Backbutton used on a quest reward screen, minus most of the functionality of the standard back button press
	public void backButtonWasPressedFromQuestReward() {
		// Same teardown as hide but without the fit-out screen or notifications; it returns to the
		// game-over offers and a transparent backdrop panel.
		resetAllToIdle();
		inputControl.gameObject.SetActive(false);
        enableVendingController(false);
		GameController.instance.menuController.moveOutAllPanels();
		GameController.instance.showGameOverWithOffers();
		GameController.instance.showPanelWithName("PurpleBackdropTransparent", 0.1f);
	}

	/// <summary>
	/// Uses the current GameController.needsLoading as the fit-out load flag.
	/// </summary>
	public virtual void hide() {
        hide(GameController.instance.needsLoading);
	}

    public virtual void hide(bool fitoutLoad) 
    {
        resetAllToIdle();
		inputControl.gameObject.SetActive(false);

		// Outside play mode no GameController or notification calls are made and the carousel is
		// disabled at once; in play mode disabling waits 0.1 s after the fit-out screen is
		// requested.
		if (Application.isPlaying)
		{
        GameController.instance.showFitOutScreen(fitoutLoad);
		NotificationServer.instance.postNotification("TerrainLightsNeedUpdateNotification");
			AnimationHelper.playAfterDelay(this, 0.10f, delegate (){
				enableVendingController(false);
			});
		}
		else
		{
			enableVendingController(false);
		}
    }

   /// <summary>
   /// Teardown without the fit-out screen or notifications; explodeBoostAfterDelay uses it after
   /// posting PopBoost.
   /// </summary>
   public virtual void hideWithoutFitout() 
    {
        resetAllToIdle();
		inputControl.gameObject.SetActive(false);
        enableVendingController(false);
    }

	public void showButtonWasPressed() {
		GameController.instance.logoMover.moveOut();
		show();
	}

	/// <summary>
	/// Resumes on lastItemViewed once and then clears it, so the next plain show falls back to the
	/// saved profile key.
	/// </summary>
	public virtual void show() {
		if (lastItemViewed != null) {
			string theID = lastItemViewed.itemIdKey;
	        show(theID);
			lastItemViewed = null;
		} else { 
	        show(null);
		}
	}

	/// <summary>
	/// Counts slots reporting isUnlocked; prepickUnlockForPrizeMachine and unlockItem repeat this
	/// same loop inline.
	/// </summary>
	public int unlockedItemCount() {
		int howMany = 0;
		for (int i = 0; i < allItems.Count; i++) {
			if (allItems[i].isUnlocked()) {
				howMany++;
			}
		}
		return howMany;
	}

	/// <summary>
	/// Clears isSelected on every slot before refreshing, so changeSelection must set isSelected on
	/// its slot after this call, not before.
	/// </summary>
	public virtual void updateHeadDisplays() {
		for (int i=0; i < allItems.Count; i++) {
			allItems[i].isSelected = false;
			allItems[i].updateHeadDisplay();
		}
	}

	/// <summary>
	/// Numerator is the normal characters unlocked for progress and denominator the total
	/// characters; for example, 12 unlocked of 40 gives "12/40".
	/// </summary>
	public static string characterCollectionProgression()
	{
		SpecialCharacterController special = SpecialCharacterController.instance;
		int totalCount = special.totalCharacters();
		return special.totalNormalCharactersUnlockedForProgressCount() + "/" + totalCount;
	}

	/// <summary>
	/// The progression label is optional; with none assigned this does nothing.
	/// </summary>
	public virtual void updateProgression() {
		if (progressionLabel == null) {
			return;
		}
		progressionLabel.text = characterCollectionProgression();
	}

	/// <summary>
	/// A null key falls back to the saved player string, which may also be null; moveToItem then
	/// selects the first slot. Camera, displays and progression are refreshed first, and the move
	/// and input reset wait one frame. isFromBoostGift only skips showPanels.
	/// </summary>
	public virtual void show(string itemKey, bool isFromBoostGift = false) 
	{
        if (itemKey == null) 
        {
           itemKey = EconomyController.playerStringForKey(stateKey, null);
        }

        enableVendingController(true);
        updateHeadDisplays();
        background.placeAndSize();
        updateProgression();

		if (Application.isPlaying)
		{
			GameController.instance.moveOutAllPanels();
			GameController.instance.menuController.showPanelWithName("CarouselEventDrop", 0f);

			if (!isFromBoostGift)
			{
				showPanels();
			}
		}
        
        NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");
		NotificationServer.instance.postNotification("TerrainDidChangeNotification", lightRigKey);
		AnimationHelper.playOnNextFrame(this, delegate() {
			moveToItem(itemKey);
			inputControl.reset();
			inputControl.gameObject.SetActive(true);
        });
	}

	/// <summary>
	/// Empty hook called by show in play mode unless the show comes from a boost gift.
	/// </summary>
	public virtual void showPanels()
	{
		
	}

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so the index runs from 0 to Count - 1; with
    /// an empty list index 0 is out of range.
    /// </summary>
    public void moveToRandomItem() {
    	moveToItem(allItems[Random.Range(0, allItems.Count)].itemIdKey);
    }

	public CarouselItemSlot randomItem() {
		return allItems[Random.Range(0, allItems.Count)];
    }

	//	Debug function used when you mouse over a mask or head in Unity Editor
	public void showItemInEditor(string itemKey) {
    	List<CarouselItemSlot> allItems = new List<CarouselItemSlot>();
		for (int i=0; i < selectionRoot.transform.childCount; i++) {
			CarouselItemSlot theSlot = selectionRoot.transform.GetChild(i).GetComponentInChildren<CarouselItemSlot>();
			if (theSlot != null) {
				allItems.Add(theSlot);
			}
		}
		for (int i = 0; i < allItems.Count; i++) {
			allItems[i].gameObject.GetComponent<CarouselMoveOnSelect>().snapToIdlePosition();
		}
		string lowID = itemKey.ToLower();
		for (int i = 0; i < allItems.Count; i++) {
			if (allItems[i].itemIdKey.ToLower() == lowID) {
                inputControl.snapToKid(allItems[i].gameObject);
				allItems[i].gameObject.GetComponent<CarouselMoveOnSelect>().snapToShowPosition();
				return;
			}
		}
	}

	//	Adjust the 3D placement of all the head and prize meshes after carousel settles in idle.
    public void resetAllToIdle () {
    	if (useItemGroups) {
    		for (int i=0; i < allGroups.Count; i++) {
	    		allGroups[i].MoveItemsIntoPosition(false, true, -1);
			}
    	} else {
			for (int i = 0; i < selectionRoot.transform.childCount; i++) {
				CarouselMoveOnSelect theSlot = selectionRoot.transform.GetChild(i).GetComponentInChildren<CarouselMoveOnSelect>();
				if (theSlot != null) {
					theSlot.snapToIdlePosition();
				}
			}
		}
	}

	//	Swipe to slot given an itemKey string “goodguy_random” 
	public void moveToItem (string itemKey) {
		
		if(itemKey == null) { //no itemKey may have been passed.. which defaults to the first item.
			allItems[0].carouselSlotWasSelected();
			return;
		}
    	
        string lowID = itemKey.ToLower();
		for (int i = 0; i < allItems.Count; i++) {
			if (allItems[i].itemIdKey.ToLower() == lowID) {
				inputControl.snapToKid(allItems[i].gameObject);
				return;
			}
		}
	}

	/// <summary>
	/// Returns null for a null or unknown key; an empty list triggers findAllItems first, so
	/// lookups work before bootstrap.
	/// </summary>
	public CarouselItemSlot slotForID(string itemKey) {

		if (itemKey == null) {
			return null;
		}

		if(allItems.Count == 0) {
			findAllItems();
		}

		string lowID = itemKey.ToLower();
		for (int i = 0; i < allItems.Count; i++) {
			if (allItems[i].itemIdKey.ToLower() == lowID) {
                return allItems[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Leaves currentSelection as it is; if nothing is selected, every slot is hidden.
	/// </summary>
	public void hideUnselected() {
		for (int i=0; i < allItems.Count; i++) {
			if (allItems[i] != currentSelection) {
				allItems[i].gameObject.SetActive(false);
			}
		}
	}
	public void showUnselected() {
		for (int i=0; i < allItems.Count; i++) {
			if (allItems[i] != currentSelection) {
				allItems[i].gameObject.SetActive(true);
			}
		}
	}
	// ------------------------------------------------------------------------------
	//   UI
	// ------------------------------------------------------------------------------

	public void carouselSelectionDidChange(CarouselItemSlot theSlot) {
		// selectLock is a Unity object tested for existence; while another slot holds it, the
		// request is dropped and nothing changes.
		if (CarouselInputHandler.selectLock && (CarouselInputHandler.selectLock != theSlot)) {
			//disregard selection because the CarouselInputHandler is busy.
			return;
		}
		// Buttons and labels change immediately, and only the backdrop waits. Setting the
		// countdown back to 1 while the coroutine runs extends the wait instead of starting a
		// second coroutine.
		changeToSlot = theSlot;
		changeSelection(changeToSlot);
		slotClockCountdown = 1;
		if (slotClockIsActive) {
			return;
		}
		StartCoroutine(delayedBackdropChange());
		// Bubbles are hidden only when a new countdown starts, not on changes that merely extend a
		// running one.
		MDebug.LogSalmon("[VENDING ITEM CONTROLLER] Hiding prize bubbles");
		if(duplicatePrizeBubble) {
			duplicatePrizeBubble.SetActive(false);
		}
		if(uniquePrizeBubble) {
			uniquePrizeBubble.SetActive(false);
		}
	}

	/// <summary>
	/// With a countdown of 1 this decrements to 0, waits 0.1 s and exits. A change during that wait
	/// sets it back to 1, which adds one more 0.1 s tick before the latest changeToSlot gets its
	/// backdrop.
	/// </summary>
	private IEnumerator delayedBackdropChange() {
		slotClockIsActive = true;
		while (slotClockCountdown > 0) {
			slotClockCountdown--;
			yield return new WaitForSeconds(0.1f);
		}
		slotClockIsActive = false;
		setBackdropForSlot(changeToSlot);
	}

	/// <summary>
	/// Requires a non-null slot. The coin or ticket button depends only on the gold flag. The
	/// action button follows a fixed priority, and each earlier match returns: info, then the
	/// secret lock, then play if unlocked, else buy.
	/// </summary>
	public void changeSelection(CarouselItemSlot theSlot) {
		currentSelection = theSlot;
		updateHeadDisplays();
		updateProgression();
		currentSelection.isSelected = true;
		currentSelection.updateInfoFields(itemNameLabel, itemInfoLabel, linkButton, linkButtonImage, linkLabel, creditsLabel, creditsButton, itemNameSlug, levelParent);

		GameController.instance.menuController.hidePanelWithName("SecretUnlockBanner");
		NotificationServer.instance.postNotification("CharacterSelectionDidChangeNotification", currentSelection);

		if (currentSelection.isGoldVariant)  
		{
			activateTicketButton ();
		}
		else
		{
			activateCoinButton ();
		}

		if (prizeArrow) {
			prizeArrow.SetActive(false);
		}

		if(currentSelection.shouldShowInfoButton()) {
			activateInfoButton();
			return;
		}

		if (currentSelection.shouldShowSecretButton()) {					//If slot is a secret and player has unlocked but not upgraded.
			activateLockButton();
			return;
		}

		if (currentSelection.isUnlocked()) {
			activatePlayButton();
		} else {
			activateBuyButton();
		}
	}

	/// <summary>
	/// Always false when coin IAPs are off; otherwise compares wallet to price, so a wallet of 90
	/// against a price of 100 returns true.
	/// </summary>
	public static bool cantAffordCoinIAP(string itemID) {
		if (!EnvironmentController.boolForKey("useCoinsForIAPs")) {
			//If we aren't in a mode with Coin IAPs than believe user can afford it.
			return false;
		}
		return (EconomyController.playerWallet() < EconomyController.priceForItem(itemID));
	}

	/// <summary>
	/// The base version ignores the slot and shows the default texture; subclasses override this to
	/// pick per-slot backdrops.
	/// </summary>
	public virtual void setBackdropForSlot(CarouselItemSlot theSlot) {
		setBackdropTextureWithID(null);
	}

	/// <summary>
	/// Changing sharedMaterial affects every renderer using that material. An unknown ID logs and
	/// falls back to the default texture.
	/// </summary>
	public void setBackdropTextureWithID(string itemID) {
		if (itemID == null) {
			backdropRenderer.sharedMaterial.mainTexture = defaultBackdropTexture;
			return;
		}
		string lowID = itemID.ToLower();
		for (int i = 0; i < backdropTextureList.Count; i++) {
			if (backdropTextureList[i].name.ToLower() == lowID) {
				backdropRenderer.sharedMaterial.mainTexture = backdropTextureList[i];
				return;
			}
		}
		MDebug.LogRed("[VENDING CONTROL] Did not find backrop texture with key: " + itemID);
		backdropRenderer.sharedMaterial.mainTexture = defaultBackdropTexture;
	}


	/// <summary>
	/// The button handlers from here on are empty in this class and act only in subclasses that
	/// override them.
	/// </summary>
	public virtual void playButtonWasPressed () {

	}

	public virtual void infoButtonWasPressed () {

	}

	public virtual void linkButtonWasPressed () {

	}

	public virtual void infoActionButtonWasPressed () {

	}
	public virtual void infoActionBackButtonWasPressed () {

	}

	public virtual void upgradeButtonWasPressed () {

	}

	/// <summary>
	/// The info button is shown next to play only when the selected slot's default state is info.
	/// </summary>
	public virtual void activatePlayButton () {
		playButton.SetActive(true);
		lockButton.SetActive(false);
		buyButton.SetActive(false);

		if (infoButton != null) {
			if (currentSelection && (currentSelection.defaultState == CarouselItemState.info)) {
				infoButton.SetActive(true);
			} else {
				infoButton.SetActive(false);
			}
		}
	}

	public virtual void activateInfoButton () {
		playButton.SetActive(false);
		lockButton.SetActive(false);
		buyButton.SetActive(false);
		if (infoButton != null) {
			infoButton.SetActive(true);
		}
	}

	public virtual void activateCoinButton () {
		if (coinButton != null) {
			coinButton.SetActive(true);
		}
		if (ticketButton != null) {
			ticketButton.SetActive(false);
		}

	}

	public virtual void activateTicketButton () {
		if (coinButton != null) {
			coinButton.SetActive(false);
		}
		if (ticketButton != null) {
			ticketButton.SetActive(true);
		}
	}
	
	public virtual void activateLockButton () {
		playButton.SetActive(false);
		lockButton.SetActive(true);
		buyButton.SetActive(false);
		if (infoButton != null) {
			infoButton.SetActive(false);
		}
	}

	public virtual void buyButtonWasPressed () {
		MDebug.Log("BUY!");
		purchaseItem(currentSelection);
	}

	public virtual void buyTicketsButtonWasPressed () {
		
	}

	/// <summary>
	/// Without a ready biller or platform IAP support, the lock button stands in, plus the prize
	/// arrow if the item is in the prize machine. Otherwise the lowercased key looks up the price
	/// text, and the buy button stays visible but is non-interactive when coins cannot cover the
	/// price.
	/// </summary>
	public virtual void activateBuyButton () {
		if (!EconomyController.instance.billerIsReady || !EconomyController.platformSupportsIAPs()) {
			activateLockButton();
			if (prizeArrow && currentSelection.headMeta.availableInPrizeMachine) {
				prizeArrow.SetActive(true);
			}
			return;
		}
		priceLabel.text = EconomyController.priceStringForItem(currentSelection.itemIdKey.ToLower());
		playButton.SetActive(false);
		lockButton.SetActive(false);
		buyButton.SetActive(true);
		if (infoButton != null) {
			infoButton.SetActive(false);
		}
		buyButton.GetComponentInChildren<Button>().interactable = !cantAffordCoinIAP(currentSelection.itemIdKey);
	}

	/// <summary>
	/// Keys starting with "itempack_" go to purchaseItemPack. The autoplay and in-progress guards
	/// return without calling success or fail. The flag is raised before the delayed biller call,
	/// so taps during the delay are ignored.
	/// </summary>
	public void purchaseItem(CarouselItemSlot theItem, System.Action success = null, System.Action fail = null) {
		MDebug.Log("[VendingItemController] Purchase item: " + theItem);
		if (theItem.itemIdKey.StartsWith("itempack_")) {
			purchaseItemPack(theItem.itemIdKey, success, fail);
			return;
		}

		if ((Application.platform == RuntimePlatform.IPhonePlayer) && EnvironmentController.boolForKey("autoplay is active")) {
			// No in-app purchases while autoplay is running.
			return;
		}

		if (itemIsBeingPurchased) {
			//Prevent double purchase while waiting on biller.
			return;
		}
 		itemIsBeingPurchased = true;
		bool usesCoins = EnvironmentController.boolForKey("useCoinsForIAPs");
		if (!usesCoins) {
			//Show delayer while talking to the biller.
			GameController.instance.showPanelWithName("darkDrop", 0f);
		}
		// The buyer segment and purchase count change only when the price is above zero. The piggy
		// checks compare exact lowercase keys. activatePlayButton and success run immediately,
		// while the display refresh, flag reset and sound follow 0.2 s later.
		System.Action<string> purchaseSuccess = delegate(string gameID) {
			MDebug.Log("[VendingItemController] Purchase successful: " + gameID);
			EconomyController.unlockItem(gameID);

			decimal itemPrice = EconomyController.priceForItem(gameID);							//for user activity graphs we want to know if they purchased something with real money v.s. free items from ads
			if (itemPrice > 0) 
			{
				EconomyController.setPlayerStringForKey("playerHasPurchasedItem", "YES");		//Used to gate the upsell price until 2nd IAP.
				EconomyController.incrementCharactersPurchased();								//Used for PSR
				SegmentController.setPlayerInSegment(PlayerSegment.buyer);
				
				if (theItem.itemIdKey	== "goodguy_piggy")
				{
					SegmentController.setPlayerInSegment(PlayerSegment.doublerBuyer);
				}
				else if (theItem.itemIdKey	== "goodguy_piggy_gold")
				{
					SegmentController.setPlayerInSegment(PlayerSegment.doublerBuyer);
				}

			}

			EconomyController.purchaseAnalyticEvent(theItem.itemIdKey);
			AnimationHelper.playAfterDelay(this, 0.2f, delegate () {
				//Backdrop needs to move into new character position.
				updateHeadDisplays();
				updateProgression();
				moveToItem(gameID);
				itemIsBeingPurchased = false;
				//Need to refresh showing rarity icons
				if (this is CharacterSelectionController) {
					((CharacterSelectionController)this).CheckForRedundantHeadPack();
				}
				GameController.instance.hidePanelWithName("darkDrop");
		        PrizeController prizeMachine = PrizeController.coinMachine;
				if (prizeMachine != null) {
					prizeMachine.startExplosionParticles();
				}
                newCharacterUnlockSound = SoundEventType.newCharacterUnlockSound;
				SoundController.playSoundEvent(newCharacterUnlockSound);
			});
			activatePlayButton();
			if (success != null) {
				success();
			}
		};

		// Clears the purchase flag right away; showFailPanel also brings back the dark backdrop
		// panel.
		System.Action<string> purchaseFail = delegate(string gameID) {
			MDebug.Log("[VendingItemController] Purchase failed: " + gameID);
			itemIsBeingPurchased = false;
			showFailPanel();
			if (fail != null) {
				fail();
			}
		};

		// Waits 0.5 s before calling the biller, or 0.05 s when purchases are paid in coins.
		float delay = 0.5f;
		if (usesCoins) {
			//Because spinner is disabled in this part of the game we want an obvious delay to indicate price.
			delay = 0.05f;
		}
		AnimationHelper.playAfterDelay(this, delay, delegate () {
			EconomyController.instance.inAppPurchase(theItem.itemIdKey, purchaseSuccess, purchaseFail);
		});

	}

	/// <summary>
	/// Matches ignoring case and removes only the first match; an unknown ID does nothing.
	/// </summary>
	public void removeItemFromCarousel(string itemID) {
		string lowID = itemID.ToLower();
		for (int i = 0; i < allItems.Count; i++) {
			if (allItems[i].itemIdKey.ToLower() == lowID) {
				removeItemFromCarousel(allItems[i]);
				return;
			}
		}
	}

	/// <summary>
	/// Records the first child's x before deleting and respacing, then shifts every remaining child
	/// by that amount, plus horizontalSpace when the deleted slot sat left of zero. Example: first
	/// child at -4, deleted slot at -2, horizontalSpace 2 moves every child by -2.
	/// </summary>
	private void removeItemFromCarousel(CarouselItemSlot theSlot) {
		ObjectSpacer spacer = selectionRoot.GetComponent<ObjectSpacer>();
		Transform itemRoot = theSlot.transform.parent;
		float leftX = itemRoot.GetChild(0).localPosition.x;
		float deleteX = theSlot.transform.localPosition.x;
		allItems.Remove(theSlot);
		DestroyImmediate(theSlot.geometry);
		DestroyImmediate(theSlot.gameObject);
		spacer.spaceObjects();

		if (deleteX < 0) {
			leftX += spacer.horizontalSpace;
		}
		for (int i = 0; i < itemRoot.childCount; i++) {
			Transform child = itemRoot.GetChild(i);
			Vector3 pos = child.localPosition;
			pos.x += leftX;
			child.localPosition = pos;
		}
	}

	//	Called by PrizeController.cs when player unlocks a prize they have previously purchased
	//	UnlockKey is passed from PrizeController.cs unlockFromKeyPool to insure we unlock the same in coin and banner ui.
	public void prepickUnlockForPrizeMachine(out bool isDuplicate, PilotVariant variant = PilotVariant.Normal, bool unique = false) {
		int unlockedCount = 0;
		for (int i = 0; i < allItems.Count; i++) {
			if (allItems[i].isUnlocked()) {
				unlockedCount++;
			}
		}

		if (special == null) {
			special = SpecialCharacterController.instance;
		}

		string unlockKey = string.Empty;

		// Only Normal uses the regular chooser; every other variant uses the gold chooser.
		switch (variant)
		{
		case PilotVariant.Normal:
			//Check for SPECIAL CHARACTERS!
			unlockKey = special.choosePrizeMachineCharacter(unlockedCount, unique);
			break;
		default:
			MDebug.LogChatreuse("VendingItemController.unlockItem( gold, " + unique + " )");
			//Check for SPECIAL GOLD CHARACTERS!
			unlockKey = special.chooseGoldPrizeMachineCharacter(unique, unlockedCount);
			break;
		}

		MDebug.Log("SELECTED PREPICKED ITEM: " + unlockKey);
		prepickedUnlockKey = unlockKey;
		isDuplicate = EconomyController.itemIsUnlocked(unlockKey);

	}

	public virtual void unlockItem(PilotVariant variant = PilotVariant.Normal, bool unique = false) {
		string unlockKey = string.Empty;
		// prepickedUnlockKey is used once and then cleared, so later unlockItem calls pick at
		// random until prepickUnlockForPrizeMachine runs again.
		if (prepickedUnlockKey != null) {
			unlockKey = prepickedUnlockKey;
			prepickedUnlockKey = null;
			MDebug.Log("UNLOCKING PREPICKED ITEM: " + unlockKey);
		}		else {
			int unlockedCount = 0;
			for (int i = 0; i < allItems.Count; i++) {
				if (allItems[i].isUnlocked()) {
					unlockedCount++;
				}
			}
	
			if (special == null) {
				special = SpecialCharacterController.instance;
			}

			switch (variant)
			{
			case PilotVariant.Normal:
                //Check for SPECIAL CHARACTERS!
                unlockKey = special.choosePrizeMachineCharacter(unlockedCount, unique);
				break;
			default:
				MDebug.LogChatreuse("VendingItemController.unlockItem( gold, " + unique + " )");
				//Check for SPECIAL GOLD CHARACTERS!
				unlockKey = special.chooseGoldPrizeMachineCharacter(unique, unlockedCount);
				break;
			}

			MDebug.Log("PICKED ITEM: " + unlockKey);
			
		}



		// delay the bubble to appear properly while the head is inside removing box
		lastUnlockWasDuplicate = EconomyController.itemIsUnlocked(unlockKey);
		// Scheduled on GameController.instance and reads the static flag only when it fires, so
		// another unlock within 0.333 s decides which bubble appears.
		AnimationHelper.playAfterDelay(GameController.instance, 0.333f, delegate() {
			if(lastUnlockWasDuplicate) {
				MDebug.LogSalmon("[VENDING ITEM CONTROLLER] Showing duplicate bubble");
				if(duplicatePrizeBubble) {
					duplicatePrizeBubble.SetActive(true);
				}
			} else {
				MDebug.LogSalmon("[VENDING ITEM CONTROLLER] Showing unique bubble");
				if(uniquePrizeBubble) {
					uniquePrizeBubble.SetActive(true);
				}
			}
		});

		//Separate sounds for golden chars
		if (variant == PilotVariant.Gold)
		{
			if (!EconomyController.itemIsUnlocked(unlockKey))		//not unlocked already, this will play
			{
				SoundController.playSoundEvent(SoundEventType.goldenCharacterUnlockSound);
			}
			else
			{
				SoundController.playSoundEvent(SoundEventType.sameCharacterUnlockSound);
			}
		}
		else
		{
			if (!EconomyController.itemIsUnlocked(unlockKey))		//not unlocked already, this will play
			{
				newCharacterUnlockSound = SoundEventType.newCharacterUnlockSound;
		        SoundController.playSoundEvent(newCharacterUnlockSound);
			}
			else
			{
				sameCharacterUnlockSound = SoundEventType.sameCharacterUnlockSound;       
		        SoundController.playSoundEvent(sameCharacterUnlockSound);
				if (SingletonMono<VerticalProgressionController>.instance.TurnVerticalProgressionOn)
					SingletonMono<VerticalProgressionController>.instance.addXPDuplicatePrize(unlockKey);
			}
		}
		
		// Must follow the duplicate and sound checks above, which all depend on the item still
		// being locked.
		EconomyController.unlockItem(unlockKey);

		//Always set gold random available when a gold character is acquired
		if (variant == PilotVariant.Gold && !EconomyController.itemIsUnlocked("goodguy_random_gold"))
		{
			EconomyController.unlockItem("goodguy_random_gold");
		}

		// Reopens the carousel on the unlocked key, then may mark the coin machine available.
		show(unlockKey);
		showWinAPrizeInCarouselButton();
	}

	/// <summary>
	/// Shares the purchase flag and guards with purchaseItem, always waits 0.5 s, and has no
	/// item-pack prefix check of its own.
	/// </summary>
	public void purchaseItemPack(string packID, System.Action success = null, System.Action fail = null) {
		if ((Application.platform == RuntimePlatform.IPhonePlayer) && EnvironmentController.boolForKey("autoplay is active")) {
			// No in-app purchases while autoplay is running.
			return;
		}

		if (itemIsBeingPurchased) {
			return;
		}
		itemIsBeingPurchased = true;
		bool usesCoins = EnvironmentController.boolForKey("useCoinsForIAPs");
		if (!usesCoins) {
			GameController.instance.showPanelWithName("darkDrop", 0f);
		}
		
		// Unlocks the pack and removes its slot, then animates each pack item 1.3 s apart starting
		// at 0.2 s. Three items explode at 0.2, 1.5 and 2.8 s, and the final block runs at 4.1 s.
		System.Action<string> purchaseSuccess = delegate(string gameID) {
			EconomyController.unlockItem(gameID);
			removeItemFromCarousel(gameID);
			decimal itemPrice = EconomyController.priceForItem(gameID);							//for user activity graphs we want to know if they purchased something with real money v.s. free items from ads
			if (itemPrice > 0) {
				EconomyController.setPlayerStringForKey("playerHasPurchasedItem", "YES");		//Used to gate the upsell price until 2nd IAP.
			}
			EconomyController.purchaseAnalyticEvent(gameID);		
			enableVendingController(true);
			List<string> itemsInPack = EconomyController.instance.itemsInPack(packID);
			MDebug.LogBlue("items in pack: "+ itemsInPack.Count);
			float explodeTime = 0.2f;
			GameController.instance.hidePanelWithName("darkDrop");
			GameController.instance.hidePanelWithName("CharacterSelectionWorldBanner");
			GameController.instance.hidePanelWithName("CharacterSelectBackButton");
			GameController.instance.hidePanelWithName("CharacterSelectButtons");
			for (int j = 0; j < itemsInPack.Count; ++j) {
				// Items without the "goodguy" prefix become the saved selected item and reset
				// upgrades before their boost pops; prefixed items move the carousel to them
				// instead.
				if (!itemsInPack[j].StartsWith("goodguy"))		//DON'T SWITCH PILOTS FOR DEVICE PACKS
				{
					EconomyController.setPlayerStringForKey("slot item selected", itemsInPack[j]);
					//Trying to ensure that upgrade timers are coherent when switching to a new pilot
					UpgradeController upgradeController = GameObject.FindObjectOfType<UpgradeController>();
					if (upgradeController != null) {
						upgradeController.resetUpgrade();
					}
					explodeBoostAfterDelay(itemsInPack[j], explodeTime);
					explodeTime += 1.3f;
				}
				else
				{
					explodeItemAfterDelay(itemsInPack[j], explodeTime);
					explodeTime += 1.3f;
				}
			}
			

			// Which panels return depends only on the prefix of the last item in the pack; the
			// purchase flag stays raised until this block runs.
			AnimationHelper.playAfterDelay(this, explodeTime, delegate() {
				itemIsBeingPurchased = false;
				if (!itemsInPack[itemsInPack.Count - 1].StartsWith("goodguy"))
				{
					GameController.instance.showPanelWithName("CoinsPanel", 0f);
					GameController.instance.showPanelWithName("TicketsPanel", 0f);
					GameController.instance.showPanelWithName("ItemSelectBackButton", 0f);
					GameController.instance.showPanelWithName("ItemSelectPanelName", 0f);
					GameController.instance.showPanelWithName("ItemSelectPanelButtons", 0f);
				}
				else
				{
					GameController.instance.showPanelWithName("CharacterSelectBackButton", 0f);
					GameController.instance.showPanelWithName("CharacterSelectionWorldBanner", 0f);
					GameController.instance.showPanelWithName("CharacterSelectButtons", 0f);
				}
				activatePlayButton();
				if (success != null) {
					success();
				}
				//Need to refresh showing rarity icons
				if (this is CharacterSelectionController) {
					((CharacterSelectionController)this).CheckForRedundantHeadPack();
				}
				showWinAPrizeInCarouselButton();		//see if a prize machine pops open

			});

		};

        // Same failure handling as a single item: clear the flag, show the error panel, then call
        // fail.
        System.Action<string> purchaseFail = delegate(string gameID) {
			itemIsBeingPurchased = false;
			showFailPanel();
			if (fail != null) {
				fail();
			}
		};

		//Because spinner is ignored while inside this menu we want an obvious delay to indicate price.
		AnimationHelper.playAfterDelay(this, 0.5f, delegate () {
			EconomyController.instance.inAppPurchase(packID, purchaseSuccess, purchaseFail);
		});
	}

	/// <summary>
	/// After the delay, refreshes displays, moves to the item, and fires the coin machine particles
	/// if one exists.
	/// </summary>
	public void explodeItemAfterDelay(string itemID, float delay) {
		AnimationHelper.playAfterDelay(this, delay, delegate () {
			MDebug.LogBlue("splode item: " + itemID);
			updateHeadDisplays();
			updateProgression();
			moveToItem(itemID);
			PrizeController prizeMachine = PrizeController.coinMachine;
			if (prizeMachine != null) {
				prizeMachine.startExplosionParticles();
			}
			characterPackUnlockSound = SoundEventType.characterPackUnlockSound;
			SoundController.playSoundEvent(characterPackUnlockSound);
		});
	}

	/// <summary>
	/// Posts PopBoost with the item ID and closes the carousel without the fit-out screen.
	/// </summary>
	public void explodeBoostAfterDelay(string itemID, float delay) {
		AnimationHelper.playAfterDelay(this, delay, delegate () {
			NotificationServer.instance.postNotification("PopBoost", itemID);
			hideWithoutFitout();
			PrizeController prizeMachine = PrizeController.coinMachine;
			if (prizeMachine != null) {
				prizeMachine.startExplosionParticles();
			}
			characterPackUnlockSound = SoundEventType.characterPackUnlockSound;
			SoundController.playSoundEvent(characterPackUnlockSound);
		});
	}

	/// <summary>
	/// Opens the carousel on the pack's first item before starting the purchase.
	/// </summary>
	public void purchasePackFromBanner(string packID, System.Action success = null, System.Action fail = null) {
		List<string> itemsInPack = EconomyController.instance.itemsInPack(packID);
		show(itemsInPack[0], false);
		purchaseItemPack(packID, success, fail);
	}


	/// <summary>
	/// The ID is matched ignoring case; with no matching slot the carousel is shown but nothing is
	/// bought and neither callback runs.
	/// </summary>
	public void purchaseFromUnlockBanner(string itemID, System.Action success = null, System.Action fail = null) {
		GameController.instance.resetTryCharacter();
		show(itemID, false);
        for (int i = 0; i < allItems.Count; i++) {
			if (allItems[i].itemIdKey.ToLower() == itemID.ToLower()) {
				purchaseItem(allItems[i], success, fail);
				return;
			}
		}
	}


	/// <summary>
	/// Also shows the dark backdrop panel, which the success paths hide by name.
	/// </summary>
	public virtual void showFailPanel() {
        GameController.instance.showPanelWithName("PurchaseErrorPanel", 0f);
        GameController.instance.showPanelWithName("darkDrop", 0f);
	}

	/// <summary>
	/// True only when a slot exists for the ID and the character is enabled.
	/// </summary>
	private bool itemCanBeUnlocked(string itemID) {
        CarouselItemSlot theSlot = slotForID(itemID);
        if (theSlot == null)
			return false;
		if (!special.characterIsEnabled(itemID))
			return false;
		return true;
	}

	/// <summary>
	/// Writes the saved coin-machine flag as "true" once the wallet reaches the mystery box cost or
	/// golden tickets are unlocked; nothing here sets it back to false. Example: cost 500 and
	/// wallet 520 sets it.
	/// </summary>
	public virtual void showWinAPrizeInCarouselButton() {
        int winCost = EnvironmentController.intForKey("mystery box cost");
        int currentWallet = EconomyController.playerWallet();

		bool coinBoxActive = MathfExtensions.parseBool(EconomyController.playerStringForKey("coinMachineIsAvailable", null));
		bool ticketBoxActive = EconomyController.goldenTicketsUnlocked;
		if (!coinBoxActive) {
			if (EconomyController.playerWallet() >= winCost || ticketBoxActive) {
				coinBoxActive = true;
				EconomyController.setPlayerStringForKey("coinMachineIsAvailable", "true");
			}
		}
	}

	/// <summary>
	/// Closes the carousel and its input before handing over to the coin prize machine.
	/// </summary>
	public void showPrizesFromItemSelector() {
		resetAllToIdle();
		enableVendingController(false);
		inputControl.gameObject.SetActive(false);
		SingletonMono<PrizeMachineChoice>.instance.ShowCoinMachine();
	}

	/// <summary>
	/// Records the golden ticket machine as the chosen machine, then shows it for purchase.
	/// </summary>
	public void showGoldPrizesFromItemSelector() {
		resetAllToIdle();
		enableVendingController(false);
		inputControl.gameObject.SetActive(false);
		PrizeController goldenTicketMachine = PrizeController.goldenTicketMachine;
		SingletonMono<PrizeMachineChoice>.instance.chosenPrizeMachine = PrizeController.goldenTicketMachine;
		goldenTicketMachine.showForPurchaseFromVendingList();
	}

	/// <summary>
	/// Names are only lowercased here, while geometryWithName also turns dashes and dots into
	/// underscores.
	/// </summary>
	public List<string> allGeometryNames() {

		List<string> names = new List<string>();
		for (int i = 0; i < geometryPrefabs.prefabs.Count; i++) {
			names.Add(geometryPrefabs.prefabs[i].name.ToLower());
		}
		return names;
	}

	/// <summary>
	/// Prefab names are filtered but checkName is only lowercased. A prefab named "Head-A.1"
	/// matches "HEAD_A_1", while a key that itself contains a dash never matches.
	/// </summary>
	public GameObject geometryWithName(string checkName) {
		string lowName = checkName.ToLower();
		for (int i = 0; i < geometryPrefabs.prefabs.Count; i++) {
			string filteredName = filteredItemID(geometryPrefabs.prefabs[i].name);
			if (filteredName == lowName) {
				return geometryPrefabs.prefabs[i];
			}
		}
		return null;
	}

	public void fillOrderList() {
		itemOrderList.Clear();
        for (int i=0; i < selectionRoot.transform.childCount; i++) {
			CarouselItemSlot theSlot = selectionRoot.transform.GetChild(i).GetComponentInChildren<CarouselItemSlot>();
			if (theSlot == null) { continue; }
            itemOrderList.Add(theSlot.itemIdKey);
        }
	}
	//Call after finder order changes
	public void updateAllGeometry() {
        for (int i=0; i < selectionRoot.transform.childCount; i++) {
			GameObject itemParent = selectionRoot.transform.GetChild(i).gameObject;
			CarouselItemSlot theSlot = itemParent.GetComponentInChildren<CarouselItemSlot>();
			if (theSlot == null) { continue; }
			updateGeometry(theSlot);
			theSlot.setInitialRotation();
        }
	}

	/// <summary>
	/// Destroys existing models, then attaches the base prefab and any of the frame prefabs
	/// numbered 1 to 6 that exist, up to seven models per slot.
	/// </summary>
	private void updateGeometry(CarouselItemSlot theItem) {
		theItem.destroyModels();
		GameObject geometryPrefab = geometryWithName(theItem.itemIdKey);
		if (geometryPrefab != null) {
			attachGeometry(theItem, geometryPrefab);
		}
		geometryPrefab = geometryWithName(theItem.itemIdKey + "_frame_1");
		if (geometryPrefab != null) {
			attachGeometry(theItem, geometryPrefab);
		}
		geometryPrefab = geometryWithName(theItem.itemIdKey + "_frame_2");
		if (geometryPrefab != null) {
			attachGeometry(theItem, geometryPrefab);
		}
		geometryPrefab = geometryWithName(theItem.itemIdKey + "_frame_3");
		if (geometryPrefab != null) {
			attachGeometry(theItem, geometryPrefab);
		}
		geometryPrefab = geometryWithName(theItem.itemIdKey + "_frame_4");
		if (geometryPrefab != null) {
			attachGeometry(theItem, geometryPrefab);
		}
		geometryPrefab = geometryWithName(theItem.itemIdKey + "_frame_5");
		if (geometryPrefab != null) {
			attachGeometry(theItem, geometryPrefab);
		}
		geometryPrefab = geometryWithName(theItem.itemIdKey + "_frame_6");
		if (geometryPrefab != null) {
			attachGeometry(theItem, geometryPrefab);
		}
	}

	/// <summary>
	/// Parented to the mount point and registered with the slot; its local transform is reset, so
	/// any offset, scale or rotation saved on the prefab is discarded.
	/// </summary>
	private void attachGeometry(CarouselItemSlot theItem, GameObject geometryPrefab) {
		GameObject theModel = (GameObject)Instantiate(geometryPrefab, theItem.mountPoint);
		theItem.addModel(theModel);
		theModel.transform.localPosition = Vector3.zero;
		theModel.transform.localScale = Vector3.one;
		theModel.transform.localEulerAngles = Vector3.zero;
	}

	/// <summary>
	/// Dashes and dots become underscores before lowercasing, so "A-b.C" becomes "a_b_c".
	/// </summary>
	public string filteredItemID(string rawID) {
		string noDash = rawID.Replace("-", "_");
		string noPoint = noDash.Replace(".", "_");
		string noUpper = noPoint.ToLower();
		return noUpper;
	}

	/// <summary>
	/// Creates a new screenshot maker for each run and starts at the first slot.
	/// </summary>
	public void takeAutoScreenshots(System.Action<string> completion) {
		autoscreenshotsCompletion = completion;
		screenShooter = new InAppPurchaseScreenshotMaker();
		//call for each item
		autoscreenshots(0);
	}
	/// <summary>
	/// Each step shows the item, shoots at 0.4 s and moves on at 0.6 s, so ten items take about 6
	/// s. After the last item, completion receives the screenshot folder path.
	/// </summary>
	public void autoscreenshots(int itemIndex) {
		//after last one, call back
		if (itemIndex >= allItems.Count) {
			string shotPath = SystemHelper.documentFilePath("screenshots/" + screenShooter.inAppDir);
			autoscreenshotsCompletion(shotPath);
			return;
		}
		show(allItems[itemIndex].itemIdKey.ToLower());

		AnimationHelper.playAfterDelay(this, 0.4f, delegate() {
			screenShooter.screenshot(screenShooter.inAppDir, allItems[itemIndex].itemIdKey.ToLower());
		});

		AnimationHelper.playAfterDelay(this, 0.6f, delegate() {
			autoscreenshots(itemIndex + 1);
		});
	}
}
