/*
 * A MonoBehaviour whose only method, Update, is empty and does nothing.
 */
using UnityEngine;

public class GamecenterWrapper : MonoBehaviour {
    void Update() {
    }
}
