/*
 * Passes the death camera's render texture to both polaroid share views when the panel moves in.
 * In PAX mode or on PC it also listens for a notification that swaps in an alternate texture, and
 * destroys that texture when the panel moves out. The camera is found by scene search once and
 * cached.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeathPolaroidBanner : MonoBehaviour 
{
	private DeathCameraController deathCam;

	public SharePolariod sharePolaroid;	
	public SharePolariodMini sharePolariodMini;

	public RawImage image;
	bool initialised;
	
	
	public void panelWillMoveIn()
	{
		// The observer is added only on the first move-in, so later visits don't register it
		// again.
		if (!initialised)
		{
			initialised = true;

			if (ConfigurationController.PaxMode || EnvironmentController.isPCversion())
			{
				NotificationServer.instance.addObserver (this.gameObject, 
					"NewPaxHackDeathTextureAvailable", 
					SetPaxHackDeathTexture);
			}
		}

		if (deathCam == null)
		{
			deathCam = GameObject.FindObjectOfType<DeathCameraController>();
		}

		// Skipped only in PAX mode off PC, where the notification supplies the image instead.
		if (!ConfigurationController.PaxMode || EnvironmentController.isPCversion())
		{
			showPolaroid(deathCam.deathTexture);
		}
	}
	
	void SetPaxHackDeathTexture()
	{
		MDebug.Log("Death polaroid banner showing pax hack texture: " + deathCam.paxHackDeathTexture);
				
		image.texture = deathCam.paxHackDeathTexture;
	}
	
	public void showPolaroid(RenderTexture renderedImage)
	{
		if (sharePolaroid != null) 
		{
			sharePolaroid.SetRenderTexture(renderedImage);
		}
		if (sharePolariodMini != null) 
		{
			sharePolariodMini.SetRenderTexture(renderedImage);
		}
	}
	
	void panelDidMoveOut()
	{
		if (ConfigurationController.PaxMode || EnvironmentController.isPCversion())
		{
			deathCam.DestroyPaxHackDeathTexture();
		}
	}
}
