/*
 * Shows a level as a row of icons, filled up to the level and empty after it, and can animate one
 * icon's scale along a curve.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterLevelUI : MonoBehaviour
{
  public GameObject[] levelIcons;
  public AnimationCurve scaleCurve;
  public Sprite emptyIcon;
  public Sprite filledIcon;
  

  public void fillIcons(int levelToFill)
  {
    if ( levelToFill > levelIcons.Length )
    {
      MDebug.LogError("[CharacterLevelUI] Trying to fill more level icons than are available.");
    }

    // Clearing out the icons
    for (int i = 0; i < levelIcons.Length; i++)
    {
      levelIcons[i].GetComponent<Image>().sprite = emptyIcon;
    }

    // Filling the icons
    if (levelToFill > 0)
    {
      for (int i = 0; i < levelToFill; i++)
      {
        levelIcons[i].GetComponent<Image>().sprite = filledIcon;
      }
    }
  }

  public void popIcon(int levelToPop)
  {
    if( levelToPop > levelIcons.Length )
    {
      MDebug.LogError("[CharacterLevelUI] Trying to pop a level icon that isn't available. ");
    }

    // levelToPop is used directly as a zero-based index into levelIcons.
    var iconHolder = levelIcons[levelToPop];
    var scale = iconHolder.transform.localScale;
    var startingVal = new Vector3(2.0f,2.0f,2.0f);
    // Over half a second, each axis is set to scaleCurve at the current progress, so the curve's
    // values become the icon's scale and x, y and z stay equal.
    AnimationHelper.lerpMe(this, 0.5f, (float lerpValue) =>
    {
      scale.x = scaleCurve.Evaluate(lerpValue);
      scale.y = scaleCurve.Evaluate(lerpValue);
      scale.z = scaleCurve.Evaluate(lerpValue);
      iconHolder.transform.localScale = scale;
    });
  }

}
