using UnityEngine;

// Loads a level after 3 frames (so DefenseModeGlobals can load)
public class PassThroughLoader : MonoBehaviour {
	public string levelToLoad;
	
	private int beginFrame;
	
	public void Start() {
		beginFrame = Time.frameCount;
	}
	
	public void Update() {
		// The test is strictly greater, so the first load call comes four frames after Start.
		if (Time.frameCount - beginFrame > 3) {
			Application.LoadLevel(levelToLoad);
		}
	}
}
