/*
 * General helpers: case-insensitive string equality, picking a random list element, and file paths
 * and byte writes under the persistent data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Ellavex {

	public static class SystemHelper {

		public static bool stringsMatch(this string a, string b) {
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		public static T randomElement<T>(this List<T> list) {
			// A null or empty list gives default(T), which is null for reference types.
			if (list == null || list.Count == 0) return default(T);
			// The integer Random.Range excludes its upper bound, so every index from 0 to Count -
			// 1 can be picked.
			return list[UnityEngine.Random.Range(0, list.Count)];
		}

		public static string documentFilePath(string relative) {
			return Path.Combine(Application.persistentDataPath, relative);
		}

		public static void writeBytesToFile(string path, byte[] data, bool append) {
			string folder = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
			// Without append, FileMode.Create replaces any existing file. With append, bytes go at
			// the end and the file is created if missing.
			using (FileStream stream = new FileStream(path, append ? FileMode.Append : FileMode.Create)) {
				stream.Write(data, 0, data.Length);
			}
		}
	}
}
