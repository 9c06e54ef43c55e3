/*
 * Scrolls the renderer's main texture offset every frame by xSpeed and ySpeed per second, wrapping
 * each component after it passes plus or minus 1.
 */
using UnityEngine;

public class UVAnimator : MonoBehaviour
{
	//+++ properties
	public float xSpeed;
    public float tiles = 20;
    public float ySpeed = 1;
    
	//+++ instance variables
    Vector2 uvOffset;

	void Start ()
	{
	}
	
	void Update ()
    {
        uvOffset.x += xSpeed * Time.deltaTime;
        uvOffset.y += ySpeed * Time.deltaTime;
        GetComponent<Renderer>().material.mainTextureOffset = uvOffset;
        // Wrapping happens after the assignment, so the applied offset can overshoot 1 by one
        // frame's step.
        if (uvOffset.y > 1)
        {
            uvOffset.y -= 1;
        }
        if (uvOffset.y < -1)
        {
            uvOffset.y += 1;
        }

        if (uvOffset.x > 1)
        {
            uvOffset.x -= 1;
        }
        if (uvOffset.x < -1)
        {
            uvOffset.x += 1;
        }
	}
}
