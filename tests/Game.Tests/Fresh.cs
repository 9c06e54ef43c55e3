using System;
using System.IO;
using UnityEngine;

// A fresh engine and an empty save folder for each test; frames run as the host runs them.
public static class Fresh
{
    public static string Engine()
    {
        EngineLoop.Reset();
        string dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
        Resources.RootPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        EnvironmentController.reset();
        UnityEngine.Random.InitState(0);
        return dir;
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) EngineLoop.Step();
    }
}
