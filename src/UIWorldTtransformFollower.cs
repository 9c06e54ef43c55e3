/*
 * Each frame, pins this UI element to the screen position of a world transform as seen through the
 * given camera, plus a fixed screen-space offset; the RectTransform is fetched on first use.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIWorldTtransformFollower : MonoBehaviour
{
    public Camera theCamera;
    public Vector3 offset = Vector3.zero;
    public Transform transformToFollow;
    RectTransform myRect;

    void Update()
    {
        if(myRect == null)
            myRect = GetComponent<RectTransform>();

        Vector3 screenPoint = theCamera.WorldToScreenPoint(transformToFollow.position);
        myRect.position = screenPoint + offset;
    }
}
