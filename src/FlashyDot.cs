/*
 * Recolors this object's Image to the Color carried by each FlashTheDot notification, subscribing
 * whenever the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Ellavex;

public class FlashyDot : MonoBehaviour
{

	Image dotImage;
    // Use this for initialization
    void OnEnable()
    {
		dotImage = GetComponent<Image>();
		NotificationServer.instance.addObserver(gameObject, "FlashTheDot",FlashDot );
    }

	void FlashDot(object note)
	{
		// The payload is unboxed as a Color, so a payload of any other type throws
		// InvalidCastException.
		Color theColor = (Color)note;
		dotImage.color = theColor;
	}
	
    
}
