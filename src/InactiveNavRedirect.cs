/*
 * Holds a primary and a backup Selectable reference and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class InactiveNavRedirect : MonoBehaviour {
	public Selectable redirectTarget;
	public Selectable backupRedirectTarget;
}
