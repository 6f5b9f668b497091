using UnityEngine;

/// <summary>
/// Sums of two-dimensional gradient noise over several octaves. Each octave runs at lacunarity
/// times the frequency of the one before and is weighted by the frequency to the power -h.
/// </summary>
public class FractalNoise {
	private const int NumGradients = 256;
	private float lacunarity;
	private float octaves;
	private float[] exponents;
	private Vector2[] gradients = new Vector2[NumGradients];
	private int[] permutation = new int[NumGradients];
	
	public FractalNoise(float h, float lacunarity, float octaves) {
		this.lacunarity = lacunarity;
		this.octaves = octaves;
		
		// One spectral weight per octave, and one for the fractional part of octaves.
		exponents = new float[(int)octaves + 1];
		float frequency = 1f;
		for (int i = 0; i < exponents.Length; i++) {
			exponents[i] = Mathf.Pow(frequency, -h);
			frequency *= lacunarity;
		}
		
		for (int i = 0; i < NumGradients; i++) {
			float angle = Random.value * Mathf.PI * 2f;
			gradients[i] = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
			permutation[i] = i;
		}
		for (int i = NumGradients - 1; i > 0; i--) {
			int j = (int)(Random.value * i);
			int swap = permutation[i];
			permutation[i] = permutation[j];
			permutation[j] = swap;
		}
	}
	
	/// <summary>
	/// Each octave adds its signal weighted by the signals below it, so rough detail gathers where
	/// the base is high and smooth stretches stay smooth.
	/// </summary>
	public float HybridMultifractal(float x, float y, float offset) {
		float result = (Noise(x, y) + offset) * exponents[0];
		float weight = result;
		x *= lacunarity;
		y *= lacunarity;
		int i = 1;
		for (; i < (int)octaves; i++) {
			if (weight > 1f) {
				weight = 1f;
			}
			float signal = (Noise(x, y) + offset) * exponents[i];
			result += weight * signal;
			weight *= signal;
			x *= lacunarity;
			y *= lacunarity;
		}
		float remainder = octaves - (int)octaves;
		if (remainder != 0f) {
			result += remainder * Noise(x, y) * exponents[i];
		}
		return result;
	}
	
	private float Noise(float x, float y) {
		int cellX = Mathf.FloorToInt(x);
		int cellY = Mathf.FloorToInt(y);
		float tx = x - cellX;
		float ty = y - cellY;
		float n00 = Corner(cellX, cellY, tx, ty);
		float n10 = Corner(cellX + 1, cellY, tx - 1f, ty);
		float n01 = Corner(cellX, cellY + 1, tx, ty - 1f);
		float n11 = Corner(cellX + 1, cellY + 1, tx - 1f, ty - 1f);
		float fx = Fade(tx);
		float fy = Fade(ty);
		float bottom = n00 + (n10 - n00) * fx;
		float top = n01 + (n11 - n01) * fx;
		return bottom + (top - bottom) * fy;
	}
	
	private float Corner(int cellX, int cellY, float dx, float dy) {
		Vector2 g = gradients[permutation[(permutation[cellX & (NumGradients - 1)] + cellY) & (NumGradients - 1)]];
		return g.x * dx + g.y * dy;
	}
	
	private static float Fade(float t) {
		return t * t * t * (t * (t * 6f - 15f) + 10f);
	}
}
