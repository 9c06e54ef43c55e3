/*
 * When PaxMode is on, just before its panel moves in, it makes every active child Image fully
 * transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvisibleButtonInPaxMode : MonoBehaviour {
	private void panelWillMoveIn(){
		if (ConfigurationController.PaxMode)
		{
			Image[] images = this.GetComponentsInChildren<Image>();
			foreach (Image img in images)
			{
				img.color = Color.clear;
			}
		}
	}
}
