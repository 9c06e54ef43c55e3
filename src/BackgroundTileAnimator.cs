/*
 * Fits a renderer just inside the camera's far clip plane so it fills the view, then scrolls its
 * tiled texture each frame. placeAndSize sets position, scale and tile count. It runs in edit mode
 * through OnDrawGizmos and again whenever the material is obtained. Update moves the texture
 * offset by xSpeed and ySpeed. Because sharedMaterial is used, every renderer sharing that
 * material scrolls with it.
 */
using UnityEngine;
using Ellavex;

public class BackgroundTileAnimator : MonoBehaviour
{
   public Camera myCamera;
   public float tiles = 5;
   public float xSpeed;
   public float ySpeed = 1.0f;

   public float aspectWidth = 100f;
   public float aspectHeight = 200f;

   public bool preserveAspect = false;

   public float farClipOffset = -0.1f;

   void OnDrawGizmos()
   {
      if (myCamera != null && myCamera.enabled && !Application.isPlaying)
      {
         mat = GetComponent<Renderer>().sharedMaterial;

         placeAndSize();
      }
   }

   Vector2 uvOffset;
   Material mat;

   void OnEnable()
   {
      mat = GetComponent<Renderer>().sharedMaterial;

      if (mat != null)
      {
         placeAndSize();
      }
   }

   public void placeAndSize()
   {
      float dist = myCamera.farClipPlane;
      // farClipOffset is a fraction of the far distance. For example, a far plane of 100 with an
      // offset of -0.1 gives 90.
      dist += dist * farClipOffset;

      // Cameras with a viewport narrower than 10% of the screen leave the transform untouched.
      if (myCamera.rect.size.x < 0.1f)
      {
         return;
      }

      Vector3 worldLowerLeft = myCamera.ViewportToWorldPoint(new Vector3(0, 0, dist));
      Vector3 worldLowerRight = myCamera.ViewportToWorldPoint(new Vector3(1, 0, dist));
      Vector3 worldUpperRight = myCamera.ViewportToWorldPoint(new Vector3(1, 1, dist));

      // Sits just in front of the measured corner depth.
      Vector3 scenePosition = new Vector3(0, 0, dist - 0.01f); // this is so tiny that it doesn't matter

      transform.localPosition = scenePosition;

      float sceneHeight = Vector3.Distance(worldUpperRight, worldLowerRight);
      float sceneWidth = Vector3.Distance(worldLowerRight, worldLowerLeft);

      if (preserveAspect)
      {
         // The measured size is stretched along the longer aspect side. With the defaults 100×200,
         // the height becomes sceneHeight × 2 while the width stays sceneWidth.
         if (aspectHeight > aspectWidth)
         {
            var scales = sceneHeight * (aspectHeight / aspectWidth);
            transform.localScale = new Vector3(sceneWidth, scales, 1.0f);
         }
         else
         {
            var scales = sceneWidth * (aspectWidth / aspectHeight);
            transform.localScale = new Vector3(scales, sceneHeight, 1.0f);
         }
      }
      else
      {
         Vector3 scale = new Vector3(sceneWidth, sceneHeight, 1.0f);
         transform.localScale = scale;
      }

      uvOffset = Vector2.zero;

      // Tile counts use the measured scene size, not the stretched scale. For example, a 5×10 view
      // with tiles 5 gives 2.5 × 5.
      float xTile = (sceneWidth / sceneHeight) * tiles;
      mat.mainTextureScale = new Vector2(xTile, tiles);
   }

   // Update is called once per frame
   void Update()
   {
      if (mat == null)
      {
         // Picks up a material that was missing at enable time, and sizes the quad once it is
         // found.
         mat = GetComponent<Renderer>().sharedMaterial;

         if (mat != null)
         {
            placeAndSize();
         }
         else
         {
            return;
         }
      }

      uvOffset.x += xSpeed * Time.deltaTime;
      uvOffset.y += ySpeed * Time.deltaTime;
      mat.mainTextureOffset = uvOffset;

      // Wrapping by a whole unit keeps the offset small. For a repeating texture, a whole-unit
      // shift looks the same.
      if (uvOffset.y > 1.0f)
      {
         uvOffset.y -= 1.0f;
      }

      if (uvOffset.y < -1.0f)
      {
         uvOffset.y += 1.0f;
      }

      if (uvOffset.x > 1.0f)
      {
         uvOffset.x -= 1.0f;
      }

      if (uvOffset.x < -1.0f)
      {
         uvOffset.x += 1.0f;
      }
   }
}
