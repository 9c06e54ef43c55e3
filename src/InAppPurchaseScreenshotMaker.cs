using System;
using System.IO;
using UnityEngine;
using Ellavex;

/// <summary>
/// Saves store screenshots of the carousel under screenshots/inapp_&lt;time&gt; in the documents folder.
/// </summary>
public class InAppPurchaseScreenshotMaker
{
	public string inAppDir;

	public InAppPurchaseScreenshotMaker()
	{
		inAppDir = "inapp_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
	}

	public void screenshot(string dir, string name)
	{
		string path = SystemHelper.documentFilePath(Path.Combine("screenshots", dir, name + ".png"));
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		MDebug.Log("[SCREENSHOT] " + path);
		ScreenCapture.CaptureScreenshot(path, 1);
	}
}
