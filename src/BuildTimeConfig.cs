using System;
using System.Collections.Generic;
using UnityEngine;

// The build's flags, each with its one-character prefix (e.g. "-verboseLogging" -> "yes"). Here the host
// fills them from its command line before the boot scene loads.
public class BuildTimeConfig : MonoBehaviour {

	public static readonly Dictionary<string, string> flags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

	public IEnumerable<string> allFlags() {
		return new List<string>(flags.Keys);
	}

	public string argStringForFlag(string flag) {
		string arg;
		return flag != null && flags.TryGetValue(flag, out arg) ? arg : null;
	}
}
