/*
 * Logs the object's name and world position every frame.
 */
using UnityEngine;

public class whereAmI : MonoBehaviour {
    void Update() { MDebug.Log(name + " is at " + transform.position, this); }
}
