using UnityEngine;
using UnityEngine.UI;

// The score panel's label: shows the round's score and follows PlayerScoreDidChange.
public class Score : MonoBehaviour
{
	public Text label;

	void OnEnable()
	{
		if (label == null) {
			label = GetComponentInChildren<Text>(true);
		}
		NotificationServer.instance.addObserver(gameObject, "PlayerScoreDidChange", updateScore);
		updateScore();
	}

	void OnDisable()
	{
		NotificationServer.instance.removeObserver(gameObject, "PlayerScoreDidChange");
	}

	void updateScore()
	{
		if (label != null) {
			label.text = EconomyController.playerScore().ToString();
		}
	}
}
