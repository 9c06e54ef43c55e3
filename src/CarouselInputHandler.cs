/*
 * Drives a horizontal carousel of character slots and an optional row of terrain nubbins from
 * pointer drags and taps, the controller's UI navigate axis and selection-change notifications.
 * Pointer handlers raycast through checkEventData into the shared theHit and then either shift the
 * children directly (drags) or start short lerps of the parent transform (taps, slews, snaps).
 * When a lerp ends, resetCarouselToHome returns the parent to its home position while keeping each
 * child where it is in the world, so the net offset ends up on the children. motionParent decides
 * which row moves, and Update handles stick scrolling, directional taps, drift, snapping and
 * deferred terrain changes.
 */
using UnityEngine;
using System.Collections.Generic;
using InControl;
using UnityEngine.EventSystems;

public class CarouselInputHandler : MonoBehaviour {
	public bool hasTerrainNubbins = true;

	/// <summary>
	/// Fraction of the visible world width at the far clip plane; Start turns this into
	/// dragThreshold.
	/// </summary>
	public float dragThresholdScreenPercentage;
	public float stopDriftVelocityScreenPercentage;
	public float snapTime;
	public float stickSensitivity;
	public float stickPowerCurve;
    public float arcadeStickSpeed;
    public float arcadeStickAcceleration;
    public float discreteSensitivity;
    public float maxDirectionTapTime;
    public float maxDirectionTapNeutralMagnitude;
    public float screenSpaceDragSpeed;

	public CarouselSelector selector;

	public Transform carouselSlotParent;
	public Transform terrainParent;
	private List<TerrainNubbin> nubbinList = new List<TerrainNubbin>();

	public Camera carouselCamera;
	public LayerMask inputMask;
	public AnimationCurve easeOutCurve;

	private bool touchIsDown = false;
	/// <summary>
	/// Ray length used by raycastScreenPoint, set in Start to the camera's far clip distance minus
	/// its near clip distance.
	/// </summary>
	private float raycastDistance;
	/// <summary>
	/// Total accumulated drag below this value makes a touch-up count as a tap. Example: a view
	/// width of 20 with a percentage of 0.05 gives 1.
	/// </summary>
	private float dragThreshold;
	/// <summary>
	/// Last horizontal shift per frame, from a drag or the stick. Update uses its sign to carry
	/// drift and stop it at the edges.
	/// </summary>
	private float dragInertia;
	private float stopDriftVelocity;
	private Vector3 carouselHomeLocalPosition;
	private Vector3 terrainHomeLocalPosition;
	private TerrainNubbin terrainHit;

	/// <summary>
	/// Counts running lerps started here. Update only forces a terrain sync while this is zero.
	/// </summary>
	private int numCoroutines;
	private Vector3 lastPoint = Vector3.zero;
	private Vector3 delta = Vector3.zero;
	private float totalDrag;
	private bool dragTerrain = false;
	private bool lastDragWasNubbins = false;
	/// <summary>
	/// Non-null while a slew of that row is running. resetCarouselToHome and Update check these
	/// handles to avoid fighting the lerp.
	/// </summary>
	private Coroutine carouselSlewRoutine;
	private Coroutine terrainSlewRoutine;
	private CharacterSelectionController selectionController;

	private string lastTerrain = string.Empty;
	private string thisTerrain = string.Empty;
	private string lastSelection = string.Empty;
	private bool needsChange = false;
	/// <summary>
	/// Update applies thisTerrain once this drops below zero, so a burst of changes only moves the
	/// terrain once.
	/// </summary>
	private float changeTerrainCountdown = 0.1f;
	private TerrainNubbin lastSelectedNubbin = null;

	//the rest of these are for supporting control methods
	private float lastNavX;
	/// <summary>
	/// Together with lastNavX, records the last two frames of stick X so Update can detect a
	/// release to exactly zero.
	/// </summary>
	private float secondLastNavX;
	private bool drifting;
	private float timeDrifting;
	private float lastStickNeutralTime, lastStickFullOutTime;

	private float timeNotInteracting = 0f;
	private bool showedFingerFirstTime = false;
	private bool isTapping;

