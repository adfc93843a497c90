using UnityEngine;

/// <summary>
/// Small shared helpers.
/// </summary>
public static class Fnc
{
	/// <summary>
	/// Advances the seed one step of a linear congruential generator and returns its upper bits,
	/// so the same seed always gives the same sequence.
	/// </summary>
	public static uint RandomWithSeed(ref uint seed)
	{
		seed = seed * 1664525u + 1013904223u;
		return seed >> 8;
	}

	/// <summary>
	/// A seeded value in [min, max).
	/// </summary>
	public static int RandomRangeWithSeed(int min, int max, ref uint seed)
	{
		return min + (int)(RandomWithSeed(ref seed) % (uint)(max - min));
	}

	/// <summary>
	/// Keeps value in [min, max]: anything outside starts over at min.
	/// </summary>
	public static int ClampIncrLoop(int value, int min, int max)
	{
		if (value < min || value > max)
			return min;
		return value;
	}

	public static void ShuffleArray<T>(T[] array)
	{
		for (int i = array.Length - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T swap = array[i];
			array[i] = array[j];
			array[j] = swap;
		}
	}

	public static Vector3 Vec2ToVec3(Vector2 v)
	{
		return new Vector3(v.x, v.y, 0);
	}

	public static Color SetColorAlpha(Color color, float alpha)
	{
		return new Color(color.r, color.g, color.b, alpha);
	}

	/// <summary>
	/// +1 or -1 at random.
	/// </summary>
	public static int RandomDir()
	{
		return Random.Range(0, 2) == 0 ? -1 : 1;
	}
}
