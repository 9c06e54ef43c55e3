/*
 * A poolable character head type that adds nothing to its base class.
 */
using UnityEngine;

public class CharacterHead : MonoBehaviourThatPools {
	
}
