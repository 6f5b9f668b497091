/*
 * Destroys its game object once lifespan seconds have passed since Start.
 */
using UnityEngine;

public class OneShotEffect : MonoBehaviour {
	
	private float expirationTime;
	public float lifespan;
	
	public void Awake() {
		
	}
	
	public void Start() {
		expirationTime = Time.time + lifespan;
	}
	
	public void Update() {
		if (Time.time >= expirationTime) {
			Destroy(gameObject);
			// Disabling stops further Update calls until the deferred Destroy takes effect.
			enabled = false;
		}
	}
	
}
