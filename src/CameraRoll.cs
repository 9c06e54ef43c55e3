/*
 * Each LateUpdate, smoothly turns this transform toward the player while ignoring the player's x
 * offset. The turn speeds up briefly after a restart.
 */
using UnityEngine;

public class CameraRoll : MonoBehaviour
{   
    [SerializeField] private Transform playerTarget;
    private Transform localTarget; //this is the camera
    private Vector3 derivedTargetPos;
    private float resetSpeed = 1f;

    // Use this for initialization
    void Start()
    {
        localTarget = transform;
        NotificationServer.instance.addObserver(gameObject, "GameShouldRestartNotification", restartGameNotification);
    }

    void restartGameNotification(object note) {
        resetSpeed = 5f;
        AnimationHelper.playAfterDelay(this, 0.5f, () => {
            resetSpeed = 1f;
        });
    }

    // Update is called once per frame
    void LateUpdate()
    {
        derivedTargetPos = playerTarget.position;
        // Using the camera's own x leaves the look direction with no sideways component, so the
        // camera only pitches and never yaws toward the player.
        derivedTargetPos.x = localTarget.position.x;
        
        // Slerp by deltaTime times resetSpeed closes a fixed fraction of the gap each frame: about
        // 1/60 at 60 fps normally, and about 5/60 during the half second after a restart.
        localTarget.rotation = Quaternion.Slerp(localTarget.rotation, Quaternion.LookRotation(derivedTargetPos - localTarget.position), Time.deltaTime * resetSpeed);
    }
}
