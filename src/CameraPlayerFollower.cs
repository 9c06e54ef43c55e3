/*
 * Declares the player target, right-side references, destination and horizontal position limits
 * that a camera follower works with.
 */
using UnityEngine;

public class CameraPlayerFollower : MonoBehaviour
{    
    [SerializeField] private Transform playerTarget;
    private Transform localTarget; //this is the camera

    public Transform rightRef;
    public Transform rightCullingBound;

    private Vector3 destination;

	public float minXPos = -6;
    public float maxXPos = 6;

    public float referenceWidth = 10.0f;
}
