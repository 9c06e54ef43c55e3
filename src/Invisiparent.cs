/*
 * Draws an editor gizmo in the chosen color at its position: an arrow following its rotation, or a
 * cross, scaled by size.
 */
using UnityEngine;
using Ellavex;

public class Invisiparent : MonoBehaviour {
	
	public bool drawsArrow;
	public float size = 1;
	public bool showsGizmo = true;
	public Color color = Color.yellow;
	
	void OnDrawGizmos(){
		if(!showsGizmo){ return; }
		Gizmos.color = color;
		Vector3 position = transform.position;
		if(drawsArrow){
			position.DrawArrow(transform.rotation, size);
		} else {
			position.DrawCross(size);
		}
	}
}
