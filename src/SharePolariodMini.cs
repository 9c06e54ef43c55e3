/*
 * Shows a render texture on this object's RawImage, looking the component up on first use.
 */
using UnityEngine;
using UnityEngine.UI;

public class SharePolariodMini : MonoBehaviour {

    RawImage renderTextureImage;

    public void SetRenderTexture(RenderTexture rt)
    {
        if(renderTextureImage == null)
        {
            renderTextureImage = GetComponent<RawImage>();
        }
        renderTextureImage.texture = rt;
    }
}
