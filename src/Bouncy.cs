/*
 * Both Unity callbacks here have empty bodies, so this component runs no logic.
 */
using UnityEngine;

public class Bouncy : MonoBehaviour {
	
	void Start () {
	}

	void Update () {

	}
}
