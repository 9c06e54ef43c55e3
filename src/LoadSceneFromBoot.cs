/*
 * Runs the boot scene. It parks the logo offscreen, bootstraps build-time settings and
 * leaderboards, and sets the log level from the environment. After a delay it slides the logo in
 * and loads the next scene while the backdrop fades in.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class LoadSceneFromBoot : MonoBehaviour {

	public LogoMover logoMover;
	public BuildTimePrefabulator prefabulator;

	void Start () {
		logoMover.goToOffscreenStart();
		logoMover.hideBackdrop();

		MDebug.LogBlue ("[GAMECONTROL] loading build time args..");
		prefabulator.bootstrap ();

		MDebug.LogBlue ("[GAMECONTROL] starting leaderboards..");
		LeaderboardController.instance.bootstrap ();

		if (EnvironmentController.boolForKey ("verboseLogging")) {
			MDebug.SetLogLevel(MDebug.LogLevel.verbose);
		} else {
			MDebug.SetLogLevel(MDebug.LogLevel.normal);
		}

		// App store demo builds hold the logo 1.5 seconds instead of 3 before it moves in.
		if (EnvironmentController.boolForKey ("isappstoredemo")) {
			StartCoroutine(LoadScene (1.5f, 0.25f));
		} else {
			StartCoroutine(LoadScene (3f, 0.25f));
		}
	}


	IEnumerator LoadScene (float t_logo, float t_back) {
		yield return new WaitForSeconds (t_logo);
		logoMover.moveIn(false);
		yield return new WaitForSeconds (t_back);
		// Single mode replaces the boot scene with build index 1.
		AsyncOperation async =  SceneManager.LoadSceneAsync(1, LoadSceneMode.Single);
		logoMover.fadeInBackdrop ();
		while (!async.isDone) {
			yield return null;
		}
		MDebug.LogGreen ("[GAME FLOW] main scene loaded");
	}
}