	/// <summary>
	/// The view width is measured between the viewport's bottom-left and top-right corners at the
	/// far clip plane. Drag and drift thresholds therefore scale with what the camera shows.
	/// </summary>
	void Start(){
		raycastDistance = carouselCamera.farClipPlane - carouselCamera.nearClipPlane;
		carouselHomeLocalPosition = carouselSlotParent.localPosition;
		if(terrainParent != null) {
			terrainHomeLocalPosition = terrainParent.localPosition;
		}
		Vector3 leftEdge = carouselCamera.ViewportToWorldPoint(new Vector3(0, 0, carouselCamera.farClipPlane));
		Vector3 rightEdge = carouselCamera.ViewportToWorldPoint(new Vector3(1, 1, carouselCamera.farClipPlane));
		float viewWidth = rightEdge.x - leftEdge.x;
		dragThreshold = viewWidth * dragThresholdScreenPercentage;
		stopDriftVelocity = viewWidth * stopDriftVelocityScreenPercentage;

		NotificationServer.instance.addObserver(this.gameObject, "CharacterSelectionDidChangeNotification", selectionChanged);
	}

	/// <summary>
	/// Clears the touch and drag state and points every CarouselUIInputCapture under the menu,
	/// including inactive ones, back to this handler.
	/// </summary>
	public void reset() {
		MDebug.Log("[CAROUSEL] reset()");
		touchIsDown = false;
		dragTerrain = false;
		numCoroutines = 0;

		CarouselUIInputCapture[] captures = GameController.instance.menuController.GetComponentsInChildren<CarouselUIInputCapture>(true);
		for(int i = 0; i < captures.Length; i++) {
			captures[i].inputHandler = this;
		}
	}

	private Ray raycastRay;
	RaycastHit theHit;

	/// <summary>
	/// touchDown clears terrainHit, so the nubbin is read from theHit only afterwards. theHit holds
	/// the raycast result from checkEventData.
	/// </summary>
	public void touchDownNubbins(PointerEventData eventData) {
		if(!hasTerrainNubbins) {
			return;
		}
		if(!checkEventData(eventData)){
			return;
		}
		touchDown(eventData);
		terrainHit = theHit.transform.gameObject.GetComponent<TerrainNubbin>();
	}

	public void touchDownCharacters(PointerEventData eventData) {
		if(!checkEventData(eventData)){
			return;
		}
		touchDown(eventData);
	}

	/// <summary>
	/// Stopping all coroutines means their completion callbacks never run. The counter and both
	/// slew handles are therefore cleared by hand here, or resetCarouselToHome would keep returning
	/// early.
	/// </summary>
	private void touchDown(PointerEventData eventData){
		if(!checkEventData(eventData)){
			return;
		}
		terrainHit = null;
		dragTerrain = false;
		StopAllCoroutines();
		numCoroutines = 0;
		carouselSlewRoutine = null;
		terrainSlewRoutine = null;

		resetCarouselToHome(false);

		lastPoint = theHit.point;
		delta = Vector3.zero;
		totalDrag = 0;
		touchIsDown = true;
		timeDrifting = 0;
	}

	/// <summary>
	/// A short drag counts as a tap. A longer drag only snaps here if its last inertia is already
	/// below the drift threshold; otherwise Update lets it drift and snaps when the drift ends.
	/// </summary>
	public void touchUpNubbins(PointerEventData eventData){
		if(!hasTerrainNubbins) {
			return;
		}
		if(!touchIsDown){
			return;
		}
		touchIsDown = false;
		if(totalDrag < dragThreshold){
			handleTapNubbin();
		}else{
			if(Mathf.Abs(dragInertia) < stopDriftVelocity){
				snapNubbins();
			}
		}
	}

	private void snapNubbins(){
		shiftKidsToNearestNib(terrainParent);
		selectNewTerrain();
	}

	public void touchUpCharacters(PointerEventData eventData){
		dragTerrain = false;
		//ensure we're not spurious
		if(!touchIsDown){
			return;
		}
		touchIsDown = false;
		if(totalDrag < dragThreshold){
			handleTapCharacter();
		}else{
			if(Mathf.Abs(dragInertia) < stopDriftVelocity){
				shiftKidsToNearestNib(carouselSlotParent);
			}
		}
	}

