// The host's typed commands: the player's input and the screen (the renderer's stand-in).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Drives the game one engine frame at a time from typed text commands, keeping the pointer
    /// state (touch position and pressed object) between commands so that touch, drag and lift work
    /// together as one gesture.
    /// </summary>
    public class GameHost
    {
        /// <summary>
        /// Becomes true on the quit command or when EngineLoop reports a quit request; once it is
        /// set, Frames steps nothing more.
        /// </summary>
        public bool Finished { get; private set; }
        /// <summary>
        /// The last pointer position in screen pixels, starting at (0,0); drag measures its delta
        /// from it, and lift and click send their events at it.
        /// </summary>
        Vector2 touchPosition;
        /// <summary>
        /// The object that got pointer down from the last touch; drag sends drag events to it and
        /// lift clears it, so a drag with nothing pressed starts a new press.
        /// </summary>
        GameObject pressed;

        // Flags: -Flag value (build-time flags into BuildTimeConfig.flags, e.g. -ispaxdemo YES), --data DIR (default
        // ./userdata), --language NAME, --desktop (the desktop player and build), --seed N (the engine's random numbers
        // from seed N, for repeatable draws; else they differ each start), --route NAME=ADDRESS (a server name the game's
        // code fixes, sent to a stand-in on this machine), and a file of commands as the last plain argument.
        public GameHost(string[] args, out string scriptPath)
        {
            // Stays null when there is no plain argument; with several plain arguments the last
            // one wins, because each one overwrites it.
            scriptPath = null;
            string dataPath = "userdata";
            bool desktop = false;
            // Emptied first so that only this argument list's flags are present.
            BuildTimeConfig.flags.Clear();
            // Element 0 of the real command line (the program) comes first, so the list the game
            // sees has the usual shape.
            var commandLine = new List<string> { Environment.GetCommandLineArgs()[0] };
            // Flags that take a value consume the next argument with ++i; "--data" as the last
            // argument throws, while a trailing "-Flag" with no value falls through to scriptPath.
            // Example: "-isPCversion NO run.txt" sets flags["-isPCversion"]="NO" and scriptPath
            // "run.txt", and "-mode=fast" goes only to the game's command line.
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                if (a == "--data") dataPath = args[++i];
                else if (a == "--language") Application.systemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), args[++i], true);
                else if (a == "--desktop") desktop = true;
                else if (a == "--seed") UnityEngine.Random.InitState(int.Parse(args[++i]));
                else if (a == "--route") { string[] route = args[++i].Split('='); UnityEngine.Networking.UnityWebRequest.routes[route[0]] = route[1]; }
                else if (a.StartsWith("-") && a.Contains('=')) commandLine.Add(a);   // `-name=value`: left to the game
                else if (a.StartsWith("-") && i + 1 < args.Length) BuildTimeConfig.flags[a] = args[++i];
                else scriptPath = a;
            }
            // The game reads its own command line (Environment.GetCommandLineArgs): a player's holds the program and the
            // `-name=value` arguments, none of the host's flags.
            typeof(Environment).GetField("s_commandLineArgs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, commandLine.ToArray());
            // With --desktop the engine reports a Linux player on a non-mobile platform; otherwise
            // it reports Android as a mobile platform.
            Application.platform = desktop ? RuntimePlatform.LinuxPlayer : RuntimePlatform.Android;
            Application.isMobilePlatform = !desktop;
            if (desktop)
            {
                // Only a default, so "-isPCversion" given on the command line keeps its own value.
                if (!BuildTimeConfig.flags.ContainsKey("-isPCversion")) BuildTimeConfig.flags["-isPCversion"] = "YES";
            }
            // The directory is created first and then stored as an absolute path, so the game's
            // saves and the prefs command read the same folder.
            Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = Path.GetFullPath(dataPath);
            if (desktop) Screen.RestoreSaved();
            // The scenes must be registered before index 0, the boot splash, is loaded.
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }

        /// <summary>
        /// Steps up to n frames, stopping early once Finished is set; a zero or negative n steps
        /// nothing.
        /// </summary>
        public void Frames(int n)
        {
            for (int i = 0; i < n && !Finished; i++)
            {
                EngineLoop.Step();
                // Checked after every step, so no frame runs after a quit request.
                if (EngineLoop.QuitRequested) Finished = true;
            }
        }

        /// <summary>
        /// Returns the text output of screen, prefs and errors, and "" for everything else; blank
        /// lines and lines starting with # do nothing.
        /// </summary>
        public string Run(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return "";
            // The remaining words are joined back with single spaces, so names containing spaces
            // work: "click dismiss button" gives arg "dismiss button".
            string arg = parts.Length > 1 ? string.Join(" ", parts.Skip(1)) : "";
            switch (parts[0])
            {
                case "frames": Frames(int.Parse(arg)); break;
                // Seconds are converted at 60 frames per second with invariant-culture parsing, so
                // "wait 0.5" steps 30 frames whatever the locale.
                case "wait": Frames((int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) * 60)); break;
                case "click": return Click(arg);
                // The key is held for one frame and released for one more, two frames in all.
                case "key": Input.SetKey(ParseKey(arg), true); Frames(1); Input.SetKey(ParseKey(arg), false); Frames(1); break;
                case "hold": Input.SetKey(ParseKey(arg), true); Frames(1); break;
                case "release": Input.SetKey(ParseKey(arg), false); Frames(1); break;
                case "touch":
                case "drag":
                    var last = touchPosition;
                    // The coordinates are fractions of the screen: "touch 0.5 0.25" on a 1920x1080
                    // screen gives (960, 270). Fewer than two numbers throws.
                    touchPosition = new Vector2(float.Parse(parts[1], CultureInfo.InvariantCulture) * Screen.width, float.Parse(parts[2], CultureInfo.InvariantCulture) * Screen.height);
                    Input.SetTouches(touchPosition);
                    Input.SetMousePosition(touchPosition);
                    Input.SetMouseButton(0, true);
                    // A drag with nothing pressed behaves like a touch.
                    if (parts[0] == "touch" || pressed == null)
                    {
                        pressed = PointerTarget(touchPosition);
                        if (pressed != null) ExecuteEvents.ExecuteHierarchy(pressed, Pointer(), ExecuteEvents.pointerDownHandler);
                    }
                    else
                    {
                        var data = Pointer();
                        // The delta is the movement since the previous touch or drag command.
                        data.delta = touchPosition - last;
                        ExecuteEvents.ExecuteHierarchy(pressed, data, ExecuteEvents.dragHandler);
                    }
                    Frames(1);
                    break;
                case "lift":
                    // The input is released before the up event is sent.
                    Input.SetTouches(); Input.SetMouseButton(0, false);
                    if (pressed != null)
                    {
                        ExecuteEvents.ExecuteHierarchy(pressed, Pointer(), ExecuteEvents.pointerUpHandler);
                        // Click fires only when the pointer at lift is still over the object that
                        // got pointer down.
                        if (PointerTarget(touchPosition) == pressed) ExecuteEvents.ExecuteHierarchy(pressed, Pointer(), ExecuteEvents.pointerClickHandler);
                        pressed = null;
                    }
                    Frames(1);
                    break;
                // Focus is lost before the pause; resume restores them in reverse order.
                case "pause": EngineLoop.SendApplicationFocus(false); EngineLoop.SendApplicationPause(true); Frames(1); break;
                case "resume": EngineLoop.SendApplicationPause(false); EngineLoop.SendApplicationFocus(true); Frames(1); break;
                case "screen": return ShowScreen();
                case "prefs": return Prefs();
                // Stops without stepping another frame.
                case "quit": Finished = true; break;
                default: return "unknown command: " + parts[0] + "\n";
            }
            return "";
        }

        /// <summary>
        /// Case-insensitive; an unknown key name throws.
        /// </summary>
        static KeyCode ParseKey(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

        /// <summary>
        /// Fresh event data at the current touch position on every call.
        /// </summary>
        PointerEventData Pointer() => new PointerEventData(EventSystem.current) { position = touchPosition };

        // The engine's pointer input: the topmost active UI object under the point (the last one drawn, in hierarchy
        // order) that takes pointer presses; the screen maps onto each root canvas's rectangle.
        static GameObject PointerTarget(Vector2 screen)
        {
            // Each match overwrites hit during the depth-first walk, so the last match in
            // hierarchy order, and in the last root canvas found, wins.
            GameObject hit = null;
            var corners = new Vector3[4];
            foreach (var canvas in Object.FindObjectsOfType<Canvas>())
            {
                // Nested canvases are skipped here because their own root canvas's walk reaches
                // them.
                if (canvas.transform.parent != null && canvas.transform.parent.GetComponentInParent<Canvas>() != null) continue;
                ((RectTransform)canvas.transform).GetWorldCorners(corners);
                // The screen fraction is interpolated between the canvas's bottom-left
                // (corners[0]) and top-right (corners[2]) world corners: x 960 of 1920 lands
                // halfway across.
                var point = new Vector2(Mathf.Lerp(corners[0].x, corners[2].x, screen.x / Screen.width), Mathf.Lerp(corners[0].y, corners[2].y, screen.y / Screen.height));
                // corners is reused as scratch space; Visit overwrites it.
                Visit(canvas.transform, point, corners, ref hit);
            }
            return hit;
        }

        /// <summary>
        /// Inactive subtrees are skipped whole; only objects with a pointer-down or click handler
        /// can be hit, and edges count as inside.
        /// </summary>
        static void Visit(Transform t, Vector2 point, Vector3[] corners, ref GameObject hit)
        {
            if (!t.gameObject.activeInHierarchy) return;
            if (t is RectTransform rect && (t.GetComponent<IPointerDownHandler>() != null || t.GetComponent<IPointerClickHandler>() != null))
            {
                rect.GetWorldCorners(corners);
                if (point.x >= corners[0].x && point.x <= corners[2].x && point.y >= corners[0].y && point.y <= corners[2].y) hit = t.gameObject;
            }
            // Children are visited after their parent, so a child over its parent wins.
            for (int i = 0; i < t.childCount; i++) Visit(t.GetChild(i), point, corners, ref hit);
        }

        // A pointer click on the active object of that name: down, up and click go through ExecuteEvents.
        string Click(string name)
        {
            // Among active objects of that name, one with a Selectable sorts first (true sorts
            // before false when descending); the pointer state is left untouched.
            var target = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
                .Where(g => g.name == name && g.activeInHierarchy)
                .OrderByDescending(g => g.GetComponent<Selectable>() != null).FirstOrDefault();
            if (target == null) return "no active object named " + name + "\n";
            var data = new PointerEventData(EventSystem.current) { position = touchPosition };
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
            // One frame lets the listeners' effects run before the command returns.
            Frames(1);
            return "";
        }

        // The panels shown (active panel roots, by their PanelMover), with their visible texts and buttons, and the pilot on the craft.
        public string ShowScreen()
        {
            var sb = new StringBuilder();
            // Sorted by name so the output is stable from run to run; FindObjectsOfType by default
            // returns only active objects.
            foreach (var panel in Object.FindObjectsOfType<PanelMover>().OrderBy(p => p.name))
            {
                sb.Append("[").Append(panel.name).Append("]\n");
                // A text or button is listed only under its nearest PanelMover, so a nested
                // panel's items are not repeated under the outer panel; line breaks print as " / "
                // to keep one line per item.
                foreach (var text in panel.GetComponentsInChildren<Text>())
                    if (text.enabled && !string.IsNullOrEmpty(text.text) && text.GetComponentInParent<PanelMover>() == panel)
                        sb.Append("  text: ").Append(text.text.Replace("\n", " / ")).Append('\n');
                foreach (var button in panel.GetComponentsInChildren<Button>())
                    if (button.GetComponentInParent<PanelMover>() == panel)
                        sb.Append("  button: ").Append(button.name).Append(button.interactable ? "" : " (off)").Append('\n');
            }
            var player = Object.FindObjectOfType<PlayerController>();
            // Prints a [Player] block for each active child of headMount, with "(Clone)" removed
            // from the name of instantiated objects.
            if (player != null && player.headMount != null)
                foreach (Transform head in player.headMount)
                    if (head.gameObject.activeSelf) sb.Append("[Player]\n  pilot: ").Append(head.name.Replace("(Clone)", "")).Append('\n');
            return sb.ToString();
        }

        // The saved player data: the PlayerPrefs and the game's own save files under persistentDataPath.
        public string Prefs()
        {
            var sb = new StringBuilder();
            // Only the top-level files are read, sorted by path and as text; subdirectories are
            // not listed.
            foreach (var file in Directory.GetFiles(Application.persistentDataPath).OrderBy(f => f))
                sb.Append("== ").Append(Path.GetFileName(file)).Append('\n').Append(File.ReadAllText(file)).Append('\n');
            return sb.ToString();
        }
    }
}
