/*
 * Makes this banner match a template's height and horizontal layout. The new height goes into the
 * RectTransform's sizeDelta.y, and the width is kept.
 */
using UnityEngine;
using UnityEngine.UI;

public class Banner : MonoBehaviour
{
   public float normalizedYPosition;
   public float height = 100;

   public void copyTemplate(Banner templateBanner)
   {
      height = templateBanner.height;
      RectTransform rt = GetComponent<RectTransform>();
      Vector2 sizeDelta = rt.sizeDelta;
      sizeDelta.y = height;
      rt.sizeDelta = sizeDelta;

      // Padding, spacing, alignment and expand flags are copied only when both this banner and the
      // template have a HorizontalLayoutGroup. Otherwise the layout step is silently skipped.
      updateHorizontalLayout(templateBanner.GetComponent<HorizontalLayoutGroup>());
   }

   void updateHorizontalLayout(HorizontalLayoutGroup template)
   {
      if (template == null)
      {
         return;
      }

      HorizontalLayoutGroup hlg = GetComponent<HorizontalLayoutGroup>();
      if (hlg == null)
      {
         return;
      }

      hlg.padding = template.padding;
      hlg.spacing = template.spacing;
      hlg.childAlignment = template.childAlignment;
      hlg.childForceExpandHeight = template.childForceExpandHeight;
      hlg.childForceExpandWidth = template.childForceExpandWidth;
   }
}
