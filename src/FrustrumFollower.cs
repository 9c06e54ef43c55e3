/*
 * Places this object where a ray through a chosen viewport point of playerCamera hits a collider
 * in playerInputMask, within 1000 units. In the editor it recomputes on every gizmo draw. In play
 * it recomputes one frame after CameraPositionWasChanged or FirstPlayerInputNotification.
 */
using UnityEngine;

public class FrustrumFollower : MonoBehaviour {

	public Camera playerCamera;
	public LayerMask playerInputMask;
	public bool scaleWithUI;
	private Ray raycastRay;
	private RaycastHit theHit;
	/// <summary>
	/// The default (1, 1) is the top-right corner of the viewport.
	/// </summary>
	public Vector2 viewportPosition = Vector2.one;

	void OnDrawGizmos() {
		if(!Application.isPlaying){
			setFrustrumPosition();
		}
	}

	void Start () {
		NotificationServer.instance.addObserver(gameObject, "CameraPositionWasChanged", updateFrustrumPosition);
        NotificationServer.instance.addObserver(gameObject, "FirstPlayerInputNotification", updateFrustrumPosition);

        //turn off a leftover meshrenderer so we don't cast a shadow
        if(GetComponent<MeshRenderer>() != null) GetComponent<MeshRenderer>().enabled = false;
	}

	void updateFrustrumPosition(){
        AnimationHelper.playOnNextFrame(this, setFrustrumPosition);
	}

	public void setFrustrumPosition(){

        if (playerCamera == null) {
            return;
        }

		Vector3 modifiedCamPos = viewportPosition;

        raycastRay = playerCamera.ViewportPointToRay(modifiedCamPos);
        // On a miss the object keeps its last position.
        if(Physics.Raycast(raycastRay, out theHit, 1000f, playerInputMask)){

            transform.position = theHit.point;
        }
	}
}
