/*
 * An empty MonoBehaviour with no fields or methods, useful only as a component to attach.
 */
using UnityEngine;

public class IgnoreInNavigation : MonoBehaviour {
}
