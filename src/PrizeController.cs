/*
 * Runs a claw prize machine scene. Two instances register themselves statically in Awake, chosen
 * by isGoldenTicketMachine, and PrizeMachineChoice moves between them. A visit starts in
 * showPrizes, which points the tap controller at purchaseMysteryBoxPressed. A paid purchase calls
 * pickAndUnlock, which sweeps the claw through moveLeftAndRight and slew until a tap, or the
 * sweeps running out, calls activateClawDownMovement. grabPrize then lowers and raises the claw,
 * showMysteryBoxExplode grows the box, and unlockStep3 and unlockStep4 fire particles, post unlock
 * notifications and pay duplicate rewards. processingPurchase and clawIsActivated stop these
 * delayed steps from being started twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PrizeController : MonoBehaviour
{
	/// <summary>
	/// Each of these is set by Awake from the isGoldenTicketMachine flag. If two instances share a
	/// flag, the later Awake replaces the earlier one.
	/// </summary>
	public static PrizeController coinMachine = null;
	public static PrizeController goldenTicketMachine;

	public bool isGoldenTicketMachine;

	public Camera prizeCamera;
	public GameObject prizeContainer;
	public GameObject boxesContainer;

	public BackgroundTileAnimator background;

	public LayerMask playerInputMask;

	public PartyParticles confettiCloudExplosion;
	public List<PartyParticles> partyExplosions = new List<PartyParticles>();
	/// <summary>
	/// Cycles through partyExplosions. startExplosionParticles wraps it back to 0 before use.
	/// </summary>
	public int partyBombIndex;

	public ModelSwapAnimation clawAnimator;
	public ModelSwapAnimation buttonAnimator;

	public Text mysteryBoxPurchasePrice;
	public Text choicePurchasePrice;

	public Button choiceButton;

	public GameObject claw;
	/// <summary>
	/// Local x of the claw's left and right stops. With 0.04, left is -0.04 and right is 0.04, and
	/// both keep clawMax's y and z.
	/// </summary>
	public float clawXOffset = 0.04f;
	/// <summary>
	/// clawMax is the raised rest pose and clawMin the lowered pose. The sweep and grab code
	/// replaces only their x.
	/// </summary>
	public Vector3 clawMax;
	public Vector3 clawMin;

	public GameObject boxHolder;
	public Transform boxResetPosition;
	public Transform boxExplosionPosition;

	public Transform machineChoicePosition;
	/// <summary>
	/// Both are captured in Awake, before WaitForChoice or StopWaiting move choiceMoveTransform.
	/// machineReset also puts machineScaler back at displayPosition.
	/// </summary>
	Vector3 choicePosition;
	Vector3 displayPosition;

	public float choiceMovementDuration;
	public Transform choiceMoveTransform;
	public Transform machineScaler;
	public float machineResetScale;
	public float machineExplosionScale;

	public BoxCollider pickedCollider;

	public SoundEventType moveSoundEvent;
	public SoundEventType moveDownSoundEvent;
	public SoundEventType clickSoundEvent;
	public SoundEventType rattleSoundEvent;
	public SoundEventType activateSoundEvent;
	public SoundEventType boxGrabSoundEvent;
	public SoundEventType boxExpandSoundEvent;
	public SoundEventType boxEplodeSoundEvent;

	public CoinReturnTapController coinReturn;
	public PrizeMachineTapController tapControl;

	public NotEnoughCurrencyPanel currencyErrorPanel;
	public RawImage coinExplodeOverlay;

	/// <summary>
	/// Set once a purchase is charged and cleared only in unlockStep4. While it is set, further
	/// purchase taps only switch to shake mode and return.
	/// </summary>
	bool processingPurchase;
	/// <summary>
	/// Set when the claw starts down. Cleared by showPrizes, showPrizesForAutoPick,
	/// showAndUnlockMysteryBox and pickAndUnlock. Any pending sweep step checks it and returns.
	/// </summary>
	bool clawIsActivated;
	/// <summary>
	/// moveLeftAndRight sets this to 3 before each use. Each slew call takes one off: 2 and 1 start
	/// another sweep, and 0 drops the claw.
	/// </summary>
	int slewCount = 2;
	
	internal bool unlockUnique;
	
	/// <summary>
	/// Set by showForPurchaseFromVendingList, AutoPick and PrizeMachineChoice.ShowPrizeMachine.
	/// Nothing in this class clears it.
	/// </summary>
	public static bool visitedPrizesFromCarousel;

	/// <summary>
	/// Registers the instance and stores the display and choice positions. These are read later to
	/// move the machine between its two layouts.
	/// </summary>
	public void Awake()
	{
		if (isGoldenTicketMachine) {
			goldenTicketMachine = this;
		} else {
			coinMachine = this;
		}

		displayPosition = this.transform.position;
		choicePosition = machineChoicePosition.position;
	}

	/// <summary>
	/// Start runs after every Awake, so the machine stays hidden until one of the show methods
	/// turns the camera and containers back on.
	/// </summary>
	public void Start()
	{
		prizeCamera.enabled = false;
		boxesContainer.SetActive(false);
		prizeContainer.SetActive(false);
	}

	/// <summary>
	/// Puts the machine at choicePosition with an idle claw animation. A click then goes to
	/// PrizeMachineChoice.ChooseMachine instead of buying, because shakeOnTap is false and
	/// tapAction is replaced.
	/// </summary>
	public void WaitForChoice()
	{
		MDebug.Log("[PRIZES] Waiting for choice... (" + name + ")");

		boxReset();

		machineReset();
		choiceMoveTransform.position = choicePosition;

		prizeContainer.SetActive(true);

		MDebug.Log (this.name + " setting tap action to ChooseMachine()");
		tapControl.gameObject.SetActive(true);
		tapControl.tapAction = () => {
			SingletonMono<PrizeMachineChoice>.instance.ChooseMachine(this);
		};
		tapControl.shakeOnTap = false;

		boxesContainer.SetActive(true);
		// DontRequireReceiver lets children without a resetTransform method be skipped without an
		// error.
		boxesContainer.BroadcastMessage("resetTransform", SendMessageOptions.DontRequireReceiver);

		claw.transform.localPosition = clawMax;

		clawAnimator.startAnimation();

		buttonAnimator.stopAnimation();
		buttonAnimator.moveToFrame(0);
	}

	/// <summary>
	/// Returns the machine to the display spot and clears taps. It does not hide the camera or
	/// background; hidePrizes does that.
	/// </summary>
	public void StopWaiting()
	{
		MDebug.Log("[PRIZES] Stop waiting... (" + name + ")");

		choiceMoveTransform.position = displayPosition;
		prizeContainer.SetActive(false);
		tapControl.tapAction = null;
	}

	/// <summary>
	/// Lerps from choicePosition to displayPosition over choiceMovementDuration with ease-out, then
	/// calls completionAction. PrizeMachineChoice passes AutoPick, so buying starts only after the
	/// move ends.
	/// </summary>
	public void MoveToNormalPosition(System.Action completionAction = null)
	{
		MDebug.Log("[PRIZES] Moving to normal position... (" + name + ")");

		AnimationHelper.lerpMe(this, choiceMovementDuration, (float t) => {
			choiceMoveTransform.position = Vector3.Lerp(choicePosition, displayPosition, t);
		}, completionAction, AnimationHelper.Instance.easeOut);
	}

	/// <summary>
	/// Editor preview. Unlike showInEditor, it leaves the claw animation frame as it is.
	/// </summary>
	public void showMysteryBoxInEditor()
	{
		prizeContainer.SetActive(true);
		boxesContainer.SetActive(true);

		prizeCamera.enabled = true;
		background.gameObject.SetActive(true);
		background.placeAndSize();

		reset();
	}

	public void showInEditor()
	{
		prizeContainer.SetActive(true);
		boxesContainer.SetActive(true);

		prizeCamera.enabled = true;
		background.gameObject.SetActive(true);
		background.placeAndSize();

		clawAnimator.moveToFrame(0);
		reset();
	}

	public void hideInEditor()
	{
		prizeCamera.enabled = false;

		prizeContainer.SetActive(false);
		boxesContainer.SetActive(false);
		background.gameObject.SetActive(false);
	}

	/// <summary>
	/// With shakeOnTap on and no tapAction, taps on the machine only bounce it until a show method
	/// rearms them.
	/// </summary>
	public void hidePrizes()
	{
		MDebug.Log("[PRIZES] Hiding... (" + name + ")");

		tapControl.tapAction = null;
		tapControl.shakeOnTap = true;

		prizeCamera.enabled = false;
		boxesContainer.SetActive(false);

		prizeContainer.SetActive(false);
		background.gameObject.SetActive(false);

		GameController.instance.hidePanelWithName("PrizeChoiceButtons");
	}

	/// <summary>
	/// For example, with clawXOffset 0.04 this places the claw at clawMax with x set to -0.04.
	/// </summary>
	public void moveToLeftSide()
	{
		Vector3 moveVector = clawMax;
		moveVector.x = -clawXOffset;
		claw.transform.localPosition = moveVector;
	}

	public void moveToCenter()
	{
		Vector3 moveVector = clawMax;
		claw.transform.localPosition = moveVector;
	}

	public void moveToRightSide()
	{
		Vector3 moveVector = clawMax;
		moveVector.x = clawXOffset;
		claw.transform.localPosition = moveVector;
	}

	public void moveToDownCenter()
	{
		Vector3 moveVector = clawMin;
		claw.transform.localPosition = moveVector;
	}

	/// <summary>
	/// Returns at once if a tap already dropped the claw during the 0.5 second Invoke delay.
	/// Random.value above 0.5 sends the first move left, otherwise right.
	/// </summary>
	public void moveLeftAndRight()
	{
		if (clawIsActivated)
		{
			return;
		}

		Vector3 startPosition = clawMax;
		Vector3 endPosition = clawMax;

		float endX = clawXOffset;
		if (Random.value > 0.5f) {
			endX = -clawXOffset;
		}
		endPosition.x = endX;

		clickClaw();
		slewCount = 3;

		SoundController.playSoundEvent(moveSoundEvent);

		// After a one second ease-in move, waits 0.25 seconds and starts the back-and-forth slew
		// from the side it reached.
		AnimationHelper.lerpMe(this, 1.0f, AnimationHelper.Instance.easeIn, (float lerpValue) => {
			claw.transform.localPosition = Vector3.Lerp(startPosition, endPosition, lerpValue);	
		}, () => {
			AnimationHelper.playAfterDelay(this, 0.25f, () => {
				slew(endX, -endX);
			});
		});
	}

	/// <summary>
	/// Each call reverses the sweep. Traced from moveLeftAndRight: the claw goes centre to side A,
	/// then A to B, then B to A, and the third call drops it at A. That gives two full sweeps after
	/// the first move.
	/// </summary>
	void slew(float startX, float endX)
	{
		if (clawIsActivated)
		{
			return;
		}

		slewCount--;

		clickClaw();

		Vector3 startPosition = clawMax;
		Vector3 endPosition = clawMax;
		startPosition.x = startX;
		endPosition.x = endX;

		// The claw is still at startX here, so grabPrize, which keeps the claw's current x, lowers
		// it on that side.
		if (slewCount <= 0) {
			activateClawDownMovement();
			return;
		}

		SoundController.playSoundEvent(moveSoundEvent);

		AnimationHelper.lerpMe(this, 1.0f, AnimationHelper.Instance.easeIn, (float lerpValue) => {
			claw.transform.localPosition = Vector3.Lerp(startPosition, endPosition, lerpValue);	
		}, () => {
			AnimationHelper.playAfterDelay(this, 0.25f, () => {
				slew(endX, startX);
			});
		});
	}

	/// <summary>
	/// Shows the claw's frame 1 with a click, then after 0.4 seconds clicks again and returns it to
	/// frame 0.
	/// </summary>
	void clickClaw()
	{
		clawAnimator.moveToFrame(1);
		SoundController.playSoundEvent(clickSoundEvent);

		AnimationHelper.playAfterDelay(this, 0.4f, () => {
			SoundController.playSoundEvent(clickSoundEvent);
			clawAnimator.moveToFrame(0);
		});
	}

	/// <summary>
	/// StopAllCoroutines halts coroutines on this component. It does not cancel a pending Invoke of
	/// moveLeftAndRight, which is instead stopped by the clawIsActivated check. clickClaw runs
	/// after the stop, so its delayed second click survives.
	/// </summary>
	public void activateClawDownMovement()
	{
		if (clawIsActivated) {
			return;
		}

		clawIsActivated = true;
		StopAllCoroutines();

		clickClaw();
		tapControl.shakeOnTap = true;
		grabPrize();
	}

	/// <summary>
	/// Lowers the claw for one second at its current x and shows the held box. After 0.25 seconds
	/// it raises the claw for one second back to clawMax, so x also returns to clawMax's x. Another
	/// 0.25 seconds later the box explodes, about 2.5 seconds in all.
	/// </summary>
	public void grabPrize()
	{
		pickedCollider.enabled = true;

		SoundController.playSoundEvent(moveDownSoundEvent);

		Vector3 startPosition = clawMax;
		Vector3 endPosition = clawMin;

		startPosition.x = claw.transform.localPosition.x;
		endPosition.x = startPosition.x;

		AnimationHelper.lerpMe(this, 1f,(float lerpValue) => {
			claw.transform.localPosition = Vector3.Lerp(startPosition, endPosition, lerpValue);	
		}, () => {
			clawAnimator.stopAnimation();
			clawAnimator.moveToFrame(0);
			boxReset();
			boxHolder.SetActive(true);
			AnimationHelper.playAfterDelay(this, 0.25f, () => {
				AnimationHelper.lerpMe(this, 1f, (float lerpValue) => {
					claw.transform.localPosition = Vector3.Lerp(endPosition, clawMax, lerpValue);	
				}, () => {
					AnimationHelper.playAfterDelay(this, 0.25f, () => {
						showMysteryBoxExplode();
					});
				});
			});
		});
	}

	/// <summary>
	/// Restores machine scale and position and the box pose, and hides the box. showPrizes calls
	/// this last so nothing from a previous grab stays visible.
	/// </summary>
	public void reset()
	{
		machineReset();
		boxReset();
		boxHolder.SetActive(false);
	}

	public void machineReset()
	{
		machineScaler.localScale = Vector3.one * machineResetScale;
		machineScaler.position = displayPosition;
	}

	public void machineToEnd()
	{
		machineScaler.localScale = Vector3.one * machineExplosionScale;
	}

	public void boxReset()
	{
		boxHolder.transform.position = boxResetPosition.position;
		boxHolder.transform.localScale = boxResetPosition.localScale;
	}

	public void boxToEnd()
	{
		boxHolder.transform.position = boxExplosionPosition.position;
		boxHolder.transform.localScale = boxExplosionPosition.localScale;
	}

	/// <summary>
	/// Hides the other boxes so only the grabbed one remains. Over 0.9 seconds with ease-out, it
	/// moves and scales that box to the explosion pose while scaling the machine from
	/// machineResetScale to machineExplosionScale.
	/// </summary>
	public void showMysteryBoxExplode()
	{
		boxesContainer.SetActive(false);
		
		SoundController.playSoundEvent(boxExpandSoundEvent);
		AnimationHelper.lerpMe(this, 0.9f, (float lerpValue) => {
			boxHolder.transform.position = Vector3.Lerp(boxResetPosition.position, boxExplosionPosition.position, lerpValue);	
			boxHolder.transform.localScale = Vector3.Lerp(boxResetPosition.localScale, boxExplosionPosition.localScale, lerpValue);
			machineScaler.localScale = Vector3.Lerp(Vector3.one * machineResetScale, Vector3.one * machineExplosionScale, lerpValue);
		}, () => {
			unlockStep3();
		}, AnimationHelper.Instance.easeOut);
	}

	/// <summary>
	/// Invoke is used by method name. Particles start at 0.7 seconds and unlockStep4 runs at 1
	/// second, and neither is cancelled by StopAllCoroutines.
	/// </summary>
	public void unlockStep3()
	{
		boxHolder.SendMessage("shake", SendMessageOptions.DontRequireReceiver);
		Invoke("startExplosionParticles", 0.7f);
		Invoke("unlockStep4", 1f);

	}

	/// <summary>
	/// Fires particles at once and posts the secret-unlock notification with the character ID 0.25
	/// seconds later.
	/// </summary>
	public void showSecretUnlock(string characterID) {
		startExplosionParticles();
		SoundController.playSoundEvent(SoundEventType.unlockSecretCharacterEvent);
		AnimationHelper.playAfterDelay(this, 0.25f, () => {
			NotificationServer.instance.postNotification("SecretCharacterShouldUnlockNotification", characterID);
		});

	}

	public void showNewUnlock() {
		startExplosionParticles();
		AnimationHelper.playAfterDelay(this, 0.25f, () => {
			NotificationServer.instance.postNotification("NewCharacterShouldUnlockNotification");
		});

	}

	public void startConfettiCloud()
	{
		confettiCloudExplosion.explode(boxEplodeSoundEvent, 3.25f);
	}

	/// <summary>
	/// Wraps before indexing. With three explosions, successive calls use 0, 1, 2, 0, and so on.
	/// </summary>
	public void startExplosionParticles()
	{
		if(partyBombIndex >= partyExplosions.Count)
			partyBombIndex = 0;

		partyExplosions[partyBombIndex].explode(boxEplodeSoundEvent);
		partyBombIndex++;
	}

	/// <summary>
	/// Hiding boxHolder waits one frame. processingPurchase is cleared here, which is the only
	/// place that allows the next purchase.
	/// </summary>
	public void unlockStep4()
	{
		AnimationHelper.playOnNextFrame(this, () => {
			boxHolder.SetActive(false);
		});

		hidePrizes();

		if (isGoldenTicketMachine) {
			
			MDebug.LogChatreuse("PrizeController gold ticket machine sending unlock notification");
			NotificationServer.instance.postNotification("GoldCharacterShouldUnlockNotification", true);
			unlockUnique = false;
		} else {
			MDebug.LogChatreuse("PrizeController standard machine sending unlock notification");
			NotificationServer.instance.postNotification("CharacterShouldUnlockNotification");
		}

		processingPurchase = false;

		// This runs on GameController, so StopAllCoroutines on this component does not cancel it.
		// It reads lastUnlockWasDuplicate 0.5 seconds after the notification. A gold duplicate
		// pays coins. A normal duplicate pays golden tickets, shows a banner for 2 seconds and
		// runs the ticket explosion. Saving follows 5 seconds later.
		AnimationHelper.playAfterDelay(GameController.instance, 0.5f, () => {
			if (VendingItemController.lastUnlockWasDuplicate) {
				if (isGoldenTicketMachine) {
					int payout = EnvironmentController.intForKey("coin reward for gold duplicate");
					GameController.instance.freeGiftDisplay.show(false);
					GameController.instance.freeGiftDisplay.onlyExplodeCoinsForAdReward(payout);
				} else {
					int count = EnvironmentController.intForKey("ticket reward for normal duplicate");
					EconomyController.incrementGoldenTickets(count, "dupePilotReward", false);
					GameController.instance.menuController.showFreeTicketMoneyBanner(count);
					AnimationHelper.playAfterDelay(GameController.instance, 2, () => {
						GameController.instance.hidePanelWithName("FreeTicketMoney");
					});
					GameController.instance.StartCoroutine(explodeTickets(count));
				}

				AnimationHelper.playAfterDelay(GameController.instance, 5, EconomyController.save);
			}
		});
	}

	/// <summary>
	/// If no BonusCoinExploder exists, nothing is shown. Otherwise the overlay shows the exploder's
	/// texture and the coroutine waits each frame until the completion callback sets done, then
	/// hides the overlay.
	/// </summary>
	IEnumerator explodeTickets(int count) {
		var bonusExploder = GameObject.FindObjectOfType<BonusCoinExploder>();
		if (bonusExploder != null) {
			coinExplodeOverlay.gameObject.SetActive(true);

			var done = false;
			bonusExploder.explodeTickets(count, () => {
				done = true;
			});

			coinExplodeOverlay.texture = bonusExploder.displayTexture;

			while(!done) { yield return null; }

			coinExplodeOverlay.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// From here a tap drops the claw. If the tap comes before the 0.5 second Invoke, the claw
	/// drops from the centre and the delayed moveLeftAndRight returns early.
	/// </summary>
	public void pickAndUnlock()
	{
		SoundController.playSoundEvent(activateSoundEvent);
	
		clawIsActivated = false;
		tapControl.tapAction = activateClawDownMovement;
		tapControl.shakeOnTap = false;

		buttonAnimator.startAnimation();
		Invoke("moveLeftAndRight", 0.5f);
	}

	/// <summary>
	/// Shows the machine and starts the claw without charging. pickAndUnlock overwrites the
	/// purchase tapAction that showPrizes set.
	/// </summary>
	public void showAndUnlockMysteryBox()
	{
		clawIsActivated = false;
		tapControl.tapAction = null;
		tapControl.shakeOnTap = true;
		showPrizes();
		pickAndUnlock();
	}

	/// <summary>
	/// Shows only the base cost key for this machine type. The unique or random keys that
	/// purchaseMysteryBoxPressed may charge are not used here.
	/// </summary>
	public void UpdatePriceLabels() {
		// update mystery box pricing
		var basePriceKey = isGoldenTicketMachine ? "gold mystery box cost" : "mystery box cost";
		var basePriceString = EnvironmentController.intForKey(basePriceKey).ToString();

		mysteryBoxPurchasePrice.text = choicePurchasePrice.text = basePriceString;
	}

	/// <summary>
	/// Shows the machine, hides special overlays, refreshes prices, and shows the currency panels
	/// plus the purchase buttons for this machine type. Callers add their own back button.
	/// </summary>
	private void showWithPanels() {
		MDebug.Log("[PRIZES] Showing with panels... (" + name + ")");

		showPrizes();

		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");

		UpdatePriceLabels();

		GameController.instance.showPanelWithName("CoinsPanel", 0.1f);
		GameController.instance.showPanelWithName("TicketsPanel", 0.1f);

		if (isGoldenTicketMachine) {
			GameController.instance.showPanelWithName("GoldPrizeButtons", 0.1f);
		} else {
			GameController.instance.showPanelWithName("PrizeButtons", 0.1f);
		}
	}

	public void winAPrizeWasPressed() 
	{
		showWithPanels();
		GameController.instance.showPanelWithName("WinAPrizeBackButton", 0.1f);
	}

	public void winAPrizeWasPressedFromFitout() 
	{
		showWithPanels();
		GameController.instance.showPanelWithName("WinAPrizeBackButtonToFitout", 0.1f);
	}

	public void showForPurchaseFromVendingList()
	{
		visitedPrizesFromCarousel = true;
		
		showWithPanels();
		GameController.instance.showPanelWithName("PrizeBackButton", 0.1f);
	}

	public void prizeBackButtonPressed() 
	{
		GameController.instance.showFitOutScreen();
	}

	/// <summary>
	/// Each machine type picks its price key from a menu flag. If the player cannot pay, it shows
	/// the currency panel and clears the flag, so the next try uses the base price. For example, a
	/// wallet of 90 against a cost of 100 charges nothing. A paid purchase disables taps, hides
	/// every purchase and back button, and starts the claw.
	/// </summary>
	public void purchaseMysteryBoxPressed()
    {
		MDebug.LogRed("purchaseMysteryBoxPressed");

		if (isGoldenTicketMachine) {
			if (processingPurchase)
			{
				tapControl.shakeOnTap = true;
				return;
			}

			var priceKey = "gold mystery box cost";
			if( GameController.instance.menuController.nextGoldPilotUnlockMustBeRandom ) {
				priceKey = "gold mystery box cost random";
			}

			var mysteryPrice = EnvironmentController.intForKey(priceKey);
			if (EconomyController.playerGoldenTickets() < mysteryPrice)
			{
				currencyErrorPanel.isGoldenTickets = true;
				currencyErrorPanel.showPanels();
				GameController.instance.menuController.nextGoldPilotUnlockMustBeRandom = false;
				return;
			}

			processingPurchase = true;
			tapControl.tapAction = null;
			tapControl.shakeOnTap = true;
			EconomyController.incrementGoldenTickets(-mysteryPrice, "mysteryBox", true);
			EconomyController.incrementMysteryBoxPurchasedPerSession();
		} else {
			if (processingPurchase)
			{
				tapControl.shakeOnTap = true;
				return;
			}

			var priceKey = "mystery box cost";
			if(GameController . instance . menuController . nextNormalPilotUnlockMustBeUnique )
			{
				priceKey = "mystery box cost unique";
			}

			var mysteryPrice = EnvironmentController.intForKey(priceKey);
			if (EconomyController.playerWallet() < mysteryPrice)
			{
				currencyErrorPanel.isGoldenTickets = false;
				currencyErrorPanel.showPanels();
				GameController . instance . menuController . nextNormalPilotUnlockMustBeUnique = false;
				return;
			}

			processingPurchase = true;
			tapControl.tapAction = null;
			tapControl.shakeOnTap = true;
			EconomyController.incrementWallet(-mysteryPrice);
			EconomyController.incrementMysteryBoxPurchasedPerSession();
		}

		GameController.instance.hidePanelWithName("PrizeButtons");
		GameController.instance.hidePanelWithName("GoldPrizeButtons");
		GameController.instance.hidePanelWithName("PrizeBackButton");
		GameController.instance.hidePanelWithName("WinAPrizeBackButton");
		GameController.instance.hidePanelWithName("WinAPrizeBackButtonToFitout");

		pickAndUnlock();
	}

	/// <summary>
	/// Arms taps to buy, resets all of the machine's visuals, and ends with reset() so the box and
	/// machine are in their start pose.
	/// </summary>
	public void showPrizes()
	{
		MDebug.Log("[PRIZES] Showing... (" + name + ")");

		GameController.instance.moveOutAllPanels();

		coinReturn.reset();

		clawIsActivated = false;
		tapControl.tapAction = purchaseMysteryBoxPressed;
		tapControl.shakeOnTap = false;
		boxHolder.SetActive(false);
		pickedCollider.enabled = false;

		prizeContainer.SetActive(true);
		prizeCamera.enabled = true;

		boxesContainer.SetActive(true);
		boxesContainer.BroadcastMessage("resetTransform", SendMessageOptions.DontRequireReceiver);
		background.gameObject.SetActive(true);
		background.placeAndSize();

		claw.transform.localPosition = clawMax;
		clawAnimator.startAnimation();
		
		buttonAnimator.stopAnimation();
		buttonAnimator.moveToFrame(0);
		reset();
	}

	/// <summary>
	/// Same as showPrizes except that it moves no panels, leaves taps as shake-only, and skips
	/// reset(). PrizeMachineChoice has already positioned the machine at this point.
	/// </summary>
	public void showPrizesForAutoPick() 
	{
		coinReturn.reset();

		clawIsActivated = false;
		tapControl.tapAction = null;
		tapControl.shakeOnTap = true;
		pickedCollider.enabled = false;

		prizeContainer.SetActive(true);
		prizeCamera.enabled = true;

		boxesContainer.SetActive(true);
		boxesContainer.BroadcastMessage("resetTransform", SendMessageOptions.DontRequireReceiver);
		background.gameObject.SetActive(true);
		background.placeAndSize();

		claw.transform.localPosition = clawMax;
		clawAnimator.startAnimation();

		buttonAnimator.stopAnimation();
		buttonAnimator.moveToFrame(0);
	}

	/// <summary>
	/// Tries to buy straight away. If the player cannot pay, the error panel shows and taps stay
	/// shake-only.
	/// </summary>
	public void AutoPick() 
	{
		visitedPrizesFromCarousel = true;
		
		showPrizesForAutoPick();
		purchaseMysteryBoxPressed();
	}

	/// <summary>
	/// Skips payment and the claw: after 0.2 seconds it hides the machine and posts the standard
	/// unlock notification.
	/// </summary>
	public void fakeUnlock()
	{
		AnimationHelper.playAfterDelay(this, 0.2f, () => {
			hidePrizes();
			NotificationServer.instance.postNotification("CharacterShouldUnlockNotification");
		});
	}
}

/// <summary>
/// Coordinates the two machines through PrizeController's static fields, so both must have run
/// Awake before any of these methods are called.
/// </summary>
public class PrizeMachineChoice : SingletonMono<PrizeMachineChoice>
{
	[HideInInspector]
	public PrizeController chosenPrizeMachine;

	internal bool waitingForChoice;

	public void Hide()
	{
		MDebug.Log("PrizeMachineChoice.Hide()");

		PrizeController.coinMachine.hidePrizes();
		PrizeController.coinMachine.StopWaiting();

		PrizeController.goldenTicketMachine.hidePrizes();
		PrizeController.goldenTicketMachine.StopWaiting();

		GameController.instance.hidePanelWithName("PrizeBackButton");
		GameController.instance.hidePanelWithName("PrizeChoiceButtons");
	}

	/// <summary>
	/// When golden tickets are unlocked, both machines wait for a choice. A machine whose
	/// characters are all unlocked gets its button disabled and its taps set to shake-only. That
	/// override has to follow WaitForChoice, which otherwise sets the choice tapAction. Without
	/// golden tickets, the coin machine opens directly.
	/// </summary>
	public void ShowPrizeMachine()
	{
		// update pricing
		PrizeController.coinMachine.UpdatePriceLabels();

		if (EconomyController.goldenTicketsUnlocked) {
			waitingForChoice = true;

			// make sure camera is enabled
			PrizeController.coinMachine.prizeCamera.enabled = true;
			PrizeController.coinMachine.background.gameObject.SetActive(true);

			// reset the machine
			PrizeController.coinMachine.WaitForChoice();

			// enable/disable button
			PrizeController.coinMachine.choiceButton.interactable = true;
			if (SpecialCharacterController.instance.unlockedAllPrizeMachineCharacters()) {
				PrizeController.coinMachine.choiceButton.interactable = false;
				PrizeController.coinMachine.tapControl.tapAction = null;
				PrizeController.coinMachine.tapControl.shakeOnTap = true;
			}

			// reset the machine
			PrizeController.goldenTicketMachine.WaitForChoice();

			// update pricing
			PrizeController.goldenTicketMachine.UpdatePriceLabels();

			// enable/disable button
			PrizeController.goldenTicketMachine.choiceButton.interactable = true;
			if (SpecialCharacterController.instance.unlockedAllGoldPrizeMachineCharacters()) {
				PrizeController.goldenTicketMachine.choiceButton.interactable = false;
				PrizeController.goldenTicketMachine.tapControl.tapAction = null;
				PrizeController.goldenTicketMachine.tapControl.shakeOnTap = true;
			}

			// ok we visited prizes at least once
			PrizeController.visitedPrizesFromCarousel = true;
			
			GameController.instance.menuController.hidePanelWithName("CarouselEventDrop");
			
			// show panels
			GameController.instance.moveOutAllPanels();
			GameController.instance.showPanelWithName("CoinsPanel", 0);
			GameController.instance.showPanelWithName("TicketsPanel", 0);
			GameController.instance.showPanelWithName("PrizeBackButton", 0.1f);
			GameController.instance.showPanelWithName("PrizeChoiceButtons", 0.5f);
		} else {
			PrizeController.goldenTicketMachine.tapControl.gameObject.SetActive(false);
			PrizeController.coinMachine.showForPurchaseFromVendingList();
		}
	}

	/// <summary>
	/// Opens the coin machine for purchase and turns off the golden machine's tap target.
	/// </summary>
	public void ShowCoinMachine()
	{
		chosenPrizeMachine = PrizeController.coinMachine;
		PrizeController.coinMachine.UpdatePriceLabels();
		PrizeController.goldenTicketMachine.tapControl.gameObject.SetActive(false);

		PrizeController.coinMachine.showForPurchaseFromVendingList();
	}

	/// <summary>
	/// Hides the golden machine, then slides the coin machine back to its display spot and runs
	/// AutoPick when the slide ends.
	/// </summary>
	public void ChooseCoinMachine()
	{
		waitingForChoice = false;
		PrizeController.goldenTicketMachine.hidePrizes();
		PrizeController.goldenTicketMachine.StopWaiting();

		PrizeController.goldenTicketMachine.tapControl.gameObject.SetActive(false);

		PrizeController.coinMachine.MoveToNormalPosition(PrizeController.coinMachine.AutoPick);
	}

	/// <summary>
	/// The minimum falls back to 5 tickets when the server key is absent. Only platforms with IAPs
	/// are blocked: with 3 tickets against 5, the panel shows. Elsewhere it continues, and
	/// AutoPick's purchase check handles the shortfall.
	/// </summary>
	public void ChooseGoldenTicketMachine()
	{
		waitingForChoice = false;

		// default value is hard coded to its historic value of 5
		int tixRequired = 5;
		// but designers can now change the value on the server if they want
		string key = "goldenTicketMachineMinPrice";
		if (EnvironmentController.objectForLowercaseKey(key) != null) {
			// load value from the server
			tixRequired = EnvironmentController.intForKey(key);
		}

		if (EconomyController.playerGoldenTickets() < tixRequired && EconomyController.platformSupportsIAPs()) {
			GameController.instance.showPanelWithName("NotEnoughTicketsPanel", 0);
			return;
		}

		PrizeController.coinMachine.hidePrizes();
		PrizeController.coinMachine.StopWaiting();

		PrizeController.goldenTicketMachine.prizeCamera.enabled = true;
		PrizeController.goldenTicketMachine.background.gameObject.SetActive(true);

		PrizeController.goldenTicketMachine.MoveToNormalPosition(PrizeController.goldenTicketMachine.AutoPick);
	}

	/// <summary>
	/// Reached from the tap actions set in WaitForChoice. The two checks are separate, and the
	/// argument matches at most one machine.
	/// </summary>
	public void ChooseMachine (PrizeController prizes) {
		MDebug.Log ("PrizeMachineChoice.ChooseMachine(): " + prizes.name);
		if (prizes == PrizeController.coinMachine) {
			ChooseCoinMachine ();
		}

		if (prizes == PrizeController.goldenTicketMachine) {
			ChooseGoldenTicketMachine ();
		}
	}
}