	/// <summary>
	/// Sets up the deferred terrain move for Update and, 0.1 s later, tells the selection
	/// controller to jump to the tapped pack. The controller is looked up lazily.
	/// </summary>
	public void handleTapNubbin(){
		if(!hasTerrainNubbins) {
			return;
		}
		if(terrainHit != null) {
			thisTerrain = terrainHit.characterPackID;
			changeTerrainCountdown = 0.1f;
			needsChange = true;
			AnimationHelper.playAfterDelay(this, 0.1f, () => {
				if(selectionController == null) {
					selectionController = FindObjectOfType<CharacterSelectionController>();
				}
				selectionController.moveToBlock(terrainHit.characterPackID);
	        });
		}
	}

	/// <summary>
	/// Tapping a character slides the carousel parent so the tapped item, or its group, lands at
	/// local x 0. Example: an item at x 3 moves the parent from its x to x minus 3 over 0.2 s. A
	/// group already within 0.1 of center is rotated instead of slid.
	/// </summary>
	public void handleTapCharacter(){
		if(theHit.transform == null){
			return;
		}
		if(terrainHit != null){
			return;
		}
		Transform theParent = carouselSlotParent;
		Vector3 startPosition = theParent.localPosition;
		float xDiff = theHit.transform.localPosition.x;
		CarouselItemGroup parentGroup = theHit.transform.parent.GetComponent<CarouselItemGroup>();
		if(parentGroup){
			xDiff = theHit.transform.parent.localPosition.x;
			MDebug.Log("diff: " + xDiff);
			if(Mathf.Abs(xDiff) < 0.1f) {
				parentGroup.Rotate();
				return;
			}
		}
		Vector3 endPosition = theParent.localPosition;
		endPosition.x -= xDiff;

		numCoroutines += 1;
		AnimationHelper.lerpMe(this, 0.2f, (lerpValue) => {
			// same assumption about this transform's position being important somehow (it's true right now)
			theParent.localPosition = Vector3.Lerp(startPosition, endPosition, lerpValue);
		}, () => {
			numCoroutines -= 1;
			resetCarouselToHome(false);
		});
	}

	/// <summary>
	/// Converts a parent offset into child offsets. It stores each child's world position, puts the
	/// parent back home, then restores the children's world positions. It skips this while a slew
	/// of that row is running, so it does not jump a lerp that is still in progress.
	/// </summary>
	public void resetCarouselToHome(bool terrainNubbins) {
		Transform parentTransform = terrainNubbins ? terrainParent : carouselSlotParent;
		if(terrainNubbins) {
			if(terrainSlewRoutine != null) {
				return;
			}
		} else {
			if(carouselSlewRoutine != null) {
				return;
			}
		}
		List<Vector3> kidPositions = new List<Vector3>();
		for(int i = 0; i < parentTransform.childCount; i++) {
			kidPositions.Add(parentTransform.GetChild(i).position);
		}
		parentTransform.localPosition = terrainNubbins ? terrainHomeLocalPosition : carouselHomeLocalPosition;
		// restore their world-space position so below functions can shift horizontally
		for(int i = 0; i < parentTransform.childCount; i++) {
			parentTransform.GetChild(i).position = kidPositions[i];
		}
	}

	/// <summary>
	/// Builds the nubbin list lazily from terrainParent's children and logs and skips any child
	/// without a TerrainNubbin. The list is only rebuilt while it is still empty.
	/// </summary>
	public List<TerrainNubbin> allNubbins() {
		if(!hasTerrainNubbins) {
			return new List<TerrainNubbin>();
		}
		if(nubbinList.Count == 0) {
			for(int i = 0; i < terrainParent.childCount; i++) {
				TerrainNubbin gotComponent = terrainParent.GetChild(i).GetComponent<TerrainNubbin>();
				if(gotComponent == null) {
					MDebug.LogError(string.Format("[CarouselInputHandler] Failed to get TerrainNubbin component on GameObject named '{0}'", terrainParent.GetChild(i).name), terrainParent.GetChild(i).gameObject);
				} else {
					nubbinList.Add(gotComponent);
				}
			}
		}
		return nubbinList;
	}

	/// <summary>
	/// Pops the matching nubbin and squishes the rest. Passing null squishes them all.
	/// </summary>
	private void squishNubbins(TerrainNubbin nubbinToPop){
		if(!hasTerrainNubbins) {
			return;
		}
		List<TerrainNubbin> myNubbins = allNubbins();
		for(int i = 0; i < myNubbins.Count; i++){
			if(myNubbins[i] == nubbinToPop){
				myNubbins[i].pop();
			}else{
				myNubbins[i].squish();
			}
		}
	}

