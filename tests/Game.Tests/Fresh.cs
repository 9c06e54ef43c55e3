using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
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
    // "alive" flag, which a process sets once, cleared so the new scene's controller is found; so is the panel
    // navigation's list of top back buttons, looked up once a process.
    public static void Restart()
    {
        EngineLoop.Reset();
        typeof(GameController).GetField("isAlive", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        PanelUINavigation.backButtons = null;
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) EngineLoop.Step();
    }
}

// The game started the way the host starts it, on a save folder, its random numbers from seed 0 (runs repeat).
public static class Play
{
    public static Host.GameHost Start(string dataDir, params string[] flags)
    {
        Fresh.Restart();
        var args = new System.Collections.Generic.List<string> { "--data", dataDir, "--seed", "0" };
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
        foreach (var arg in new[] { "--data", dataDir, "--seed", "0" }) start.ArgumentList.Add(arg);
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

    // A save folder past the tutorial (a first start plays it) on a fresh engine, copied from one seeded folder per test process.
    public static string PastTutorial()
    {
        if (seeded == null)
        {
            seeded = Fresh.Engine();
            Run(seeded, "frames 600");
        }
        string dir = Fresh.Engine();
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

// A server the game calls, stood in on 127.0.0.1 (a free port) for the length of one test.
public sealed class StandInServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    public readonly string Url;
    public readonly List<string> Requests = new List<string>();

    public StandInServer(Func<HttpListenerRequest, string, string> answer)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(Url);
        listener.Start();
        System.Threading.Tasks.Task.Run(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch { return; }
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                lock (Requests) Requests.Add(context.Request.Url.AbsolutePath + " " + body);
                string reply = answer(context.Request, body);
                if (reply == null) context.Response.StatusCode = 404;
                byte[] bytes = Encoding.Latin1.GetBytes(reply ?? "");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        });
    }

    public static Dictionary<string, string> Form(string body) =>
        body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
            .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");

    public void Dispose() { listener.Stop(); listener.Close(); }
}
