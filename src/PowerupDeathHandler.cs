using UnityEngine;

// On a gift enemy: when it dies, asks for a powerup collectable where it died.
public class PowerupDeathHandler : MonoBehaviour
{
    void enemyDidDie()
    {
        NotificationServer.instance.postNotification("SpawnCollectableNotification", transform.position);
    }
}
