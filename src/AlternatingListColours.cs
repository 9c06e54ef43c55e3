/*
 * Two frames after move-in, colours the Image on each active child in turn, cycling through
 * colors. Inactive children and those without an Image are skipped without using up a colour, so
 * colours [A, B] over children active, inactive, active give A, B.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlternatingListColours : MonoBehaviour
{
   public Color[] colors;

   void panelWillMoveIn()
   {
      AnimationHelper.playAfterFrames(this, 2, () =>
      {
         int colorNum = 0;
         for (int i = 0; i < transform.childCount; i++)
         {
            if (!transform.GetChild(i).gameObject.activeSelf)
               continue;

            Image image = transform.GetChild(i).GetComponent<Image>();
            if (!image)
               continue;

            image.color = colors[colorNum];
            colorNum = (colorNum + 1) % colors.Length;
         }
      });
   }
}
