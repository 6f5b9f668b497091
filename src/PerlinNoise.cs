using UnityEngine;

/// <summary>
/// Smooth one-dimensional gradient noise in -1..1. Each instance draws its own gradients once, so
/// two instances wander differently.
/// </summary>
public class PerlinNoise {
	private const int NumGradients = 256;
	private float[] gradients = new float[NumGradients];
	
	public PerlinNoise() {
		for (int i = 0; i < NumGradients; i++) {
			gradients[i] = Random.value * 2f - 1f;
		}
	}
	
	/// <summary>
	/// Zero at whole numbers, where the slope is that point's gradient; in between the two
	/// neighbouring slopes are blended with the quintic fade curve.
	/// </summary>
	public float Function(float x) {
		int cell = Mathf.FloorToInt(x);
		float t = x - cell;
		float fromLeft = gradients[cell & (NumGradients - 1)] * t;
		float fromRight = gradients[(cell + 1) & (NumGradients - 1)] * (t - 1f);
		float fade = t * t * t * (t * (t * 6f - 15f) + 10f);
		// A one-dimensional blend stays within -0.5..0.5, so it is doubled to fill -1..1.
		return Mathf.Clamp((fromLeft + (fromRight - fromLeft) * fade) * 2f, -1f, 1f);
	}
}
