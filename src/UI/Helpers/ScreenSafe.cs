using UnityEngine;

namespace UI.Helpers
{
	/// <summary>
	/// Keeps the menu layout clear of a notched screen's unsafe top and bottom edges by shrinking
	/// its rect by the insets.
	/// </summary>
	public class ScreenSafe : MonoBehaviour
	{
		public float topInset = 88f;
		public float bottomInset = 68f;

		void Start()
		{
			if (LODController.instance == null || !LODController.instance.IsIPhoneX())
				return;
			RectTransform rect = transform as RectTransform;
			if (rect == null)
				return;
			Vector2 size = rect.sizeDelta;
			size.y -= topInset + bottomInset;
			rect.sizeDelta = size;
			Vector2 position = rect.anchoredPosition;
			position.y += (bottomInset - topInset) * 0.5f;
			rect.anchoredPosition = position;
		}
	}
}