	/// <summary>
	/// dragTerrain is still false on the first drag event of a terrain drag, so the nubbins are
	/// squished once. Setting it afterwards makes motionParent return terrainParent.
	/// </summary>
	public void handleDragNubbins(PointerEventData eventData){
		if(!hasTerrainNubbins) {
			return;
		}
		if(!checkEventData(eventData)){
			return;
		}
		if(!lastDragWasNubbins){
			MDebug.Log("[CAROUSEL] Switched to dragging NUBBINS");
		}
		lastDragWasNubbins = true;
		if(!dragTerrain){
			// on first pass, update nubbins to use clean sprites and save one iteration of updates in allNubbins
			squishNubbins(null);
		}
		dragTerrain = true;
		handleDrag(eventData, null);
	}

	public void handleDragCharacters(PointerEventData eventData){
		if(!checkEventData(eventData)){
			return;
		}
		if(lastDragWasNubbins){
			MDebug.Log("[CAROUSEL] Switched to dragging CHARACTERS");
		}
		lastDragWasNubbins = false;
		dragTerrain = false;
		handleDrag(eventData, null);
	}

	/// <summary>
	/// The world-space hit delta is computed, but its x is then replaced by the pointer's pixel
	/// delta scaled by screen height. Example: 30 px with screenSpaceDragSpeed 10 on a 1080 px
	/// screen gives about 0.28. This value moves the children, feeds dragInertia and adds to
	/// totalDrag.
	/// </summary>
	private void handleDrag(PointerEventData eventData, Transform carouselParent){
		if(!checkEventData(eventData)){
			return;
		}
		delta = theHit.point - lastPoint;

        delta.x = eventData.delta.x * (screenSpaceDragSpeed / Screen.height);

        shiftKids(delta.x, null);
		dragInertia = delta.x;
		totalDrag += Mathf.Abs(delta.x);
		delta.y = 0;
		delta.z = 0;
		lastPoint = theHit.point;
	}

	/// <summary>
	/// A null parent slews the carousel. The terrain track is used only when parent is
	/// terrainParent. Any earlier slew on the same track is stopped, and the new coroutine is
	/// stored so resetCarouselToHome waits for it.
	/// </summary>
	public void slewToKid(GameObject kid, Transform parent = null){
		selector.select(null);
		Transform theParent = carouselSlotParent;
		if(parent != null){
			theParent = parent;
		}
		bool forTerrain = parent == terrainParent;
		resetCarouselToHome(forTerrain);
		Vector3 startPosition = theParent.localPosition;
		float xDiff = kid.transform.localPosition.x;
		CarouselItemGroup parentGroup = kid.transform.GetComponentInParent<CarouselItemGroup>();
		if(parentGroup){
			xDiff = parentGroup.transform.localPosition.x;
		}
		Vector3 endPosition = theParent.localPosition;
		endPosition.x -= xDiff;

		if(forTerrain) {
			if(terrainSlewRoutine != null) {
				StopCoroutine(terrainSlewRoutine);
			}
		} else {
			if(carouselSlewRoutine != null) {
				StopCoroutine(carouselSlewRoutine);
			}
		}
		numCoroutines += 1;
		Coroutine innerSlewRoutine = AnimationHelper.lerpMe(this, 0.2f, (lerpValue) => {
			//I'm blatantly assuming this transform is the position I want to move... don't lose this!!!
			theParent.localPosition = Vector3.Lerp(startPosition, endPosition, lerpValue);
		}, () => {
			// The handle must be cleared before resetCarouselToHome, otherwise that call would see
			// a running slew and return without folding the offset into the children.
			if(forTerrain) {
				terrainSlewRoutine = null;
			} else {
				carouselSlewRoutine = null;
			}
			theParent.localPosition = endPosition;
			resetCarouselToHome(forTerrain);
			numCoroutines -= 1;
		});
		if(forTerrain) {
			terrainSlewRoutine = innerSlewRoutine;
		} else {
			carouselSlewRoutine = innerSlewRoutine;
		}
	}

	/// <summary>
	/// Holds the slot a group is rotating to. It is set in snapToKid and cleared 0.5 s later.
	/// </summary>
	public static CarouselItemSlot selectLock = null;

