/*
 * Holds only a combined version number set in the inspector and has no behaviour of its own.
 */
using UnityEngine;

public class DisableUntilAppVersion : MonoBehaviour {
    [Tooltip("Compares against the two digit version number for the app so 2.1 == 21 etc")]
    public int combinedVersionNumberToShow;
}
