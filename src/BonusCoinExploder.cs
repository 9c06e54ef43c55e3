/*
 * Plays reward particle explosions for coins, XP, health, tickets and the coin shop, each handled
 * by its own explosion controller. Start sets up all five controllers and takes the ticket and
 * coin-shop cameras from the FrustrumFollowerAtADistance on each controller's walletTarget. Each
 * explode method works in the same order: it enables the controller's parent, resets the
 * controller, starts the explosion, and then hides the parent again, either when explodeComplete
 * fires or after a fixed 2.5-second delay. The ticket and coin-shop paths first rebuild their
 * camera's render texture at the current UI pixel size.
 */
using UnityEngine;

/// <summary>
/// Attached to a prefab which has all the necessary particle emitters to show a coin explosion, and
/// covers the area of the entire screen.
/// </summary>
public class BonusCoinExploder: MonoBehaviour
{
public CoinExplosionController coinExplosionController;
public CoinExplosionController xpExplosionController;
public CoinExplosionController healthExplosionController;
public TicketExplosionController ticketExplosionController;
public CoinShopExplosionController coinShopExplosionController;
public Camera particleCam;
public Camera coinShopParticleCam;
public RenderTexture displayTexture;
public int lastCoinAmount;
public int lastXPAmount;

/// <summary>
/// These 512 defaults are overwritten with the UI pixel size on every UpdateRenderTextureSettings
/// call.
/// </summary>
int textureWidth = 512;
int textureHeight = 512;

void Start()
{
	coinExplosionController.setup();
	xpExplosionController.setup();
	ticketExplosionController.setup();
	healthExplosionController.setup();
	coinShopExplosionController.setup();

	// Start overwrites both camera fields with the follower's camera, so values set in the
	// inspector do not survive Start.
	particleCam = ticketExplosionController.walletTarget.GetComponent<FrustrumFollowerAtADistance>().theCamera;
	coinShopParticleCam = coinShopExplosionController.walletTarget.GetComponent<FrustrumFollowerAtADistance>().theCamera;
}

public void explodeCoins(int amount)
{
	lastCoinAmount = amount;
	coinExplosionController.enableParent(true);
	coinExplosionController.reset();
	coinExplosionController.explodeCoins(amount);
	
	// The handler is assigned with =, so it replaces any earlier handler on the coin controller;
	// the ticket and coin-shop paths add theirs with += instead.
	coinExplosionController.explodeComplete = () =>
	{
		coinExplosionController.enableParent(false);
	};
	
	// awardRemainder runs as a coroutine owned by this component, so disabling or destroying this
	// object stops it.
	StartCoroutine(coinExplosionController.awardRemainder(amount));
}

public void explodeCoinsWithAmountDisplayAndContinue(int amount)
{
	lastCoinAmount = amount;
	coinExplosionController.enableParent(true);
	coinExplosionController.reset();
	coinExplosionController.explodeCoins(amount);

	// This is the same sequence as explodeCoins, plus a banner that shows the amount.
	GameController.instance.menuController.showBonusMoneyBanner(amount);

	coinExplosionController.explodeComplete = () =>
	{
		coinExplosionController.enableParent(false);
	};
	
	StartCoroutine(coinExplosionController.awardRemainder(amount));
}

public void explodeTickets(int amount, System.Action onCompletion = null)
{
	MDebug.Log($"BonusCoinExploder explodeTickets() amount: {amount}");
    
	UpdateRenderTextureSettings(particleCam);
    
	ticketExplosionController.enableParent(true);
	ticketExplosionController.reset();
	
	ticketExplosionController.explodeComplete += () =>
	{
		ticketExplosionController.enableParent(false);
	};
	
	if (onCompletion != null) {
		// Delegates run in the order they were added, so onCompletion runs after the handler that
		// hides the parent.
		ticketExplosionController.explodeComplete += onCompletion;
	}
	
	StartCoroutine(ticketExplosionController.explodeTickets(amount));
}

public void explodeCoinShop(int amount, System.Action onCompletion = null)
{
	MDebug.Log($"BonusCoinExploder explodeCoinShop() amount: {amount}");
    
	UpdateRenderTextureSettings(coinShopParticleCam);
    
	coinShopExplosionController.enableParent(true);
	coinShopExplosionController.reset();
	
	coinShopExplosionController.explodeComplete += () =>
	{
		coinShopExplosionController.enableParent(false);
	};
	
	if (onCompletion != null) {
		coinShopExplosionController.explodeComplete += onCompletion;
	}
	
	StartCoroutine(coinShopExplosionController.explodeCoins(amount));
}

public void explodeXP(int amount)
{
	lastXPAmount = amount;
	xpExplosionController.enableParent(true);
	xpExplosionController.reset();
	// The XP path has no completion event; the parent is hidden 2.5 seconds later no matter how
	// long the particles take.
	GameController.instance.menuController.showPanelWithName("BonusXPDisplayAmount", 0.25f);
	xpExplosionController.explodeCoins(amount);
	
	AnimationHelper.playAfterDelay(this, 2.5f, () =>
	{
		xpExplosionController.enableParent(false);
	});
}

public void explodeHealth(int amount, Vector2 fromFrustumPosition)
{
	healthExplosionController.enableParent(true);
	healthExplosionController.reset();
	healthExplosionController.explodeCoins(amount, fromFrustumPosition: fromFrustumPosition);
	
	AnimationHelper.playAfterDelay(this, 2.5f, () =>
	{
		healthExplosionController.enableParent(false);
	});
}

/// <summary>
/// Resizes the given camera's render texture to WidescreenUIMask.uiPixelSize. For example, a
/// 1920x1080 UI gives a 1920x1080 texture with a 16-bit depth buffer, orthographicSize 2 (wider
/// than tall) and an aspect of about 1.78; a 1080x1920 UI gets size 4.
/// </summary>
void UpdateRenderTextureSettings(Camera particleCam)
{
	Vector2 uiSize = WidescreenUIMask.uiPixelSize;
	
	textureWidth = (int)uiSize.x;
	textureHeight = (int)uiSize.y;
	
	// The old texture is released before it is replaced, so its GPU memory is freed.
	if (particleCam.targetTexture != null)
		particleCam.targetTexture.Release();

	particleCam.targetTexture = new RenderTexture(textureWidth, textureHeight, (int) 16, RenderTextureFormat.Default);
	particleCam.orthographicSize = textureWidth > textureHeight ? 2 : 4;
	// displayTexture always points at the texture of whichever camera was resized last.
	displayTexture = particleCam.targetTexture;
	particleCam.aspect = uiSize.x / uiSize.y;
	
	// Passing true includes inactive children, so followers under disabled controller parents are
	// repositioned too; this runs after the camera's size and aspect are set.
	FrustrumFollowerAtADistance[] followers = GetComponentsInChildren<FrustrumFollowerAtADistance>(true);
	
	for (int i = 0; i < followers.Length; i++)
	{
		followers[i].setFrustrumPosition();
	}
}
}
