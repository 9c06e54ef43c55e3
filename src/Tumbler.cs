/*
 * Spins the object about rotateVector at speed degrees per second.
 */
using UnityEngine;

public class Tumbler : MonoBehaviour 
{
	public float speed = -10f;
	public Vector3 rotateVector = new Vector3(0f,1f,0f);

	void Update()
	{
		transform.Rotate(rotateVector, speed * Time.deltaTime);
	}
}
