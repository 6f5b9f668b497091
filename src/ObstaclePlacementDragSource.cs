/*
 * Starts obstacle placement when a click lands inside this GUI texture's screen rectangle, outside
 * the Demo deployment. In the prepare phase with sandbags left, it creates a new obstacle at
 * (-1000, -1000, -1000), which Obstacle treats as never placed, or hands over its own object if no
 * prefab is set.
 */
using UnityEngine;

public class ObstaclePlacementDragSource : MonoBehaviour {
	
	public GameObject obstacleToInstantiate;
	
	private Rect rect;
	private bool isFirstUpdate = true;
	
	public void Start() {
	}
	
	public void Update() {
		if (isFirstUpdate) {
			rect = guiTexture.GetScreenRect();
			isFirstUpdate = false;
		}
		if (Globals.Instance.deployment != Globals.DeploymentType.Demo && Input.GetMouseButtonDown(0)) {
			if (Input.mousePosition.x >= rect.xMin) {
				if (Input.mousePosition.y >= rect.yMin) {
					if (Input.mousePosition.x <= rect.xMax) {
						if (Input.mousePosition.y <= rect.yMax) {
							OnMouseDown();
						}
					}
				}
			}
		}
	}

	public void OnMouseDown() {
		if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare && Globals.Instance.NumSandbagsToPlace > 0) {
			GameObject newSandbag = null;
			if (obstacleToInstantiate != null) {
				newSandbag = DefenseModeGlobals.Instance.PrepareGUI.CreateObstacle(obstacleToInstantiate, new Vector3(-1000, -1000, -1000));
			}
			else {
				newSandbag = gameObject;
			}
			DefenseModeGlobals.Instance.PrepareGUI.BeginObstaclePlacement(newSandbag);
		}
	}
}
