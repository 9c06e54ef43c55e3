/*
 * Takes a photo of the death scene: after the player-death notification and a configurable delay,
 * the death camera renders once into deathTexture. In kiosk or PC builds, the render texture is
 * also read back into a standalone Texture2D. Listeners are then told that the new copy is ready.
 * The previous copy is destroyed each time, so only one exists at once.
 */
using System.Collections;
using UnityEngine;

// Takes the death photo: shortly after the player dies its camera renders into deathTexture; in kiosk or desktop
// builds it also keeps a copy (paxHackDeathTexture) and posts NewPaxHackDeathTextureAvailable.
public class DeathCameraController : MonoBehaviour
{
    public Camera deathCamera;
    public RenderTexture deathTexture;
    public Texture paxHackDeathTexture;
    public int textureWidth = 512;
    public int textureHeight = 512;

    void Start()
    {
        if (deathCamera == null) deathCamera = GetComponentInChildren<Camera>(true);
        // A texture assigned in the inspector is kept. Otherwise one is made at textureWidth by
        // textureHeight with a 16-bit depth buffer.
        if (deathTexture == null) deathTexture = new RenderTexture(textureWidth, textureHeight, 16, RenderTextureFormat.Default);
        NotificationServer.instance.addObserver(gameObject, "PlayerDidDieNotification", playerDidDie);
    }

    void playerDidDie()
    {
        float delay = GameController.instance != null ? GameController.instance.deathShotDelay : 0f;
        StartCoroutine(takePhoto(delay));
    }

    IEnumerator takePhoto(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Waiting for the end of the frame renders the scene as it stands once the frame has
        // finished updating.
        yield return new WaitForEndOfFrame();
        if (deathCamera != null)
        {
            // The camera's own target is restored after the single render, so its normal output is
            // unaffected.
            RenderTexture oldTarget = deathCamera.targetTexture;
            deathCamera.targetTexture = deathTexture;
            deathCamera.Render();
            deathCamera.targetTexture = oldTarget;
        }
        // Other builds stop after filling deathTexture.
        if (!ConfigurationController.PaxMode && !EnvironmentController.isPCversion()) yield break;

        // Destroys the previous death photo before making a new one, so repeated deaths do not
        // accumulate textures.
        DestroyPaxHackDeathTexture();
        RenderTexture oldActive = RenderTexture.active;
        // ReadPixels copies from the active render texture, so deathTexture is made active for the
        // read and the previous one is restored afterwards.
        RenderTexture.active = deathTexture;
        Texture2D copy = new Texture2D(deathTexture.width, deathTexture.height, TextureFormat.RGBA32, true);
        copy.ReadPixels(new Rect(0, 0, deathTexture.width, deathTexture.height), 0, 0, true);
        copy.Apply();
        RenderTexture.active = oldActive;
        copy.name = "DeathPhoto";
        paxHackDeathTexture = copy;
        NotificationServer.instance.postNotification("NewPaxHackDeathTextureAvailable");
    }

    /// <summary>
    /// Also callable by consumers of the copy once they are done with it.
    /// </summary>
    public void DestroyPaxHackDeathTexture()
    {
        if (paxHackDeathTexture != null) Destroy(paxHackDeathTexture);
        paxHackDeathTexture = null;
    }
}
