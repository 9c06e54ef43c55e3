/*
 * Loose parsing and number mapping: bools from strings or ints, an int parse that gives 0 on
 * failure, and linear range remapping with or without clamping.
 */
using System.Globalization;
using UnityEngine;

namespace Ellavex {

	public static class MathfExtensions {

		// "YES", "true" and "1" in any case are true; anything else, null included, is false.
		public static bool parseBool(this string value) {
			if (value == null) return false;
			string v = value.Trim();
			return v.Equals("yes", System.StringComparison.OrdinalIgnoreCase)
				|| v.Equals("true", System.StringComparison.OrdinalIgnoreCase)
				|| v == "1";
		}

		public static bool parseBool(this int value) {
			// Only exactly 1 is true; 2 and -1 are false.
			return value == 1;
		}

		public static bool parseBool(this bool value) {
			return value;
		}

		public static int parseInt(string value) {
			int result;
			// Null input, non-numeric text and out-of-range values such as "99999999999" all give
			// 0.
			if (value != null && int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result)) {
				return result;
			}
			return 0;
		}

		public static float Map(float value, float inMin, float inMax, float outMin, float outMax) {
			// An empty input range returns outMin instead of dividing by zero.
			if (Mathf.Approximately(inMin, inMax)) return outMin;
			// Linear interpolation: Map(5, 0, 10, 0, 100) gives 50, and Map(15, 0, 10, 0, 100)
			// gives 150, because the result is not clamped.
			return outMin + (value - inMin) * (outMax - outMin) / (inMax - inMin);
		}

		public static float MapClamped(float value, float inMin, float inMax, float outMin, float outMax) {
			float result = Map(value, inMin, inMax, outMin, outMax);
			// Taking min and max lets reversed output ranges clamp correctly: MapClamped(15, 0,
			// 10, 100, 0) maps to -50 and is clamped to 0.
			return Mathf.Clamp(result, Mathf.Min(outMin, outMax), Mathf.Max(outMin, outMax));
		}

		public static float MapInt(int value, int inMin, int inMax, int outMin, int outMax) {
			return Map(value, inMin, inMax, outMin, outMax);
		}

		public static bool Approximately(float a, float b) {
			return Mathf.Approximately(a, b);
		}
	}
}
