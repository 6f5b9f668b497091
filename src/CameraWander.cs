/*
 * Moves the camera in a slow drift on x and y, using one-dimensional Perlin noise with a separate
 * time counter for each axis, and keeps it within ±7.5. Each frame the step is the noise at time ×
 * 0.05, scaled by 0.01, and each time counter advances by deltaTime × 0.25.
 */
using UnityEngine;

public class CameraWander : MonoBehaviour {
	const float perlinSpeed = 0.25f;
	PerlinNoise perlinNoiseGenerator = new PerlinNoise();
	
	float xPerlinTime;
	float yPerlinTime;
	
	// Use this for initialization
	public void Start () {
		// Random starting times between 0 and 1300 make each run, and each camera, wander along a
		// different part of the noise.
		xPerlinTime = Random.value * 1300;
		yPerlinTime = Random.value * 1300;
	}
	
	// Update is called once per frame
	public void Update () {
		Vector3 position = camera.transform.position;
		
		float xDistance = 0.0f;
		float yDistance = 0.0f;
		
		xDistance = (perlinNoiseGenerator.Function(xPerlinTime * .05f)) * 0.01f;
		yDistance = (perlinNoiseGenerator.Function(yPerlinTime * .05f)) * 0.01f;
		
		if (position.x < -7.4f) {
			// Past an edge at ±7.4, the noise time is advanced until the step points back toward
			// the centre; the other three checks do the same for the other edges. The clamp after
			// them catches any remaining overshoot.
			while (xDistance <= 0.0f) {
				xPerlinTime += Time.deltaTime * perlinSpeed;
				xDistance = (perlinNoiseGenerator.Function(xPerlinTime * .05f)) * 0.01f;
			}
		}
		if (position.x > 7.4f) {
			while (xDistance >= 0.0f) {
				xPerlinTime += Time.deltaTime * perlinSpeed;
				xDistance = (perlinNoiseGenerator.Function(xPerlinTime * .05f)) * 0.01f;
			}
		}
		
		if (position.y < -7.4f) {
			while (yDistance <= 0.0f) {
				yPerlinTime += Time.deltaTime * perlinSpeed;
				yDistance = (perlinNoiseGenerator.Function(yPerlinTime * .05f)) * 0.01f;
			}
		}
		if (position.y > 7.4f) {
			while (yDistance >= 0.0f) {
				yPerlinTime += Time.deltaTime * perlinSpeed;
				yDistance = (perlinNoiseGenerator.Function(yPerlinTime * .05f)) * 0.01f;
			}
		}
		
		
		position.x += xDistance;
		position.y += yDistance;
		
		position.x = Mathf.Clamp(position.x, -7.5f, 7.5f);
		position.y = Mathf.Clamp(position.y, -7.5f, 7.5f);
		
		camera.transform.position = position;
		
		xPerlinTime += Time.deltaTime * perlinSpeed;
		yPerlinTime += Time.deltaTime * perlinSpeed;
	}
}
