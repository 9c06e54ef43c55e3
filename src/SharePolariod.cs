/*
 * Shows a render texture on this object's RawImage and keeps a reference, so ShareController can
 * read that texture's pixels when sharing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SharePolariod : MonoBehaviour {

    RawImage renderTextureImage;
    RenderTexture renderTextureCache;

    public void SetRenderTexture(RenderTexture rt)
    {
        if(renderTextureImage == null)
        {
            renderTextureImage = GetComponent<RawImage>();
        }
        renderTextureImage.texture = rt;
        renderTextureCache = rt;
    }

    public RenderTexture GetShareTexture()
    {
        return renderTextureCache;
    }

}
