/*
 * Keeps an orthographic camera's size at half a UI rect's height times its x scale, also in edit
 * mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OrthoCameraToUICameraSizeMatcher : MonoBehaviour
{
	public Camera theCamera;
	public RectTransform uiRect;

	void Update () {
		theCamera.orthographicSize = uiRect.rect.height * uiRect.localScale.x / 2;
	}
}
