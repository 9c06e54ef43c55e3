/*
 * Reports online or offline by sending a GET to a URL from the config. The URL is
 * "internetCheckURL", with "configURL" as the fallback. Exactly one callback runs, from a
 * coroutine on the given host, and network or HTTP errors count as offline.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

// Probes the URL the config names ("internetCheckURL", else "configURL"); no URL counts as offline.
public static class DownloadHelper {

	public static void checkInternetConnection(MonoBehaviour host, Action onSuccess, Action onFailure) {
		string url = EnvironmentController.stringForKey("internetCheckURL");
		if (string.IsNullOrEmpty(url)) {
			url = EnvironmentController.stringForKey("configURL");
		}
		host.StartCoroutine(probe(url, onSuccess, onFailure));
	}

	private static IEnumerator probe(string url, Action onSuccess, Action onFailure) {
		if (string.IsNullOrEmpty(url)) {
			// Waiting one frame means onFailure never fires synchronously inside
			// checkInternetConnection, even when no URL is configured.
			yield return null;
			if (onFailure != null) onFailure();
			yield break;
		}
		UnityWebRequest www = UnityWebRequest.Get(url);
		yield return www.SendWebRequest();
		if (www.isNetworkError || www.isHttpError) {
			if (onFailure != null) onFailure();
		} else {
			if (onSuccess != null) onSuccess();
		}
	}
}
