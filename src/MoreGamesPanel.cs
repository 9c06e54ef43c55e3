using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the more-games catalogue (from the host the moreGamesURL setting names) on the panel; each
/// entry's button opens its store link.
/// </summary>
public class MoreGamesPanel : MonoBehaviour {

	public Transform listParent;
	public Button entryPrefab;
	public GameObject loadingText;
	bool initialised;

	void panelWillMoveIn() {
		loadingText.SetActive(true);
		// The first showing starts the worker; later ones refresh it (its cache answers for 12 hours).
		if (!initialised) {
			initialised = true;
			MoreGamesInterface.Init(EnvironmentController.stringForKey("moreGamesURL"), Application.platform.ToString(), showGames);
		} else {
			MoreGamesInterface.Refresh(showGames);
		}
	}

	void showGames(bool loaded) {
		MDebug.Log("[MORE GAMES] Catalogue loaded: " + loaded);
		loadingText.SetActive(false);
		if (!loaded) return;
		foreach (Transform old in listParent) {
			Destroy(old.gameObject);
		}
		foreach (GameEntity game in MoreGamesInterface.GetEntityList()) {
			Button entry = Instantiate(entryPrefab, listParent);
			entry.name = game.appID;
			entry.GetComponentInChildren<Text>(true).text = game.title + ": " + game.desc;
			Image logo = entry.GetComponent<Image>();
			if (logo != null) logo.sprite = game.logo;
			string link = game.store;
			entry.onClick.AddListener(() => Application.OpenURL(link));
			entry.gameObject.SetActive(true);
		}
	}
}
