/*
 * snapPhoto renders the share camera once into shareTexture, shows the share panel and, after
 * shareDelay, calls share. share puts the texture on the panel's CareShareBanner and passes its
 * polaroid to GameController for sharing.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Takes the pilot photo with the share camera into shareTexture, shows it on the carousel share
/// panel and hands it to the share sheet.
/// </summary>
public class CarouselShareCameraController : MonoBehaviour
{
	public Camera shareCamera;
	public Text shareLabel;
	public Text shareProgressLabel;
	public RenderTexture shareTexture;
	public string sharePanelName = "CarouselSharePanel";
	public float shareDelay = 0.5f;

	public void snapPhoto()
	{
		if (shareTexture == null)
			shareTexture = new RenderTexture(512, 512, 16, RenderTextureFormat.Default);
		if (shareCamera != null)
		{
			RenderTexture previous = shareCamera.targetTexture;
			shareCamera.targetTexture = shareTexture;
			shareCamera.Render();
			// The camera's earlier target is restored so its normal rendering continues unchanged
			// after the single capture.
			shareCamera.targetTexture = previous;
		}
		GameController.instance.showPanelWithName(sharePanelName, 0.1f);
		// The delay runs on GameController's instance, so it still fires if this component is
		// disabled in the meantime.
		AnimationHelper.playAfterDelay(GameController.instance, shareDelay, share);
	}

	void share()
	{
		PanelMover panel = GameController.instance.interfacePanels.panelWithName(sharePanelName);
		// The true argument includes inactive children, so a banner that is still hidden is found.
		CareShareBanner banner = panel != null ? panel.GetComponentInChildren<CareShareBanner>(true) : null;
		if (banner == null || banner.sharePolaroid == null)
		{
			MDebug.LogWarning("[SHARE] no polaroid on " + sharePanelName);
			// Without a banner there is nothing to share, so the panel shown in snapPhoto is
			// hidden again.
			GameController.instance.hidePanelWithName(sharePanelName);
			return;
		}
		banner.showPolaroid(shareTexture);
		GameController.instance.shareSuppliedPolaroid(banner.sharePolaroid);
	}
}
