using UnityEngine;

// A wide trigger around the player: an enemy or enemy bullet entering it is a near miss, which alerts the cockpit
// pilot portrait.
public class NearMissTrigger : MonoBehaviour
{
    public float lastEnterTime = -1000f;

    static NearMissTrigger sharedInstance;
    public static NearMissTrigger instance
    {
        get
        {
            if (sharedInstance == null) sharedInstance = FindObjectOfType<NearMissTrigger>();
            return sharedInstance;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        Bullet bullet = other.GetComponentInParent<Bullet>();
        bool hostile = bullet != null ? !bullet.isExploded && !EnemyController.isPlayerBullet(bullet) : other.GetComponentInParent<EnemyController>() != null;
        if (!hostile) return;
        lastEnterTime = Time.time;
        if (Cockpit.visible && CockpitReactionPortrait.instance != null) CockpitReactionPortrait.instance.HostileApproach();
    }
}
