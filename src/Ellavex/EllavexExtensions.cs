/*
 * Small helpers: case-insensitive enum parsing, removing a transform's children, rotating a vector
 * about X, and drawing gizmo crosses and arrows. The drawing helpers share one line routine, which
 * sets and then restores the gizmo colour.
 */
using System;
using UnityEngine;

namespace Ellavex {

	public static class EllavexExtensions {

		public static T parseEnum<T>(this string value) where T : struct {
			// Input is trimmed and matched ignoring case, so " Steam " parses as steam. Enum.Parse
			// throws on names that do not match.
			return (T)Enum.Parse(typeof(T), value.Trim(), true);
		}

		public static void DestroyChildren(this Transform parent) {
			// Walks from the last child to the first.
			for (int i = parent.childCount - 1; i >= 0; i--) {
				UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
			}
		}

		// Rotates about the X axis by the given angle in radians.
		public static Vector3 RotateX(this Vector3 v, float radians) {
			float cos = Mathf.Cos(radians);
			float sin = Mathf.Sin(radians);
			// A standard X-axis rotation: (0, 1, 0) rotated by π/2 gives about (0, 0, 1).
			return new Vector3(v.x, v.y * cos - v.z * sin, v.y * sin + v.z * cos);
		}

		/// <summary>
		/// The default colour has zero alpha, so line keeps the current gizmo colour.
		/// </summary>
		public static void DrawCross(this Vector3 p, float size, Color c = default(Color), float duration = 0) {
			float h = size * 0.5f;
			line(p - Vector3.right * h, p + Vector3.right * h, c, duration);
			line(p - Vector3.up * h, p + Vector3.up * h, c, duration);
			line(p - Vector3.forward * h, p + Vector3.forward * h, c, duration);
		}

		public static void DrawArrow(this Vector3 p, Quaternion rot, float size) {
			Vector3 tip = p + rot * Vector3.forward * size;
			line(p, tip, default(Color), 0);
			// The two arrowhead strokes point back from the tip at a quarter of the shaft length.
			line(tip, tip + rot * (Vector3.back + Vector3.left) * size * 0.25f, default(Color), 0);
			line(tip, tip + rot * (Vector3.back + Vector3.right) * size * 0.25f, default(Color), 0);
		}

		// Draws with the given colour, or the current gizmo colour when none is given (duration is not kept).
		private static void line(Vector3 a, Vector3 b, Color c, float duration) {
			Color previous = Gizmos.color;
			if (c.a > 0) Gizmos.color = c;
			Gizmos.DrawLine(a, b);
			Gizmos.color = previous;
		}
	}
}
