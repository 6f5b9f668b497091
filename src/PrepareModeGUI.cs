/*
 * Runs an immediate-mode GUI with three modes. Default shows a toolbar, PickObstacle shows a
 * centered selection window, and PlaceObstacle turns clicks into placements. OnGUI and the window
 * callback switch guiMode, and Update reads it. In PlaceObstacle a click raycasts to the ground
 * layer, snaps the point to half the pathfinder node size and checks for overlapping obstacles.
 * Sandbags are then instantiated at that point.
 */
using UnityEngine;

public class PrepareModeGUI : MonoBehaviour
{
	// Pick Obstacle window
	const float pickObstacleWindowWidth = 150f;
	const float pickObstacleWindowHeight = 150f;

	// Guis
	public Texture placeObstaclesButtonTexture;
	public Texture equipButtonTexture;
	public Texture cancelButtonTexture;
	public Texture endPrepareButtonTexture;
	public GameObject sandbagsPrefab;
	public GameObject bombPrefab;
	public GameObject spongecakePrefab;

	GUIContent placeObstaclesButtonContent;
	GUIContent equipButtonContent;
	GUIContent endPrepareButtonContent;

	Rect pickObstacleWindowRect;

	GuiMode guiMode;
	ObstaclePlacementMode obstaclePlacementMode;



	public enum GuiMode
	{
		Default,
		PickObstacle,
		PlaceObstacle
	}

	public enum ObstaclePlacementMode
	{
		Sandbags,
		BarbedWire,
		Bomb
	}

	public void Start() {
		placeObstaclesButtonContent = new GUIContent(placeObstaclesButtonTexture);
		equipButtonContent = new GUIContent(equipButtonTexture);
		endPrepareButtonContent = new GUIContent(endPrepareButtonTexture);

		guiMode = GuiMode.Default;

		// Centers the window; e.g. on an 800x600 screen it sits at (325, 225).
		pickObstacleWindowRect = new Rect(Screen.width / 2.0f - pickObstacleWindowWidth / 2.0f, Screen.height / 2.0f - pickObstacleWindowHeight / 2.0f, pickObstacleWindowWidth, pickObstacleWindowHeight);
	}
		
	public void Update() {
		// Raytrace placement
		if (guiMode == GuiMode.PlaceObstacle && Input.GetMouseButtonDown(0)) {
			RaycastHit hit;
			hit = new RaycastHit();

			// Mouse pixels are divided by the screen size to get the 0 to 1 viewport coordinates
			// that ViewportPointToRay expects.
			Ray ray = Camera.mainCamera.ViewportPointToRay(new Vector3(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height, 0.0f)); 
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, DefenseModeGlobals.LayerMaskGround)) {
				// The height is fixed at 2.5 whatever the hit height is; only x and z are snapped.
				Vector3 placementPoint = new Vector3(RoundToNode(hit.point.x), 2.5f, RoundToNode(hit.point.z));
				
				// don't allow for obstacles to be placed overlapping other humans
				// (this capsule is thin, in order to reduce false-positives)
				if (!Physics.CheckCapsule(new Vector3(placementPoint.x, 0f, placementPoint.z), new Vector3(placementPoint.x, 20f, placementPoint.z), 2f, DefenseModeGlobals.LayerMaskObstacle))
				{
                	// Only the Sandbags mode creates an object here.
                	if (obstaclePlacementMode == ObstaclePlacementMode.Sandbags) {
                        Instantiate(sandbagsPrefab, placementPoint, Quaternion.identity);
					}
				}
			}
		}
	}

	float RoundToNode(float val)
	{
		float step = DefenseModeGlobals.Instance.Pathfinder.nodeSize/2;
		
		float result = val;
		// The remainder is taken toward minus infinity, so it is never negative and negative
		// values round to the nearest step too.
		float remainder = val - Mathf.FloorToInt(val / step) * step;
		
		// With step 1: 2.3 gives remainder 0.3 and rounds to 2.0; -0.7 floors to -1, gives
		// remainder 0.3 and rounds to -1.0; a remainder of exactly half a step rounds up.
		if (remainder < step/2)
		{
			result = val - remainder;
		} else {
			result = val + (step-remainder);
		}
		
		return result;
	}
	
	// OnGUI is called for rendering and handling GUI events
	public void OnGUI() {
		// if the Prepares GUI is active, show the HUD
		if (guiMode != GuiMode.Default) {
			// This class only sets the flag to true and never clears it.
			DefenseModeGlobals.Instance.IsGuiActive = true;
		}
	
		if (guiMode == GuiMode.Default || guiMode == GuiMode.PlaceObstacle) {
			if (GUI.Button(new Rect(6, 6, 32, 32), placeObstaclesButtonContent)) {
				guiMode = GuiMode.PickObstacle;
			}
			
			GUI.Button(new Rect(44, 6, 32, 32), equipButtonContent);
			
			if (GUI.Button(new Rect(82, 6, 32, 32), endPrepareButtonContent)) {
				Globals.Instance.EndCurrentGameMode();
			}
		} else if (guiMode == GuiMode.PickObstacle) {
			// Storing the returned rect keeps the window's position from frame to frame.
			pickObstacleWindowRect = GUI.Window(0, pickObstacleWindowRect, ProcessSelectObstacleWindow, "Pick Obstacle");
		}

		if (guiMode == GuiMode.PlaceObstacle) {
			// In PlaceObstacle this bottom-center button appears together with the toolbar and
			// returns to Default.
			if (GUI.Button(new Rect(Screen.width / 2.0f - 16.0f, Screen.height - 36, 32, 32), "Finish")) {
				guiMode = GuiMode.Default;
			}			
		}
	}
	
	/// <summary>
	/// Window callback, with coordinates relative to the window; the 22 px top offset keeps the
	/// buttons below the title bar.
	/// </summary>
	private void ProcessSelectObstacleWindow(int id) {
		if (GUI.Button(new Rect(4, 22, 64, 64), "SB")) {
			obstaclePlacementMode = ObstaclePlacementMode.Sandbags;
			guiMode = GuiMode.PlaceObstacle;
		}
		
		if (GUI.Button(new Rect(74, 22, 64, 64), "BW")) {
			obstaclePlacementMode = ObstaclePlacementMode.BarbedWire;
			guiMode = GuiMode.PlaceObstacle;
		}
		
		if (GUI.Button(new Rect(59, 114, 32, 32), "Cancel")) {
			guiMode = GuiMode.Default;
		}
	}

	public void BeginObstaclePlacement(GameObject obstacle) {

	}
}
