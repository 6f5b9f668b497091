/*
 * Holds a movie listener set through SetListener and removes its own game object unless the
 * deployment is Demo.
 */
using UnityEngine;

public class MovieController : MonoBehaviour {
	
	public IMovieListener movieListener;
	private bool hasStarted = false;
		
	public void SetListener(IMovieListener listener) {
		movieListener = listener;
	}
	
	private void Start() {
		
		if (Globals.Instance.deployment != Globals.DeploymentType.Demo) {
			Destroy(gameObject);
		}
	}
	
	private void Update() {
	}
}
