/*
 * Hides a UI element by moving it far to the right, to x = 100000, and shows it again at x = 0.
 * Its width is 2000 when wide mode applies and otherwise the width read in Start.
 */
using UnityEngine;

public class WorldUIParker : MonoBehaviour {
    float normalWidth;

    bool initialised;
    RectTransform rtf;

    void Start() {
        rtf = this.transform as RectTransform;
        initialised = true;
        normalWidth = rtf.sizeDelta.x;

        NotificationServer.instance.addObserver(this.gameObject, "TutorialWillStartNotification", () => {
            // When a tutorial starts, landscape screens get the 2000 width.
            rtf.sizeDelta = new Vector2((Screen.width > Screen.height) ? 2000f : normalWidth, rtf.sizeDelta.y);
        });
    }

    /// <summary>
    /// Relies on rtf being set in Start, so this must not be called before Start runs.
    /// </summary>
    public void park() {
        Vector3 v = this.transform.localPosition;
        v.x = 100000f;
        this.transform.localPosition = v;

        rtf.sizeDelta = new Vector2(DebugSettings.fullWidescreenIsOn ? 2000f : normalWidth, rtf.sizeDelta.y);
    }

    public void show() {
        Vector3 v = this.transform.localPosition;
        v.x = 0f;
        this.transform.localPosition = v;
        rtf.sizeDelta = new Vector2(DebugSettings.fullWidescreenIsOn ? 2000f : normalWidth, rtf.sizeDelta.y);
    }

}
