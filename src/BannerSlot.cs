/*
 * Places a banner at a vertical slot position and resizes every child rect to the banner height.
 * It then sets the top and bottom padding on each child horizontal layout group.
 */
using UnityEngine;
using UnityEngine.UI;

public class BannerSlot : MonoBehaviour {

	public Transform banner;
	public float yOffset;
	public float slot; //this is a number for slot + or -
	public float slotHeight = 110f;
	public float bannerHeight = 120f;
	public int topBottomPadding = 10;
	
	public void setBannerSlot(float theSlot){
		slot = theSlot;
		
		RectTransform[] allRects = transform.GetComponentsInChildren<RectTransform>();
		
		for(int w = 0; w < allRects.Length; w++){
			allRects[w].SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, bannerHeight);
		}
		
		// The y position is slot times slotHeight plus yOffset. For example, slot -1 with the
		// default 110 and yOffset 5 gives y -105.
		banner.localPosition = new Vector3(0f,(slot*slotHeight)+yOffset,0f);
		
		//hack
		HorizontalLayoutGroup[] fixable = gameObject.transform.GetComponentsInChildren<HorizontalLayoutGroup>();
		for(int r = 0; r < fixable.Length; r++){
			fixable[r].padding.bottom = topBottomPadding;
			fixable[r].padding.top = topBottomPadding;
		}
	}
}