	// return bool if nonzero change
	// used to only snap to buttons on slide trigger release if we actually put SOMETHING in as input (there was some jank touch-and-release behavior before)
	public bool slewByItemCount(int items, Transform parent){
		// find nearest kid to current position
		int curKid = -1;
		// Stores the signed x of the closest child and compares by absolute value. Example:
		// children at -2, 0.3 and 4 make index 1 current, and items = 1 then targets index 2. The
		// call returns false when there are no children or the target is out of range.
		float closestXMin = 10000f;

		for(int i = 0; i < parent.childCount; i++){
			float xDiff = parent.GetChild(i).localPosition.x;
			if(Mathf.Abs(xDiff) < Mathf.Abs(closestXMin)){
				closestXMin = xDiff;
				curKid = i;
			}
		}

		if(curKid == -1) {
			return false;
		}

		int nextKid = curKid + items;
		if(nextKid < 0 || nextKid >= parent.childCount){
			return false;
		}

		slewToKid(parent.GetChild(nextKid).gameObject, parent);
		return true;
	}

	/// <summary>
	/// Walks up the parent chain and includes child itself, so a transform counts as its own
	/// ancestor.
	/// </summary>
	private bool isAncestor(Transform child, Transform checkTransform){
		Transform temp = child;
		while(temp != null){
			if(temp == checkTransform){
				return true;
			}
			temp = temp.parent;
		}
		return false;
	}


	/// <summary>
	/// Moves the children at once, with no lerp. For a grouped item it uses the offset of the kid's
	/// direct parent and rotates the group to that slot. If the kid is under both roots,
	/// terrainParent wins because it is checked second. If it is under neither, shiftKids falls
	/// back to motionParent.
	/// </summary>
	public void snapToKid(GameObject kid){
		selector.select(null);
		float xDiff = kid.transform.localPosition.x;

		// there's an unstated assumption that move item groups can only move items within that group
		CarouselItemGroup parentGroup = kid.GetComponentInParent<CarouselItemGroup>();
		if(parentGroup){
			xDiff = kid.transform.parent.localPosition.x;
			CarouselItemSlot itemSlot = kid.GetComponent<CarouselItemSlot>();
			selectLock = itemSlot;
			parentGroup.RotateToSlot(itemSlot);
			AnimationHelper.playAfterDelay(Ellavex.SingletonMonobehaviour<AnimationHelper>.Instance, 0.5f, () => {
				selectLock = null;
			});
		}
		Transform theParent = null;
		//hack for pilot doesn't exist terrain
		if(isAncestor(kid.transform, carouselSlotParent)){
			theParent = carouselSlotParent;
		}
		if(isAncestor(kid.transform, terrainParent)){
			theParent = terrainParent;
		}
		shiftKids(-1f*xDiff, theParent);
	}

	/// <summary>
	/// Distances are measured against carouselSlotParent's world x even for the terrain row.
	/// Example: the nearest child sits 1.5 right of that center, so the parent lerps 1.5 left over
	/// 0.1 s with ease-in, and then the offset is folded into the children.
	/// </summary>
	private void shiftKidsToNearestNib(Transform theParent){
		if(theParent == null){
			theParent = motionParent();
		}
		float smallestCurrentXDifference = 10000;
		float carouselCenterX = carouselSlotParent.position.x;
		for(int i = 0; i < theParent.childCount; i++){
			float xPosition = theParent.GetChild(i).position.x;
			float xDiff = xPosition - carouselCenterX;
			if(Mathf.Abs(xDiff) < Mathf.Abs(smallestCurrentXDifference)){
				smallestCurrentXDifference = xDiff;
			}
		}
		Vector3 startPosition = theParent.localPosition;
		Vector3 endPosition = startPosition + Vector3.left * smallestCurrentXDifference;
		numCoroutines += 1;
		AnimationHelper.lerpMe(this, 0.1f, (lerpValue) => {
			//I'm still assuming this transform is what moves the carousel
			theParent.localPosition = Vector3.Lerp(startPosition, endPosition, lerpValue);
		}, () => {
			resetCarouselToHome(theParent == terrainParent);
			numCoroutines -= 1;
		}, Ellavex.SingletonMonobehaviour<AnimationHelper>.Instance.easeIn);
	}

