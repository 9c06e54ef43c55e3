using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the player's score in the score panel's label, from its first showing on as the score changes.
/// Unity constructs MonoBehaviours itself, so the constructor does nothing.
/// </summary>
public class Score : MonoBehaviour
{
	public Text label;

	public Score()
	{
	}
		
	void Start()
	{
		System.Action show = () => label.text = EconomyController.playerScore().ToString();
		NotificationServer.instance.addObserver(gameObject, "PlayerScoreDidChange", show);
		// A new round clears the score without a change note.
		NotificationServer.instance.addObserver(gameObject, "GameShouldClearNotification", show);
		show();
	}

	void Update()
	{
	}
}
