// Script commands every scene shares:
//   set <key> <value>          sets a config value (EnvironmentController)
//   log <text>                 writes to the log
public static class SharedCommands {

	public static void registerSharedCommands() {
		CommandDispatch.dispatcher.registerFunction("set", (command) => {
			EnvironmentController.addEnvironmentValueForKey(command.joinedArgs(2), command[1]);
		});
		CommandDispatch.dispatcher.registerFunction("log", (command) => {
			MDebug.LogGreen("[SCRIPT] " + command.joinedArgs(1));
		});
	}
}
