/*
 * Runs the free gift screen. show prepares the camera and box, and activateFreeGift starts a timed
 * chain of stages linked by Invoke. Stage one decides the coin amount and records the collection,
 * and stage three bursts coins and awards the amount through a coroutine on GameController.
 * onlyExplodeCoinsForAdReward runs just the burst for a given value and hides the screen four
 * seconds later.
 */
using UnityEngine;

public class FreeGiftDisplay : MonoBehaviour {
	public Camera theCamera;
	public Transform giftBox;
	public CoinExplosionController coinExplosionController;
	public Transform cameraBackground;
	public Transform startpoint;
	public Transform endpoint;

	public Animation freeGiftAnimation;
	public AnimationClip freeGiftBoxStart;
	public AnimationClip freeGiftBoxWaiting;
	public AnimationClip freeGiftBoxFinished;

	public SoundEventType freeGiftActivateEvent;
	public SoundEventType freeGiftExpandEvent;
	public SoundEventType freeGiftShakeEvent;
	public SoundEventType freeGiftExplodeEvent;

	public int amount;
	public string chunkedLootTable = "free_gift_amount";

	public float resetScale = 1f;
	public float expandScale = 1.7f;
	public float expandTime = 1f;

	static System.Action aig;

	public void Start() {
		hide();
		coinExplosionController.setup();
	}

	void playAnimationClip(AnimationClip clip) {
		freeGiftAnimation.clip = clip;
		freeGiftAnimation.Rewind();
		freeGiftAnimation.Play();
	}

	public void show(bool activateMenuController = true) {
		// This cancels a pending hideAfterTime from an ad reward, while coroutines started on
		// GameController keep running.
		StopAllCoroutines();
		theCamera.gameObject.SetActive(true);

		cameraBackground.gameObject.SetActive(activateMenuController);

		giftBox.localScale = Vector3.one * resetScale;
		giftBox.position = endpoint.position;
		giftBox.gameObject.SetActive(activateMenuController);

		coinExplosionController.enableParent(true);

		// Passing false shows only the camera and coin parent, with no box, background, buttons or
		// start animation.
		if (activateMenuController) {
			GameController.instance.menuController.giftActivateButton.SetActive(true);
			GameController.instance.menuController.giftContinueButton.SetActive(false);
			playAnimationClip(freeGiftBoxStart);
		}
		if (!Application.isPlaying) {
			return;
		}
		coinExplosionController.reset();
	}

	public void hide() {
		freeGiftAnimation.clip = freeGiftBoxStart;
		freeGiftAnimation.Rewind();
		freeGiftAnimation.Play();
		// Sample applies the rewound first frame before Stop, which leaves the box posed at the
		// start of freeGiftBoxStart.
		freeGiftAnimation.Sample();
		freeGiftAnimation.Stop();
		theCamera.gameObject.SetActive(false);
		coinExplosionController.enableParent(false);
	}

	public void activateFreeGift() {
		SoundController.playSoundEvent(freeGiftActivateEvent);
		// Invoke finds methods by name, so renaming any stage method silently breaks this chain.
		Invoke("freeGiftStageOne", 0.5f);
		EconomyController.freeGiftDidActivate();

		GameController.instance.hidePanelWithName("FreeGiftButtons");
		GameController.instance.hidePanelWithName("FreeGiftBackButton");
		GameController.instance.menuController.giftActivateButton.SetActive(false);
		GameController.instance.menuController.giftContinueButton.SetActive(false);
	}

	void freeGiftStageOne() {
		SoundController.playSoundEvent(freeGiftExpandEvent);

		int freeGiftsCollected = EconomyController.playerIntForKey("freeGiftsCollected", 0);
		string chunkedAmount = LootDropTableController.instance.dropChunkedLoot(chunkedLootTable, freeGiftsCollected);
		amount = Ellavex.MathfExtensions.parseInt(chunkedAmount);

		if (!EnvironmentController.isPCversion() && freeGiftsCollected != 0) { 
			float localValue = EconomyController.playerFloatForKey ("free_gift_multiplier", 0.5f); 
			// The locally saved multiplier, 0.5 by default, is the fallback for the remote
			// setting, and the value used is saved back as the new local one.
			float remoteValue = UnityEngine.RemoteSettings.GetFloat ("free_gift_multiplier", localValue); 
			EconomyController.setPlayerFloatForKey ("free_gift_multiplier", remoteValue); 

			amount = (int)(amount * remoteValue); 
			// Rounds up to a multiple of 50: 250 at 0.5 gives 125, and ceil(2.5) times 50 gives
			// 150.
			amount = Mathf.CeilToInt(amount / 50f) * 50; 
		}

		freeGiftsCollected++;
		// The expected wallet total is stored here, before any coins are awarded in stage three.
		EconomyController.instance.soonToBeGiftWalletAmount = EconomyController.playerWallet() + amount;
		EconomyController.setPlayerIntForKey("freeGiftsCollected", freeGiftsCollected);
		NotificationServer.instance.postNotification("FreeGiftWasCollectedNotification");
		playAnimationClip(freeGiftBoxFinished);
		// Stage two starts a quarter of the way into the finished clip.
		Invoke("freeGiftStageTwo", freeGiftBoxFinished.length / 4);
	}

	void freeGiftStageTwo() {
		SoundController.playSoundEvent(freeGiftShakeEvent);
		// Particles start 0.5 s into stage two and the coin burst follows at 0.7 s.
		Invoke("startExplosionParticles", 0.5f);
		Invoke("freeGiftStageThree", 0.7f);
		SoundController.playSoundEvent(freeGiftShakeEvent);
	}

	void freeGiftStageThree() {
		SoundController.playSoundEvent(freeGiftExplodeEvent);
		// The burst itself adds nothing to the wallet, and awardRemainder is given the full amount
		// instead.
		explodeCoins(false);
		GameController.instance.StartCoroutine(coinExplosionController.awardRemainder(amount));
		GameController.instance.menuController.showFreeGiftMoneyBanner(amount);
		AnimationHelper.playOnNextFrame(GameController.instance, () => {
			//Do this on next frame to give coins time to position correctly when instantiated
			giftBox.gameObject.SetActive(false);
		});
		GameController.instance.menuController.giftContinueButton.SetActive(true);
		GameController.instance.menuController.showPanelWithName("FreeGiftButtons", 1.5f);
	}

	public void startExplosionParticles() {
		PrizeController prizes = PrizeController.coinMachine;
		// A missing coin machine is logged and skips the particles, without stopping the later
		// stages.
		if (prizes == null) {
			MDebug.LogError("Prizes can't be found");
			return;
		}

		prizes.startExplosionParticles();
	}

	public void explodeCoins(bool shouldIncrementWallet = true) {
		coinExplosionController.explodeCoins(50, shouldIncrementWallet);
	}

	public void onlyExplodeCoinsForAdReward(int valueToGive) {
		amount = valueToGive;

		SoundController.playSoundEvent(freeGiftExplodeEvent);
		explodeCoins(false);
		GameController.instance.menuController.showFreeGiftMoneyBanner(valueToGive);
		AnimationHelper.playAfterDelay(GameController.instance, 2f, () => {
			GameController.instance.hidePanelWithName("FreeGiftMoney");
		});
		GameController.instance.StartCoroutine(coinExplosionController.awardRemainder(amount));

		// This runs on this component, so a show call within four seconds cancels the hide.
		StartCoroutine(hideAfterTime(4f));
	}

	System.Collections.IEnumerator hideAfterTime(float time) {
		yield return new WaitForSeconds(time);
		hide();
	}
}
