using UnityEngine;

public class AspectRatioContentSwapper : MonoBehaviour
{
   public GameObject contentFor9by16;
   public GameObject contentFor3by4;

   void panelWillMoveIn()
   {
      float screenAR = (float) Screen.width / (float) Screen.height;
      // 0.75 × √0.75 ≈ 0.6495.
      float cutoffAspectRatio = 0.75f * Mathf.Sqrt (0.75f);  //around 0.65, so a bit wider than 2:3 and a bit narrower than 9:16

      // The two conditions are complementary, so exactly one content object is active.
      contentFor9by16.SetActive (screenAR < cutoffAspectRatio);
      contentFor3by4.SetActive (screenAR >= cutoffAspectRatio);
   }
}
