/*
 * Makes a trail dot fully opaque, then fades its alpha to 0 with an ease-in over fadeTime and
 * deactivates it. The Graphic is looked up on the first call and reused, and only alpha changes
 * while the color's RGB are kept.
 */
using UnityEngine;
using UnityEngine.UI;
using Ellavex;

public class FingerPathDot : MonoBehaviour
{
    UnityEngine.UI.Graphic theGraphic;
    private bool firstCall = true;

    public void resetDot(float fadeTime)
    {
        if (firstCall)
        {
            theGraphic = GetComponent<Graphic>();
            firstCall = false;
        }
        Color theColor = theGraphic.color;
        theColor.a = 1;
        theGraphic.color = theColor;


        AnimationHelper.lerpMe(this, fadeTime,(lerpValue) =>
        {
            theColor.a = Mathf.Lerp(1,0, lerpValue);
            theGraphic.color = theColor;
        }, () =>
        {
            theColor.a = 0;
            theGraphic.color = theColor;
            gameObject.SetActive(false);
        }, SingletonMonobehaviour<AnimationHelper>.Instance.easeIn);
    }
}
