/*
 * Scrolls an ocean texture whose vertical speed depends on game state. currentYSpeed starts at 0,
 * switches to fitOutySpeed on a restart notification and to ySpeed on the first player input.
 * Update advances and wraps the offset on the shared material obtained in OnEnable. placeAndSize
 * only moves the object to the fixed scenePosition.
 */
using UnityEngine;

public class BackgroundTileAnimatorOcean : MonoBehaviour
{

   public Camera myCamera;
   public float tiles = 5;
   public float xSpeed;
   public float ySpeed = 1.0f;
   public float fitOutySpeed = -0.05f;
   public Vector3 scenePosition;

   private float currentYSpeed;


   void Start()
   {
      NotificationServer.instance.addObserver(gameObject, "GameShouldRestartNotification", GameShouldRestartNotification);
      NotificationServer.instance.addObserver(gameObject, "FirstPlayerInputNotification", FirstPlayerInputNotification);
   }

   void OnDrawGizmos()
   {
      if (myCamera != null && myCamera.enabled && !Application.isPlaying)
      {
         mat = GetComponent<Renderer>().sharedMaterial;

      }
   }

   Vector2 uvOffset;
   Material mat;

   void OnEnable()
   {
      mat = GetComponent<Renderer>().sharedMaterial;
   }

   public void GameShouldRestartNotification()
   {
      currentYSpeed = fitOutySpeed;
   }

   public void FirstPlayerInputNotification()
   {
      currentYSpeed = ySpeed;
   }

   public void placeAndSize()
   {
      transform.localPosition = scenePosition;
   }

   // Update is called once per frame
   void Update()
   {
      uvOffset.x += xSpeed * Time.deltaTime;
      // Uses the state-driven speed rather than ySpeed, so nothing scrolls vertically before
      // either notification arrives.
      uvOffset.y += currentYSpeed * Time.deltaTime;
      mat.mainTextureOffset = uvOffset;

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
