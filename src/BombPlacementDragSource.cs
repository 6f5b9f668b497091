/*
 * Starts bomb placement from an on-screen icon in Prepare mode while bombs remain to place. It
 * spawns a bomb copy far off-screen and hands it to PrepareGUI.BeginBombPlacement. Unless
 * deployment is Separate, Update also hit-tests clicks against the icon's screen rectangle.
 */
using UnityEngine;

public class BombPlacementDragSource : MonoBehaviour {

	public GameObject bombToInstantiate;
	
	private Rect rect;
	private bool isFirstUpdate = true;
	
	public void Start () {	
	}
	
	public void Update () {
		// The screen rectangle is read once, on the first Update, and cached, so later moves or
		// resizes of the texture are not followed.
		if (isFirstUpdate) {
			rect = guiTexture.GetScreenRect();
			isFirstUpdate = false;
		}
		
		if (Globals.Instance.deployment != Globals.DeploymentType.Separate && Input.GetMouseButtonDown(0)) {
			if (Input.mousePosition.x >= rect.xMin && Input.mousePosition.y >= rect.yMin && Input.mousePosition.x <= rect.xMax && Input.mousePosition.y <= rect.yMax) {
				OnMouseDown();
			}
		}
	}
	
	public void OnMouseDown() {
		if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare && Globals.Instance.NumBombsToPlace > 0) {
			GameObject newBomb = null;
			
			if (bombToInstantiate != null) {
				newBomb = (GameObject)Object.Instantiate(bombToInstantiate);
				// Bomb's IsDragging setter checks this -1000 position (x <= -900) and destroys a
				// bomb dropped before it reached a valid spot.
				newBomb.transform.position = new Vector3(-1000, -1000, -1000);
			}
			else {
				// With no prefab set, this object itself is handed over for placement.
				newBomb = this.gameObject;
			}
			
			DefenseModeGlobals.Instance.PrepareGUI.BeginBombPlacement(newBomb);
		}
	}
}
