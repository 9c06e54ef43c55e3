/*
 * Pooled terrain piece with a fixed pool key and a geometry transform.
 */
using UnityEngine;

public class TerrainFeature : MonoBehaviourThatPools
{
	//+++ instance variables
	public Transform geometry;

	//+++ overrides
	public override string poolKey()
	{
		return "killonpooling";
	}
}
