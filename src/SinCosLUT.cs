/*
 * Holds 4096 entries, one every 2π/4096 radians, and Sin returns the entry nearest the angle.
 */
using UnityEngine;

// Sine from a lookup table of one full turn.
public class SinCosLUT {

	private const int Size = 4096;
	private static SinCosLUT defaultInstance;
	private readonly float[] table = new float[Size];

	public SinCosLUT() {
		for (int i = 0; i < Size; i++) {
			table[i] = Mathf.Sin(i * 2f * Mathf.PI / Size);
		}
	}

	public static SinCosLUT GetDefaultInstance() {
		if (defaultInstance == null) {
			defaultInstance = new SinCosLUT();
		}
		return defaultInstance;
	}

	public float Sin(float radians) {
		int index = Mathf.RoundToInt(radians * (Size / (2f * Mathf.PI)));
		// Size is a power of two, so the mask wraps any index, negative ones too, into 0..4095; -1
		// maps to 4095.
		return table[index & (Size - 1)];
	}
}
