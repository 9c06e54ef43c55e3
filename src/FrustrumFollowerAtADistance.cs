/*
 * Places this object at the point seen through a chosen viewport position of theCamera, at
 * distance units in front of the camera. It recomputes on enable, on start, during editor gizmo
 * drawing, and on CameraPositionWasChanged when scaleWithUI is set.
 */
using UnityEngine;

public class FrustrumFollowerAtADistance : MonoBehaviour {
	
	public Camera theCamera;
	public float distance;
	private Ray raycastRay;
	public Vector2 viewportPosition = Vector2.one;
	public bool scaleWithUI;
	
	void OnDrawGizmos(){
		if(!Application.isPlaying){
			if(theCamera == null){
				return;
			}
			
			// In the editor, a viewport narrower than 1% of the screen is skipped.
			if(theCamera.rect.size.x < 0.01f){
				return;
			}
			
			setFrustrumPosition();
		}
	}
	
	void OnEnable(){
		setFrustrumPosition();
	}
	
	void Start () {
		setFrustrumPosition();
		if(scaleWithUI){
			NotificationServer.instance.addObserver(gameObject, "CameraPositionWasChanged", setFrustrumPosition);
		}
	}
	
	void updateFrustrumPosition(){
        AnimationHelper.playOnNextFrame(this, setFrustrumPosition);
	}
	
	public void setFrustrumPosition () {
		var rightFar = theCamera.ViewportToWorldPoint(new Vector3(1, 0, distance));
		var leftFar = theCamera.ViewportToWorldPoint(new Vector3(0, 0, distance));
		var rightNear = theCamera.ViewportToWorldPoint(new Vector3(1, 1, distance));
		
		// Bottom-right, bottom-left and top-right viewport points at the same depth define a plane
		// facing the camera at that depth.
		var farPlane = new Plane(rightFar, leftFar, rightNear);
		
		Vector3 modifiedCamPos = viewportPosition;

        raycastRay = theCamera.ViewportPointToRay(modifiedCamPos);
		
		float hitDist;
		if(farPlane.Raycast(raycastRay, out hitDist)){
			transform.position = raycastRay.GetPoint(hitDist);
		}
	}
}
