/*
 * Splits one script line into trimmed tokens and answers them by position. Each numeric read falls
 * back to zero, and the tail after a given index can be read as a list or a joined string. Token 0
 * is the command name, so argument reads usually start at index 1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

// One script line. Tokens are tab-separated; a line without tabs is split on spaces. [0] is the command name.
public class Command {

	private readonly List<string> tokens = new List<string>();
	public readonly string line;

	public Command(string line) {
		this.line = line;
		// Splitting on tabs keeps empty cells, so column positions stay fixed. Splitting on spaces
		// drops empty entries, so "a  b" gives two tokens.
		string[] parts = line.IndexOf('\t') >= 0
			? line.Split('\t')
			: line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		foreach (string part in parts) {
			tokens.Add(part.Trim());
		}
		// Empty trailing cells (a spreadsheet row) are not arguments.
		while (tokens.Count > 0 && tokens[tokens.Count - 1].Length == 0) {
			tokens.RemoveAt(tokens.Count - 1);
		}
	}

	public string this[int index] {
		// An index outside the token range gives null instead of throwing.
		get { return index >= 0 && index < tokens.Count ? tokens[index] : null; }
	}

	public int argCount {
		get { return tokens.Count; }
	}

	public int intForArg(int index) {
		int result;
		string arg = this[index];
		if (arg != null && int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out result)) {
			return result;
		}
		// When the integer parse fails, the float parse is tried and cast, which truncates toward
		// zero: "2.7" gives 2, "-2.7" gives -2, and non-numeric text or a missing index gives 0.
		return (int)floatForArg(index);
	}

	public float floatForArg(int index) {
		float result;
		string arg = this[index];
		if (arg != null && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out result)) {
			return result;
		}
		return 0f;
	}

	public string joinedArgs(int from) {
		return string.Join(" ", slicedArgList(from));
	}

	public List<string> slicedArgList(int from) {
		if (from >= tokens.Count) return new List<string>();
		// A negative start is treated as 0, so slicedArgList(-1) returns every token, the command
		// name included.
		return tokens.GetRange(Math.Max(from, 0), tokens.Count - Math.Max(from, 0));
	}

	public override string ToString() {
		return line;
	}
}