	/// <summary>
	/// Repeats of the same characterID are ignored. For terrain rows, only the countdown is armed
	/// here, so Update performs the actual move.
	/// </summary>
	public void selectionChanged(object note) {
		CarouselItemSlot note2 = note as CarouselItemSlot;

		if(lastSelection == note2.headMeta.characterID) {
			return;
		}
		lastSelection = note2.headMeta.characterID;

		if(hasTerrainNubbins && terrainParent == null) {
			MDebug.LogError("[CarouselInputHandler] GameObject named '' has hasTerrainNubbins set to true but terrainParent is null. FIX ME!", gameObject);
		} else if(hasTerrainNubbins && terrainParent != null) {
			thisTerrain = note2.headMeta.characterBlock.ToLower();
			changeTerrainCountdown = 0.1f;
			needsChange = true;
		}
	}

	#region TERRAIN
	Dictionary<string, TerrainNubbin> nubbinMap = new Dictionary<string, TerrainNubbin>();
	/// <summary>
	/// IDs are compared in lowercase. The same terrain is skipped unless forceMove is set. The map
	/// is filled lazily, and when two nubbins share a pack ID the later child wins. lastTerrain is
	/// updated even when the ID is missing from the map.
	/// </summary>
	private void moveTerrainToSelection(string terrainID, bool forceMove = false) {
		if(string.IsNullOrEmpty(terrainID)) {
			MDebug.LogError("[CarouselInputHandler] moveTerrainToSelection was passed a null or empty terrainID", gameObject);
			return;
		}

		string thisTerrainLower = terrainID.ToLower();

		if(lastTerrain == thisTerrainLower && !forceMove) {
			return;
		}
		if(nubbinMap.Count == 0) {
			for(int i = 0; i < terrainParent.childCount; i++) {
				TerrainNubbin gotComponent = terrainParent.GetChild(i).GetComponent<TerrainNubbin>();
				if(gotComponent == null) {
					MDebug.LogError(string.Format("[CarouselInputHandler] Failed to get TerrainNubbin component on GameObject named '{0}'", terrainParent.GetChild(i).name), terrainParent.GetChild(i).gameObject);
					continue;
				}
				nubbinMap[gotComponent.characterPackID.ToLower()] = gotComponent;
			}
		}
		if(nubbinMap.ContainsKey(thisTerrainLower)) {
			slewToKid(nubbinMap[thisTerrainLower].gameObject, terrainParent);
			squishNubbins(nubbinMap[thisTerrainLower]);
		} else {
			MDebug.LogError(string.Format("[CarouselInputHandler] Terrain ID '{0}' is not in the nubbinMap", thisTerrainLower), gameObject);
		}
		lastTerrain = thisTerrainLower;
	}
	#endregion

	/// <summary>
	/// Picks the nubbin nearest this component's own world x. Nothing happens if it is the same
	/// nubbin as last time or the child has no TerrainNubbin.
	/// </summary>
	private void selectNewTerrain(){
		if(!hasTerrainNubbins) {
			return;
		}
		//this will assume that we've put the transition in a good spot...
		GameObject closestKid = closestToCenter(terrainParent);
		if(selectionController == null) {
			selectionController = FindObjectOfType<CharacterSelectionController>();
		}
		TerrainNubbin closestNubbin = closestKid.GetComponent<TerrainNubbin>();
		if(closestNubbin == lastSelectedNubbin){
			return;
		}
		if(closestNubbin != null){
			selectionController.moveToBlock(closestNubbin.characterPackID);
			closestNubbin.pop();
			lastSelectedNubbin = closestNubbin;
		}
	}

	/// <summary>
	/// Needs at least one child. Ties keep the earlier child because the comparison is strict.
	/// </summary>
	public GameObject closestToCenter(Transform parent){
		//initalize to kid 0
		Transform closestKid = parent.GetChild(0);
		//I am assuming that the root transform's position is what is of import... maybe this can differ between carousels
		float smallestDifference = Mathf.Abs(parent.GetChild(0).position.x - transform.position.x);
		//we starterd with kid 0
		for(int i = 1 ; i < parent.childCount; i++){
			float tryDifference = Mathf.Abs(parent.GetChild(i).position.x - transform.position.x);
			if(tryDifference < smallestDifference){
				closestKid = parent.GetChild(i);
				smallestDifference = tryDifference;
			}
		}
		return closestKid.gameObject;
	}

