using UnityEngine;

public class SmoothRandom {

	// Returns a smoothly changing random number in the range -1..1
	// Different "speeds" produce different patterns of change!
	// Well, slightly. Make sure speed is above 1, and has a decimal value (e.g. 1.02f)
	
	private FractalNoise s_Noise;
	
	public Vector3 GetVector3 (float speed) {
		
		float x = Time.time * 0.01f * speed;
		return new Vector3(Get().HybridMultifractal(x, 15.73f, 0.58f),
            Get().HybridMultifractal(x, 63.94f, 0.58f),
            Get().HybridMultifractal(x, 0.2f, 0.58f));
	}
	
	public float Get(float speed) {
		float x = Time.time * 0.01f * speed;	
		// Time is scaled by 0.01 twice here, so at equal speed this drifts 100 times slower than
		// GetVector3.
		return Get().HybridMultifractal(x * 0.01f, 15.7f, 0.65f);
	}
	
	private FractalNoise Get() {
		// One noise object per instance, created on first use.
		if (s_Noise == null)
			s_Noise = new FractalNoise(1.27f, 2.04f, 8.36f);
		
		return s_Noise;
	}
}
