using System;
using System.Collections.Generic;

// Runs named scripts (text assets in Resources) line by line: each line calls the function registered
// under its first word. "wait" stops processing until startProcessing; lines whose function is not
// registered yet are kept and replayed when it registers.
public class CommandDispatch {

	public static readonly CommandDispatch dispatcher = new CommandDispatch();

	private readonly Dictionary<string, Action<Command>> registry = new Dictionary<string, Action<Command>>(StringComparer.OrdinalIgnoreCase);
	private readonly Queue<Command> queue = new Queue<Command>();
	private readonly List<Command> unhandled = new List<Command>();
	private bool processing = true;
	private bool draining;

	public static void run(string scriptName) {
		MDebug.Log("[COMMANDS] running script " + scriptName);
		foreach (string line in ConfigurationController.instance.scriptWithName(scriptName)) {
			string trimmed = line.Trim();
			if (trimmed.Length == 0 || trimmed.StartsWith("#") || trimmed.StartsWith("//")) continue;
			dispatcher.queue.Enqueue(new Command(line));
		}
		dispatcher.processCommandQueue();
	}

	public void registerFunction(string name, Action<Command> function) {
		registry[name] = function;
		List<Command> waiting = unhandled.FindAll(c => string.Equals(c[0], name, StringComparison.OrdinalIgnoreCase));
		if (waiting.Count == 0) return;
		unhandled.RemoveAll(c => waiting.Contains(c));
		foreach (Command command in waiting) {
			execute(command, function);
		}
	}

	// Starts afresh: no functions, no queued or kept lines, processing on.
	public void clearCommandRegistry() {
		registry.Clear();
		queue.Clear();
		unhandled.Clear();
		processing = true;
	}

	public void stopProcessing() {
		processing = false;
	}

	public void startProcessing() {
		processing = true;
	}

	public void processCommandQueue() {
		if (draining) return;
		draining = true;
		try {
			while (processing && queue.Count > 0) {
				Command command = queue.Dequeue();
				Action<Command> function;
				if (registry.TryGetValue(command[0], out function)) {
					execute(command, function);
				} else {
					MDebug.Log("[COMMANDS] no function for '" + command[0] + "' yet, keeping the line");
					unhandled.Add(command);
				}
			}
		} finally {
			draining = false;
		}
	}

	private static void execute(Command command, Action<Command> function) {
		try {
			function(command);
		} catch (Exception e) {
			MDebug.LogError("[COMMANDS] '" + command.line + "' failed: " + e);
		}
	}
}
