/*
 * Builds and drives the character-selection carousel. bootstrap stores a saved character, falling
 * back to the default item and unlocking it, and subscribes to unlock and head-update
 * notifications. bootstrapDidComplete then builds the carousel over several frames, placing the
 * pig pack, the two piggy doublers, other head packs and character heads through carouselSpacer
 * and recording each slot in allItems. Unlock notifications choose, unlock and show characters,
 * while play saves the selection and updateCharacterHead rebuilds the player's head model. The
 * class also prunes finished head packs, moves between character blocks on controller input, opens
 * external links and offers debug unlock helpers.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Xml.Serialization;
using System.Linq;

public class CharacterSelectionController : VendingItemController {
	
	public GameObject headPackPrefab;
	public CarouselHeadPack[] headPacks;
	public GameObject doublerPrefab;
	public GameObject ticketDoublerPrefab;
	public string headPackInsertBefore = "goodguy_maul_cop";
	public SpecialCharacterController specials;
	public TerrainNubbinController nubbins;
	public string secretTextureName;
	public ObjectSpacer carouselSpacer;

	/// <summary>
	/// Maps a head pack's itemIdKey to its live slot so CheckForRedundantHeadPack can remove or
	/// refresh it; addHeadPack overwrites an existing entry with the same key.
	/// </summary>
	public Dictionary<string, CarouselItemSlot> headPacksInCarousel = new Dictionary<string, CarouselItemSlot>();

	List<CarouselItemGroup> itemGroups = new List<CarouselItemGroup>();

	public GameObject itemGroupPrefab;
	/// <summary>
	/// Static copy of useItemGroups, set in bootstrap; CharacterHeadSpinner reads it to decide
	/// whether to reset a head's position.
	/// </summary>
	public static bool usingItemGroups;
	public bool useGoldPilots;

	public GameObject goldPiggyHeadPrefab;

	public override void bootstrap() {

		// Falls back to the spacer on selectionRoot. Clearing it first discards any objects placed
		// by an earlier build.
		if (carouselSpacer == null) {
			carouselSpacer = selectionRoot.GetComponent<ObjectSpacer>();
		}
		carouselSpacer.clearObjects();

		enableVendingController(false);
		inputControl.gameObject.SetActive(false);
		// A null saved key means no character was ever chosen, so the default is saved, unlocked
		// and used.
		string lastCharacter = EconomyController.playerStringForKey(stateKey, null);
		if (lastCharacter == null) {
			EconomyController.setPlayerStringForKey(stateKey, defaultItemKey);
			EconomyController.unlockItem(defaultItemKey);
			lastCharacter = defaultItemKey;
		}

		NotificationServer.instance.addObserver(gameObject, "CharacterShouldUnlockNotification", unlockCharacterNotification);
		NotificationServer.instance.addObserver(gameObject, "GoldCharacterShouldUnlockNotification", unlockGoldCharacterNotification);
		NotificationServer.instance.addObserver(gameObject, "SecretCharacterShouldUnlockNotification", unlockSecretCharacterNotification);
		NotificationServer.instance.addObserver(gameObject, "NewCharacterShouldUnlockNotification", unlockNewCharacterNotification);
		NotificationServer.instance.addObserver(gameObject, "CharacterHeadShouldUpdate", updateCharacterHead);

		usingItemGroups = useItemGroups;
		// Gold pilots are turned off in PaxMode, so addHead never adds gold slots there.
		if (ConfigurationController.PaxMode) {
			useGoldPilots = false;
		}
	}

	/// <summary>
	/// Runs after bootstrap. It empties allItems before the coroutine refills it, then gives each
	/// head pack its character block from its appearBeforeHead id.
	/// </summary>
	public void bootstrapDidComplete() {
		allItems.Clear();
		buildCarosel();
		setupItemPack();
		for (int ii = 0; ii < headPacks.Length; ii++) {
			headPacks[ii].workOutCharacterBlock(headPacks[ii].appearBeforeHead);
		}
	}

	public void buildCarosel() {
		StartCoroutine(spaceOutCharacterHeadBuilding());
	}

	/// <summary>
	/// Every add call increments headProcessCount, and the count is checked after each character
	/// head. Once it passes 10, the coroutine resets it and yields a frame. For example, with the
	/// count at 10, adding one more head makes 11, which is more than 10, so the coroutine waits a
	/// frame.
	/// </summary>
	IEnumerator spaceOutCharacterHeadBuilding() {
		int numberOfHeadsToProcessPerFrame = 10;
		int headProcessCount = 0;

		int numHeads = 0;

		if (specials == null) {
			specials = SpecialCharacterController.instance;
		}

		var normals = new List<CharacterMeta>();
		var secrets = new List<CharacterMeta>();

		CharacterMeta doubler = null;
		CharacterMeta ticketDoubler = null;

		// The piggy and gold piggy are taken out of the ordered list so they can sit at the front
		// as doublers; all other characters keep their order.
		for (int ii = 0; ii < specials.orderedCharacters.Count; ii++) {
			if (specials.orderedCharacters[ii].characterID == "goodguy_piggy_gold") {
				ticketDoubler = specials.orderedCharacters[ii];
				continue;
			}

			if (specials.orderedCharacters[ii].characterID == "goodguy_piggy") {
				doubler = specials.orderedCharacters[ii];
				continue;
			}

			normals.Add(specials.orderedCharacters[ii]);
		}

		// The pig pack is placed first, ahead of both doublers; the later loop skips it so it is
		// not placed twice.
		for (int ii = 0; ii < headPacks.Length; ii++) {
			if (headPacks[ii].itemIdKey.ToLower() == "itempack_pigs") {
				headProcessCount++;
				addHeadPack(headPacks[ii]);
			}
		}

		// Doublers are left out in PaxMode. numHeads counts doublers and heads but not packs.
		if (ticketDoubler != null && !ConfigurationController.PaxMode) {
			headProcessCount++;
			addTicketDoubler(ticketDoubler);
			numHeads++;
		}

		if (doubler != null && !ConfigurationController.PaxMode) {
			headProcessCount++;
			addDoubler(doubler);
			numHeads++;
		}

		for (int ii = 0; ii < normals.Count; ii++) {
			// In PaxMode a non-empty whitelist filters the characters; an empty whitelist lets
			// every character through.
			if (ConfigurationController.PaxMode && paxModeItemWhitelist.Count > 0) {
				if (!paxModeItemWhitelist.Contains (normals[ii].characterID)) {
					continue;
				}
			}

			// The default head pack goes just before the character named by headPackInsertBefore,
			// compared without regard to case.
			if (headPackPrefab && normals[ii].characterID.ToLower() == headPackInsertBefore.ToLower()) {
				headProcessCount++;
				addHeadPack();
			}

			for (int jj = 0; jj < headPacks.Length; jj++) {
				if (headPacks[jj].itemIdKey.ToLower() == "itempack_pigs") {
					continue;
				}
				// Every pack whose appearBeforeHead matches this character is placed just before
				// it, so several packs can come before one head.
				if (normals[ii].characterID.ToLower() == headPacks[jj].appearBeforeHead.ToLower()) {
					headProcessCount++;
					addHeadPack(headPacks[jj]);
				}
			}
			headProcessCount++;
			addHead(normals[ii]);
			numHeads++;
			if (headProcessCount > numberOfHeadsToProcessPerFrame) {
				headProcessCount = 0;
				yield return null;
			}
		}

		for (int ii = secrets.Count - 1; ii >= 0; ii--) {
			headProcessCount++;
			addHead(secrets[ii]);
			if (headProcessCount > numberOfHeadsToProcessPerFrame) {
				headProcessCount = 0;
				yield return null;
			}
		}
		MDebug.LogYellow("Num heads: " + numHeads);
		// Spacing, nubbin reordering and the completion notification run only after every object
		// has been placed.
		carouselSpacer.spaceObjects();
		nubbins.reorderNubbins();
		NotificationServer.instance.postNotification("spaceOutCharacterHeadBuildingDidComplete");
	}

	bool willCheckHeadPackItems;
	/// <summary>
	/// Defers the check to the next frame and merges repeated calls into one through
	/// willCheckHeadPackItems. It does nothing while a purchase is in progress.
	/// </summary>
	public void CheckForRedundantHeadPack() {
		if (itemIsBeingPurchased) {
			return;
		}
		if (willCheckHeadPackItems) {
			return;
		}
		willCheckHeadPackItems = true;
		AnimationHelper.playOnNextFrame(this, () => {
			willCheckHeadPackItems = false;
			for (int ii = 0; ii < headPacks.Length; ii++) {
				var packID = headPacks[ii].itemIdKey;
				// A pack that should no longer show is removed from both the carousel and the
				// dictionary; a remaining pack just refreshes its display.
				if (headPacksInCarousel.ContainsKey(packID) && !ShouldShowHeadPack(packID)) {
					removeItemFromCarousel(packID);
					headPacksInCarousel.Remove(packID);
					continue;
				}
				if (headPacksInCarousel.ContainsKey(packID)) {
					headPacksInCarousel[packID].UpdateHeadPackDisplay();
					continue;
				}
			}
		});
	}

	public bool ShouldShowHeadPack() {
		if (!EconomyController.platformSupportsIAPs()) {
			return false;
		}
		return ShouldShowHeadPack(headPackPrefab.GetComponent<CarouselHeadPack>().itemIdKey);
	}

	/// <summary>
	/// Returns true only when IAPs are supported, the pack itself is not unlocked and at least one
	/// of its items is still locked. For example, a pack of three heads with two unlocked returns
	/// true; with all three unlocked it returns false.
	/// </summary>
	public bool ShouldShowHeadPack(string packID) {
		if (!EconomyController.platformSupportsIAPs()) {
			return false;
		}
		var allKeys = EconomyController.instance.itemsInPack(packID);
		var thePackItself = EconomyController.itemIsUnlocked(packID);
		if (thePackItself) {
			return false;
		}
		for (int ii = 0; ii < allKeys.Count; ii++) {
			if (!EconomyController.itemIsUnlocked(allKeys[ii])) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// With no argument, the pack on headPackPrefab is used. Nothing is added without IAP support
	/// or in PaxMode.
	/// </summary>
	void addHeadPack(CarouselHeadPack packPrefab = null) {
		if (!EconomyController.platformSupportsIAPs()) {
			return;
		}
		if (ConfigurationController.PaxMode) {
			return;
		}
		if (!packPrefab) {
			packPrefab = headPackPrefab.GetComponent<CarouselHeadPack>();
		}

		if (!ShouldShowHeadPack(packPrefab.itemIdKey)) {
			MDebug.LogYellow("Already unlocked all head pack items - not showing pack in carousel");
			return;
		}

		if (EconomyController.itemIsUnlocked(packPrefab.itemIdKey)) {
			return;
		}

		CarouselItemSlot addedPack = GameObject.Instantiate(packPrefab);
		carouselSpacer.placeObject(addedPack.gameObject);
		headPacksInCarousel[packPrefab.itemIdKey] = addedPack;
		allItems.Add(addedPack);
		addedPack.UpdateHeadPackDisplay();
	}

	/// <summary>
	/// A doubler is a slot from its own prefab with the piggy meta attached, and it is added only
	/// when IAPs are supported.
	/// </summary>
	void addDoubler(CharacterMeta meta) {
		if (!EconomyController.platformSupportsIAPs()) {
			return;
		}
		GameObject addedObject = GameObject.Instantiate(doublerPrefab);
		carouselSpacer.placeObject(addedObject);

		CarouselItemSlot carouselObject = addedObject.GetComponent<CarouselItemSlot>();
		carouselObject.attachHead(meta);
		allItems.Add(carouselObject);
	}

	void addTicketDoubler(CharacterMeta meta) {
		if (!EconomyController.platformSupportsIAPs()) {
			return;
		}
		GameObject addedObject = GameObject.Instantiate(ticketDoublerPrefab);
		carouselSpacer.placeObject(addedObject);

		CarouselItemSlot carouselObject = addedObject.GetComponent<CarouselItemSlot>();
		carouselObject.attachHead(meta);
		allItems.Add(carouselObject);
	}

	/// <summary>
	/// In group mode, heads with the same characterID share one CarouselItemGroup, which is created
	/// and placed on first use; if several groups match, the last one is used. Otherwise each head
	/// gets its own slot from itemPrefab.
	/// </summary>
	void addHead(CharacterMeta meta) {
		if (useItemGroups) {
			var groupID = meta.characterID;

			CarouselItemGroup group = null;
			for (int ii = 0; ii < itemGroups.Count; ii++) {
				if (itemGroups[ii].baseItemID == groupID) {
					group = itemGroups[ii];
				}
			}
			if (!group) {
				group = GameObject.Instantiate(itemGroupPrefab).GetComponent<CarouselItemGroup>();
				group.baseItemID = groupID;
				itemGroups.Add(group);
				allGroups.Add(group);
				carouselSpacer.placeObject(group.gameObject);
			}

			var normalSlot = group.AddSlot(meta, PilotVariant.Normal);
			// The group object takes the normal slot's name.
			group.name = normalSlot.name;
			if (useGoldPilots) {
				AddGoldHead(meta);
			}
			allItems.Add(normalSlot);

			return;
		}


		GameObject addedObject = GameObject.Instantiate(itemPrefab);
		carouselSpacer.placeObject(addedObject);

		CarouselItemSlot carouselObject = addedObject.GetComponent<CarouselItemSlot>();
		carouselObject.attachHead(meta);
		allItems.Add(carouselObject);

	}

	/// <summary>
	/// Adds a gold variant slot to the character's group, only in group mode. It relies on addHead
	/// having created the group before calling it.
	/// </summary>
	public void AddGoldHead(CharacterMeta meta) {
		if (useItemGroups) {
			var groupID = meta.characterID;

			CarouselItemGroup group = null;
			for (int ii = 0; ii < itemGroups.Count; ii++) {
				if (itemGroups[ii].baseItemID == groupID) {
					group = itemGroups[ii];
				}
			}


			var goldSlot = group.AddSlot(meta, PilotVariant.Gold);
			allItems.Add(goldSlot);
		}
	}

	/// <summary>
	/// Looks up the backdrop with the slot's base key, or with its item id when the base key is
	/// empty. Secret slots that are not gold show the secret texture instead.
	/// </summary>
	public override void setBackdropForSlot(CarouselItemSlot theSlot) {
		if (specials == null) {
			specials = SpecialCharacterController.instance;
		}

		string baseKey = theSlot.baseItemKey;
		if (string.IsNullOrEmpty(theSlot.baseItemKey)) {
			baseKey = theSlot.itemIdKey;
		}

		string characterKeyForBackdrops = specials.backdropForCharacter(baseKey);
		if (theSlot.defaultState == CarouselItemState.secret && !theSlot.isGoldVariant) {
			setBackdropTextureWithID(secretTextureName);
		} else {
			setBackdropTextureWithID(characterKeyForBackdrops);
		}
	}

	//==============================================================
	// INTERFACE
	//==============================================================
	void unlockCharacterNotification(object note) {
		// The uniqueness flag applies to this one unlock and is then cleared.
		unlockItem(PilotVariant.Normal, GameController.instance.menuController.nextNormalPilotUnlockMustBeUnique);
		GameController.instance.menuController.nextNormalPilotUnlockMustBeUnique = false;
	}

	void unlockGoldCharacterNotification(object note) {
		MDebug.LogChatreuse("CharacterSelectionController.unlockGoldCharacterNotification");
		// Gold unlocks pass the negation of the random flag, which is also cleared after one use.
		unlockItem(PilotVariant.Gold, !GameController.instance.menuController.nextGoldPilotUnlockMustBeRandom);
		GameController.instance.menuController.nextGoldPilotUnlockMustBeRandom = false;
	}

	void unlockSecretCharacterNotification(object note) {
		// The note carries the character id; the banner appears 0.3 s after the carousel shows the
		// character.
		string theItemID = note as string;
		EconomyController.unlockItem(theItemID);

		show(theItemID, false);
		AnimationHelper.playAfterDelay(this, 0.3f, () => {
			GameController.instance.menuController.showPanelWithName("SecretUnlockBanner", 0);
		});
	}

	void unlockNewCharacterNotification(object note) {
		int numUnlocked = 0;
		// Counts the unlocked slots in allItems and passes the total to chooseNewPrizeCharacter,
		// then unlocks and shows the chosen character.
		for (int ii = 0; ii < allItems.Count; ii++) {
			if (allItems[ii].isUnlocked()) {
				numUnlocked++;
			}
		}

		string characterID = SpecialCharacterController.instance.chooseNewPrizeCharacter(numUnlocked);
		EconomyController.unlockItem(characterID);

		show(characterID, false);
	}

	public override void buyButtonWasPressed() {
		purchaseItem(currentSelection);
	}

	public override void showPanels() {
		GameController.instance.showPanelWithName("CoinsPanel", 0);
		GameController.instance.showPanelWithName("TicketsPanel", 0);
		GameController.instance.showPanelWithName("CharacterSelectBackButton", 0);
		GameController.instance.showPanelWithName("CharacterSelectName", 0);
		GameController.instance.showPanelWithName("CharacterSelectButtons", 0);
		showWinAPrizeInCarouselButton();
		GameController.instance.showPanelWithName("CharacterSelectionWorldBanner", 0);
	}

	public override void infoButtonWasPressed() {
		currentSelection.infoButtonWasPressed(this);
	}

	public override void infoActionButtonWasPressed() {
		currentSelection.infoActionButtonWasPressed(this);
	}

	public override void infoActionBackButtonWasPressed() {
		currentSelection.infoActionBackButtonWasPressed(this);
	}

	public override void upgradeButtonWasPressed() {
		currentSelection.upgradeButtonWasPressed(this);
	}

	public void tryoutCharacter(string itemID) {
		NotificationServer.instance.postNotification("PlayerHeadWillChangeNotification", itemID);
		GameController.instance.tryCharacter(itemID);
		GameController.instance.showFitOutScreen();
	}

	public override void linkButtonWasPressed() {
		if (EnvironmentController.marketplace() == EnvironmentMarketplace.unknown) {
			return;
		}

		if (currentSelection.externalURLKey != null && currentSelection.externalURLKey.Length > 0) {
			var theURL = EnvironmentController.stringForKey(currentSelection.externalURLKey);
			if (theURL.StartsWith("itms-apps")) {
				MDebug.LogBlue("[URL] Open: " + theURL);
				Application.OpenURL(theURL);
			} else {
				if (!theURL.StartsWith("http")) {
					theURL = "http://" + theURL;
				}
				MDebug.LogBlue("[URL] Open: " + theURL);
				Application.OpenURL(theURL);
			}
		}
	}

	public override void playButtonWasPressed() {
		// Only an unlocked selection is saved, and the saved value is read back into
		// currentCharacterKey. The controller and its input are disabled 0.2 s after hide.
		if (currentSelection.isUnlocked()) {
			NotificationServer.instance.postNotification("PlayerHeadWillChangeNotification", currentSelection.itemIdKey);
			EconomyController.setPlayerStringForKey("character selected", currentSelection.itemIdKey);
			GameController.instance.currentCharacterKey = EconomyController.playerStringForKey("character selected", null);
		}

		hide();

		AnimationHelper.playAfterDelay(this, 0.2f, () => {
			enableVendingController(false);
			inputControl.gameObject.SetActive(false);
		});
	}

	public override void enableVendingController(bool state) {
		base.enableVendingController(state);
		// The nubbins are enabled or disabled together with the controller.
		nubbins.gameObject.SetActive(state);
	}

	/// <summary>
	/// Handles CharacterHeadShouldUpdate using GameController's current key. It ignores a null key
	/// or a key with no carousel slot, and lower-cases the key before building the head and telling
	/// specials.
	/// </summary>
	public void updateCharacterHead(object note) {
		string headKey = GameController.instance.currentCharacterKey;

		MDebug.LogPink("headKey = " + headKey);
		if (EnvironmentController.boolForKey("developmentBuild")) {
			DebugStatusController.pushConsoleHead(headKey);
			DebugStatusController.pushConsoleLine("[CHARACTER] headKey: " + headKey);
		}

		if (headKey == null) {
			return;
		}

		if (!idIsValid(headKey)) {
			MDebug.Log("Head key was not valid");
			return;
		}

		var finalHeadKey = headKey.ToLower();
		setHeadWithKey(finalHeadKey);

		if (specials == null) {
			specials = SpecialCharacterController.instance;
		}
		specials.characterDidChange(finalHeadKey);
	}

	public void clearOldHead() {

		if (GameController.instance.player.swapper == null) {
			return;
		}

		GameController.instance.player.swapper.stopAnimation();
		GameController.instance.player.swapper.clearFrames();

		// Children are collected into a list first so headMount is not changed while it is being
		// enumerated. DestroyImmediate is used outside play mode, where Destroy cannot be used.
		var toDestroy = new List<Transform>();
		foreach (Transform child in GameController.instance.player.headMount) {
			toDestroy.Add(child);
		}
		foreach (var child in toDestroy) {
			if (Application.isPlaying) {
				Destroy(child.gameObject);
			} else {
				DestroyImmediate(child.gameObject);
			}
		}
	}

	public bool idIsValid(string headKey) {
		if (headKey == null) {
			return false;
		}
		var slot = slotForID(headKey);
		if (slot == null) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Walks backwards from the current selection to the first slot in a different block.
	/// moveToBlock then jumps to the first slot of that block, so the target is the start of the
	/// previous block rather than its end.
	/// </summary>
	public void moveToPrevBlock() {
		if (!currentSelection) {
			return;
		}
		bool jumpNow = false;
		for (int ii = allItems.Count - 1; ii >= 0; ii--) {
			if (allItems[ii] == currentSelection) {
				jumpNow = true;
			}
			if (jumpNow && allItems[ii].headMeta.characterBlock != currentSelection.headMeta.characterBlock) {
				moveToBlock(allItems[ii].headMeta.characterBlock);
				return;
			}
		}

	}

	/// <summary>
	/// Walks forward to the first slot whose block differs from the current one and slews straight
	/// to it.
	/// </summary>
	public void moveToNextBlock() {
		if (!currentSelection) {
			return;
		}
		bool jumpNow = false;
		for (int ii = 0; ii < allItems.Count; ii++) {
			if (allItems[ii] == currentSelection) {
				jumpNow = true;
			}
			if (jumpNow && allItems[ii].headMeta.characterBlock != currentSelection.headMeta.characterBlock) {
				inputControl.slewToKid(allItems[ii].gameObject);
				return;
			}
		}

	}

	void Update() {
		// Previous and next section presses on the controller are checked every frame and mapped
		// to block navigation.
		if (SingletonMono<ControllerSupportManager>.instance.PlayerActions.PrevSection.WasPressed) {
			moveToPrevBlock();
		}

		if (SingletonMono<ControllerSupportManager>.instance.PlayerActions.NextSection.WasPressed) {
			moveToNextBlock();
		}
	}

	/// <summary>
	/// Matches block ids without regard to case and does nothing if no slot has that block.
	/// </summary>
	public void moveToBlock(string blockID) {
		var finalBlockID = blockID.ToLower();
		for (int ii = 0; ii < allItems.Count; ii++) {
			if (allItems[ii].headMeta.characterBlock.ToLower() == finalBlockID) {
				inputControl.slewToKid(allItems[ii].gameObject);
				return;
			}
		}
	}

	/// <summary>
	/// A _gold suffix marks a gold pilot and is removed to get the base key, except for piggy keys.
	/// For example, goodguy_maul_cop_gold becomes goodguy_maul_cop with isGold true, while
	/// goodguy_piggy_gold stays whole and uses goldPiggyHeadPrefab.
	/// </summary>
	public void setHeadWithKey(string headKey) {
		bool isGold = false;
		var originalHeadKey = headKey;
		if (headKey.EndsWith("_gold")) {
			isGold = true;
			if (!headKey.Contains("goodguy_piggy")) {
				headKey = headKey.Remove(headKey.Length - "_gold".Length);
			}
		}

		GameObject personPrefab = null;
		if (headKey == "goodguy_piggy_gold") {
			personPrefab = GameObject.Instantiate(goldPiggyHeadPrefab);
		} else {
			personPrefab = ObjectFactory.instance.pooledObject(headKey);
		}
		// If no head is found, the key falls back to goodguy_random, which is saved before
		// updateCharacterHead is called again, and that call comes back here.
		if (personPrefab == null) {
			MDebug.Log("New head was null. Updating with the random character");
			GameController.instance.currentCharacterKey = "goodguy_random";
			EconomyController.setPlayerStringForKey("character selected", GameController.instance.currentCharacterKey);
			updateCharacterHead(null);

			return;
		}

		// The original key, including any _gold suffix, is what gets saved.
		EconomyController.setPlayerStringForKey("last loaded head key", originalHeadKey);

		GameController.instance.player.resetHead();
		clearOldHead();

		Transform headMountParent = GameController.instance.player.headMount;
		Vector3 originalLocalRot = headMountParent.localEulerAngles;
		Transform originalParentTransform = headMountParent.parent;
		Vector3 originalLocalPosition = headMountParent.localPosition;

		// headMount is detached and its rotation zeroed so the new head is parented with zero
		// local position and unit scale in an unrotated frame. Its original parent, position and
		// rotation are restored afterwards.
		headMountParent.SetParent(null);
		headMountParent.eulerAngles = Vector3.zero;
		personPrefab.transform.SetParent(headMountParent);
		personPrefab.transform.localPosition = Vector3.zero;
		personPrefab.transform.localScale = Vector3.one;

		headMountParent.SetParent(originalParentTransform);
		headMountParent.localPosition = originalLocalPosition;
		headMountParent.localEulerAngles = originalLocalRot;

		PlayerController thePlayer = GameController.instance.player;
		thePlayer.usingGoldPilot = isGold;
		thePlayer.swapper = personPrefab.GetComponentInChildren<ModelSwapAnimation>();
		Material firstMat = thePlayer.swapper.getFirstMaterial();
		// A gold pilot uses the gold material from the item prefab's slot instead of the head's
		// own first material. The chosen material is applied to every animation frame before the
		// swapper starts.
		if (isGold) {
			firstMat = itemPrefab.GetComponent<CarouselItemSlot>().goldMaterial;
		}
		thePlayer.swapper.changeMaterialOnAllFrames(firstMat);
		thePlayer.swapper.prepModels();
		thePlayer.swapper.startAnimation();
		thePlayer.SetGoldSparkles(isGold);
		MDebug.Log("CharacterSelectionController.setHeadWithKey() complete");
	}

	public void showPrizesFromCharacterSelector() {
		showPrizesFromItemSelector();
	}

	/// <summary>
	/// Unlocks every purchasable character except the two piggies.
	/// </summary>
	public void debugUnlockAllNonSecretCharacters() {
		var allChars = allPurchaseableCharacters();
		for (int ii = 0; ii < allChars.Count; ii++) {
			var headKey = allChars[ii].characterID;
			if (headKey == "goodguy_piggy") {
				continue;
			}

			if (headKey == "goodguy_piggy_gold") {
				continue;
			}
			EconomyController.unlockItem(headKey);
		}
	}

	/// <summary>
	/// Like the method above, but unlocks each character's _gold key instead.
	/// </summary>
	public void debugUnlockAllNonSecretGoldCharacters() {
		var allChars = allPurchaseableCharacters();
		for (int ii = 0; ii < allChars.Count; ii++) {
			var headKey = allChars[ii].characterID;
			if (headKey == "goodguy_piggy") {
				continue;
			}

			if (headKey == "goodguy_piggy_gold") {
				continue;
			}
			EconomyController.unlockItem(headKey + "_gold");
		}
	}

	public List<CharacterMeta> allPurchaseableCharacters() {
		if (specials == null) {
			specials = SpecialCharacterController.instance;
		}
		var allChars = new List<CharacterMeta>();

		for (int ii = 0; ii < specials.orderedCharacters.Count; ii++) {
			if (specials.orderedCharacters[ii].canBePurchased()) {
				allChars.Add(specials.orderedCharacters[ii]);
			}
		}

		return allChars;
	}

	/// <summary>
	/// Returns purchasable characters that are not yet unlocked, in orderedCharacters order.
	/// </summary>
	public List<CharacterMeta> allCharactersToOffer() {
		if (specials == null) {
			specials = SpecialCharacterController.instance;
		}
		var allChars = new List<CharacterMeta>();

		for (int ii = 0; ii < specials.orderedCharacters.Count; ii++) {
			if (!specials.orderedCharacters[ii].canBePurchased()) {
				continue;
			}

			if (EconomyController.itemIsUnlocked(specials.orderedCharacters[ii].characterID)) {
				continue;
			}

			allChars.Add(specials.orderedCharacters[ii]);
		}

		return allChars;
	}

	/// <summary>
	/// Gives the default head pack prefab its block from headPackInsertBefore, and does nothing if
	/// there is no prefab.
	/// </summary>
	void setupItemPack() {
		if (!headPackPrefab) {
			return;
		}
		var headPack = headPackPrefab.GetComponent<CarouselHeadPack>();
		headPack.workOutCharacterBlock(headPackInsertBefore);
	}

	/// <summary>
	/// Saves the current slot as lastItemViewed.
	/// </summary>
	public void storeCurrentSlot() {
		lastItemViewed = currentSelection;
	}
}
