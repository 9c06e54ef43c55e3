using System;
using System.IO;
using UnityEngine;

// A fresh engine and an empty save folder for each test; frames run as the host runs them.
public static class Fresh
{
    public static string Engine()
    {
        Restart();
        string dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
        Resources.RootPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        EnvironmentController.reset();
        UnityEngine.Random.InitState(0);
        return dir;
    }

    // A start in this process stands for a new player process: the engine afresh, and the game controller's static
    // "alive" flag, which a process sets once, cleared so the new scene's controller is found.
    public static void Restart()
    {
        EngineLoop.Reset();
        typeof(GameController).GetField("isAlive", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) EngineLoop.Step();
    }
}

// The game started the way the host starts it, on a save folder.
public static class Play
{
    public static Host.GameHost Start(string dataDir, params string[] flags)
    {
        Fresh.Restart();
        var args = new System.Collections.Generic.List<string> { "--data", dataDir };
        args.AddRange(flags);
        return new Host.GameHost(args.ToArray(), out _);
    }

    // A whole run of the host program in its own process (a restart starts afresh), fed typed commands.
    public static string Run(string dataDir, string commands, params string[] flags)
    {
        var start = new System.Diagnostics.ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            WorkingDirectory = System.AppContext.BaseDirectory,
        };
        start.ArgumentList.Add(typeof(Host.GameHost).Assembly.Location);
        start.ArgumentList.Add("--data");
        start.ArgumentList.Add(dataDir);
        foreach (var flag in flags) start.ArgumentList.Add(flag);
        using var process = System.Diagnostics.Process.Start(start);
        process.StandardInput.Write(commands + "\nquit\n");
        process.StandardInput.Close();
        var errors = process.StandardError.ReadToEndAsync();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    static string seeded;

    // A save folder past the tutorial (a first start plays it), copied afresh from one seeded folder per test process.
    public static string PastTutorial()
    {
        if (seeded == null)
        {
            seeded = Fresh.Engine();
            Run(seeded, "frames 600");
        }
        string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gametest-" + System.Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(dir);
        foreach (var file in System.IO.Directory.GetFiles(seeded)) System.IO.File.Copy(file, System.IO.Path.Combine(dir, System.IO.Path.GetFileName(file)));
        return dir;
    }

    // A panel's section of a screen print: its header line and its indented lines; null when it is not shown.
    public static string Panel(string screen, string name)
    {
        var m = System.Text.RegularExpressions.Regex.Match(screen, @"\[" + System.Text.RegularExpressions.Regex.Escape(name) + @"\]\n((  .*\n)*)");
        return m.Success ? m.Value : null;
    }
}
