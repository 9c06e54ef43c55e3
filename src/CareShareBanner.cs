/*
 * When the panel moves in, passes the share camera's render texture to the polaroid. Nothing
 * happens if no share controller is found.
 */
using UnityEngine;

public class CareShareBanner : MonoBehaviour {

	public SharePolariod sharePolaroid;
	
	public void panelWillMoveIn(){
		CarouselShareCameraController share = FindObjectOfType<CarouselShareCameraController>();
		if(share == null) return;
		showPolaroid(share.shareTexture);
	}
	
	public void showPolaroid(RenderTexture renderedImage){
		if(sharePolaroid != null){
			sharePolaroid.SetRenderTexture(renderedImage);
		}
	}

}
