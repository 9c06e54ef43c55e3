/*
 * Produces and caches item icon textures. Each icon is rendered through the scene's
 * HeadDisplayRenderer camera into a temporary square render texture, and the pixels are read back.
 * Entries are keyed by item ID alone, so a head and a slot item with the same ID share one entry.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ItemIconCache
{
    public static Dictionary<string, Texture2D> icons = new Dictionary<string, Texture2D>();
    static HeadDisplayRenderer headRenderer;

    public static Texture2D IconForItem(string itemID, bool isSlotItem, bool store = true, bool forceNew = false, int size = 128)
    {
        // Found and kept until destroyed; throws if no HeadDisplayRenderer exists in the scene.
        if (headRenderer == null) headRenderer = UnityEngine.Object.FindObjectOfType<HeadDisplayRenderer>();

        if (forceNew || !icons.ContainsKey(itemID))
        {
            headRenderer.activateHead(true);
            if (!isSlotItem)
            {
                headRenderer.loadupHead(itemID, true);
            }
            else
            {
                headRenderer.loadupItem(itemID);
            }

            // The camera's target and the active render texture are saved here and restored after
            // the read, so the renderer's own preview texture keeps receiving frames.
            var oldTarget = headRenderer.headCam.targetTexture;
            var oldRT = RenderTexture.active;
            var newRT = RenderTexture.GetTemporary(size, size, 16, RenderTextureFormat.ARGB32);
            headRenderer.headCam.targetTexture = newRT;
            headRenderer.headCam.Render();

            RenderTexture.active = newRT;
            // The texture is created with mipmaps, and ReadPixels is asked to recalculate them
            // from the read pixels.
            var outputTex = new Texture2D(size, size, TextureFormat.RGBA32, true);
            outputTex.ReadPixels(new Rect(0, 0, size, size), 0, 0, true);
            outputTex.Apply();

            RenderTexture.active = oldRT;
            headRenderer.headCam.targetTexture = oldTarget;
            RenderTexture.ReleaseTemporary(newRT);

            headRenderer.activateHead(false);
            outputTex.name = "ICON_" + itemID;

            // With store false, a new texture is returned and the cache is left unchanged; with
            // forceNew and store, the cached entry is replaced.
            if (!store) return outputTex;
            return icons[itemID] = outputTex;
        }
        else
        {
            return icons[itemID];
        }
    }
}