	/// <summary>
	/// Moves only the children's local x; the parent transform itself is not moved.
	/// </summary>
	private void shiftKids(float xDist, Transform theParent = null){
		if(!theParent){
			theParent = motionParent();
		}
		for(int i = 0; i < theParent.childCount; i++){
			Vector3 position = theParent.GetChild(i).localPosition;
			position.x += xDist;
			theParent.GetChild(i).localPosition = position;
		}
	}

	/// <summary>
	/// The terrain row moves when it was touched, is being dragged or has nav focus, but carousel
	/// nav focus always overrides and selects the carousel.
	/// </summary>
	private Transform motionParent(){
		if(terrainHit != null || dragTerrain || VendingButtonController.terrainNavSelected) {
			if(!VendingButtonController.carouselNavSelected){
				return terrainParent;
			}
		}
		return carouselSlotParent;
	}

	public void Update(){
		timeNotInteracting += Time.deltaTime;
		if(needsChange) {
			// The check runs before the decrement, so the move happens on the first frame after
			// the countdown has fallen below zero.
			if(changeTerrainCountdown < 0f) {
				moveTerrainToSelection(thisTerrain);
				needsChange = false;
			}
			changeTerrainCountdown -= Time.deltaTime;
		}

		Transform transformToMove = motionParent();
		bool wasTap = false;
		float xPosition = SingletonMono<ControllerSupportManager>.instance.PlayerActions.UINavigate.X;

		// The time of the stick's last full deflection is used to tell a quick flick from a hold.
		if(Mathf.Abs(xPosition) >= 1) {
			lastStickFullOutTime = Time.time;
		}

		// A directional tap is a return to neutral after a full push, within maxDirectionTapTime
		// of the previous neutral frame. Example: neutral at 1.0 s, full at 1.1 s, neutral at 1.2
		// s gives 0.2, which is under 0.3, so the row slews one item in the direction of lastNavX.
		if(Mathf.Abs(xPosition)<0.2f){
			if(SingletonMono<ControllerSupportManager>.instance.lastUINavWasDiscrete &&
				lastStickFullOutTime > lastStickNeutralTime && (Time.time - lastStickNeutralTime < maxDirectionTapTime)){
				if(VendingButtonController.carouselNavSelected ||
					VendingButtonController.terrainNavSelected) {
					wasTap = slewByItemCount((int)(Mathf.Sign(lastNavX)), transformToMove);
				}
			}

			lastStickNeutralTime = Time.time;
		}

		bool allowDrift = SingletonMono<ControllerSupportManager>.instance.LastInputType != ControllerSupportManager.InputType.MouseOrTouch;
		float allowedSensitivity = stickSensitivity;
		Coroutine slewCoroutine = transformToMove == carouselSlotParent ? carouselSlewRoutine : terrainSlewRoutine;
		bool isSlewing = slewCoroutine != null;
		// In discrete mode, speed grows linearly with time since the stick left neutral. Example:
		// speed 2 and acceleration 4 held for 0.5 s gives 4.
		if(SingletonMono<ControllerSupportManager>.instance.discreteUINav)
			allowedSensitivity = arcadeStickSpeed + arcadeStickAcceleration * (Time.time - lastStickNeutralTime);

		//inertial behavior:
		if(!isSlewing) {
			if(Mathf.Abs(xPosition)>0 && !wasTap &&
				(VendingButtonController.carouselNavSelected ||
				VendingButtonController.terrainNavSelected)){
				// The power curve shapes magnitude, and Sign keeps the sign.
				xPosition = Mathf.Pow(Mathf.Abs(xPosition), stickPowerCurve) * Mathf.Sign(xPosition);
				// The value is negated so that pushing right shifts the children left. The curve
				// only reshapes magnitude; for example, -0.5 with a curve of 2 becomes -0.25.
				dragInertia = -xPosition * allowedSensitivity * Time.deltaTime;
				shiftKids(dragInertia);
			}else if(!touchIsDown && Mathf.Abs(dragInertia) > 0 && allowDrift){
				drifting = true;
			}else if(!touchIsDown && Mathf.Abs(dragInertia) >= stopDriftVelocity){
				// Inertia is scaled each frame by the ease curve at a time clamped to 0..1. It is
				// zeroed if the first child is already right of the row's origin or the last child
				// is left of it.
				timeDrifting = Mathf.Clamp01(timeDrifting + Time.deltaTime);
				dragInertia = dragInertia * easeOutCurve.Evaluate(timeDrifting);
				
				// you can not scroll past either edge of the screen.
				if ( dragInertia > 0 )
				{
					if(transformToMove.GetChild(0).position.x > transformToMove.position.x)
					{
						dragInertia = 0;
					}
				}
				
				if ( dragInertia < 0 )
				{
					if(transformToMove.GetChild(transformToMove.childCount - 1).position.x < transformToMove.position.x)
					{
						dragInertia = 0;
					}
				}
				
				shiftKids(dragInertia);
				drifting = true;
				// The early return keeps the snap and the terrain sync below from running while
				// the drift is still above the threshold.
				return;
			}else if(xPosition == lastNavX && lastNavX == 0 && secondLastNavX != 0 && VendingButtonController.terrainNavSelected) {
				snapNubbins();
			}
		}

		secondLastNavX = lastNavX;
		lastNavX = xPosition;
		// When a drift ends, the row snaps to the nearest child, and a terrain drag also selects
		// the new terrain.
		if(!touchIsDown && drifting && !isSlewing){
			shiftKidsToNearestNib(null);
			if(dragTerrain){
				selectNewTerrain();
			}
			dragInertia = 0;
			drifting = false;
			timeDrifting = 0;
		}
		// When idle, the terrain is forced to match the selected item's block. The comparison uses
		// signed dragInertia.
		if(hasTerrainNubbins && !touchIsDown && !drifting && dragInertia < stopDriftVelocity && numCoroutines == 0 && !TerrainNubbin.popped && selector.selected){
			CarouselItemSlot item = selector.selected.GetComponent<CarouselItemSlot>();
			if(item && !string.IsNullOrEmpty(item.headMeta.characterBlock)){
				moveTerrainToSelection(item.headMeta.characterBlock, true);
			}
		}

		if(selector.selectedGroup && SingletonMono<ControllerSupportManager>.instance.PlayerActions.UISpecial.WasPressed){
			selector.selectedGroup.Rotate();
		}

		// this is the hack to unlock the hidden pilot from the UI.
		if(Application.isEditor &&
			Input.GetKeyDown(KeyCode.U) &&
			selector.selected)
		{
			CarouselItemGroup parentGroup = selector.selected.GetComponentInParent<CarouselItemGroup>();
			string itemID = parentGroup.baseItemID + "_gold";
			// tell the marketplace (WARNING - THIS WILL LEAVE SERVER DATA OUT OF SYNC. Only use this cheat for testing purposes. )
			EconomyController.unlockItem(itemID);
		}

		// A new random threshold is drawn every frame. The hint panel first appears after 3 s
		// without input, and afterwards once idle time passes that threshold, while no hint is
		// already showing.
		float randomFingerTime = Random.Range(5f, 10f);

		if(hasTerrainNubbins) { // NEVER for pilot mode
			if(timeNotInteracting > 3 && !showedFingerFirstTime) {
				showedFingerFirstTime  = true;
				GameController.instance.menuController.showPanelWithName("TapGoldPilot", 0);
				isTapping = true;
			} else if(timeNotInteracting > randomFingerTime && !isTapping) {
				GameController.instance.menuController.showPanelWithName("TapGoldPilot", 0);
				isTapping = true;
			}
		}
	}

	/// <summary>
	/// Every pointer handler calls this, so any pointer event resets the idle timer and hides the
	/// hint, even if the raycast misses.
	/// </summary>
	public bool checkEventData(PointerEventData eventData) {
		timeNotInteracting = 0f;
		GameController.instance.menuController.hidePanelWithName("TapGoldPilot");
		isTapping = false;
		return raycastScreenPoint(eventData.position);
	}

	/// <summary>
	/// Stores the hit in theHit for the calling handler. Only layers in inputMask within
	/// raycastDistance are tested.
	/// </summary>
	public bool raycastScreenPoint(Vector2 thePoint) {
		raycastRay = carouselCamera.ScreenPointToRay(thePoint);
		return Physics.Raycast(raycastRay, out theHit, raycastDistance, inputMask);
	}
}
