/*
 * Keeps the listed objects hidden except while the game is paused. OnEnable hides them, then
 * listens for the pause and unpause notifications to show or hide them. OnDisable removes both
 * observers.
 */
using UnityEngine;

public class ActivateOnPause : MonoBehaviour
{

   public GameObject[] objectsToActivate;

   void OnEnable()
   {
      setObjects(false);
      NotificationServer.instance.addObserver(gameObject, "PauseGameNotification", delegate()
      {
         setObjects(true);
      });

      NotificationServer.instance.addObserver(gameObject, "UnpauseGameNotification", delegate()
      {
         setObjects(false);
      });
   }

   void OnDisable()
   {
      NotificationServer.instance.removeObserver(gameObject, "PauseGameNotification");
      NotificationServer.instance.removeObserver(gameObject, "UnpauseGameNotification");
   }

   void setObjects(bool active)
   {
      for (int i = 0; i < objectsToActivate.Length; i++)
      {
         objectsToActivate[i].SetActive(active);
      }
   }
}
