/*
 * Runs the prepare phase: it tracks which item the player is dragging, shows the remaining item
 * counts and ends the phase through a Done button. Each Begin method marks its item as dragging,
 * clears the other item kinds and shows the objects tagged PrepareModeDragging. Update calls every
 * End method on each mouse release, which hides those objects again. Pressing Done shows the
 * loading display and schedules the mode change two frames later, and Update carries it out.
 * HandleDeleteDragTarget destroys the dragged item and gives back its count when one was deducted.
 */
using UnityEngine;
using System.Collections;

public class PrepareStandModeGUI : MonoBehaviour
{
	// Pick Obstacle window
	const float pickObstacleWindowWidth = 150f;
	const float pickObstacleWindowHeight = 150f;

	// Guis
	public Texture placeObstaclesButtonTexture;
	public Texture endPrepareButtonTexture;

	public GameObject sandbagsPrefab;

	/// <summary>
	/// Prefab instantiated with every obstacle in CreateObstacle and linked to it in both
	/// directions.
	/// </summary>
	public GameObject nodeCollider;
	public GameObject validObstacle;
	public GameObject invalidObstacle;

	public GUIText numSandbagsText;
	public GUIText numBombsText;
	public GUIText numSpongecakesText;

	/// <summary>
	/// Each Begin method clears the other two item kinds, so at most one of these three is set;
	/// humanBeingDragged is tracked on its own.
	/// </summary>
	GameObject obstacleBeingDragged;
	GameObject bombBeingDragged;
	GameObject spongecakeBeingDragged;
	GameObject humanBeingDragged;
	/// <summary>
	/// Filled in Start, made active while a drag runs and made inactive by every End method.
	/// </summary>
	System.Collections.ArrayList prepareModeDraggingObjects = new System.Collections.ArrayList();

	// the current frame count during which prepare mode will finish
	int endPrepModeCycle = 0;

	Rect doneButtonRect;

	GuiMode guiMode;
	ObstaclePlacementMode obstaclePlacementMode;

	string doneText = string.Empty;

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
		Spongecake
	}

	public void Start() {
		if (Screen.width >= 1024)
		{
			Camera.mainCamera.orthographicSize = 6.5f;
		}
		
		if (Screen.width >= 600)
		{
			doneButtonRect = new Rect(Screen.width - 100, 0.02f * Screen.height, 94, 48);
		} else {
			doneButtonRect = new Rect(Screen.width - 80, 0.02f * Screen.height, 74, 32);
		}
		
		guiMode = GuiMode.Default;
		
		// Unity returns only active objects here, so the tagged objects are gathered before
		// EndObstaclePlacement below makes them inactive.
		foreach (GameObject a in GameObject.FindGameObjectsWithTag ("PrepareModeDragging"))
		{
			prepareModeDraggingObjects.Add(a);
		}
		
		EndObstaclePlacement();
		
		if(Screen.width >= 600)
		{
			GameObject a = GameObject.Find ("/SandbagsPlacementDragSource");
			// On wider screens each drag source gets a 48 px texture centered on its position.
			a.guiTexture.pixelInset = new Rect(-24, -24, 48, 48);
			
			GameObject b = GameObject.Find ("/BombGUI/BombPlacementDragSource");
			b.guiTexture.pixelInset = new Rect(-24, -24, 48, 48);
			
			GameObject c = GameObject.Find ("/BombGUI/BurnButton");
			c.guiTexture.pixelInset = new Rect(-24, -24, 48, 48);
			
			GameObject d = GameObject.Find ("/SpongecakePlacementDragSource");
			d.guiTexture.pixelInset = new Rect(-24, -24, 48, 48);
		}
	}
		
	public void Update() {
    	// Checking the mode keeps a late frame from ending a mode other than Prepare; e.g. Done
    	// pressed on frame 100 ends the mode on frame 102 or the first update after it.
    	if (endPrepModeCycle > 0 && Time.frameCount >= endPrepModeCycle && Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare) {
            endPrepModeCycle = 0;
            Globals.Instance.EndCurrentGameMode();
        }

		// Nothing here runs while a level is loading.
		if (!Application.isLoadingLevel)
		{
			if (Input.GetMouseButtonUp(0))
			{
				// Every release ends any obstacle, bomb or spongecake drag; a human drag is left
				// as it is.
				EndObstaclePlacement();
				EndBombPlacement();
				EndSpongecakePlacement();
			}
		
			// The three labels are looked up by name together, but only the sandbag label is
			// tested for null.
			if(numSandbagsText == null)
			{
				GameObject a = GameObject.Find ("NumSandbagsText");
				this.numSandbagsText = a.guiText;
				
				GameObject b = GameObject.Find ("NumBombsText");
				this.numBombsText = b.guiText;
				
				GameObject c = GameObject.Find ("NumSpongecakesText");
				this.numSpongecakesText =c.guiText;
			}
			
			// Each count shows as "X n" and turns blank at zero or below.
			if(Globals.Instance.NumSandbagsToPlace > 0)
			{
				int numSandbags = Globals.Instance.NumSandbagsToPlace;
				if(numSandbags == 11)
					this.numSandbagsText.text = "X 1 1";
				else
					this.numSandbagsText.text = "X " + Globals.Instance.NumSandbagsToPlace;
			}
			else
			{
				 this.numSandbagsText.text = string.Empty;
			}
				
			if(Globals.Instance.NumBombsToPlace > 0)
			{
				this.numBombsText.text = "X " + Globals.Instance.NumBombsToPlace;
			}
			else
			{
				this.numBombsText.text = string.Empty;
			}
			
			if(Globals.Instance.NumSpongecakesToPlace > 0)
			{
				this.numSpongecakesText.text = "X " + Globals.Instance.NumSpongecakesToPlace;
			}
			else
			{
				this.numSpongecakesText.text = string.Empty;
			}
		}
	}
	
	// OnGUI is called for rendering and handling GUI events
	public void OnGUI() {
		// An empty string means the localized label has not been fetched yet, so it is loaded once
		// and cached.
		if(this.doneText == string.Empty)
			this.doneText = Globals.Instance.localization.GetString(Localization.ResourceKey.Done);
		
		GUI.skin = Globals.Instance.zombieDefenseSkin;

		// if the Prepares GUI is active, show the HUD
		if (guiMode != GuiMode.Default) {
			DefenseModeGlobals.Instance.IsGuiActive = true;
		}
	
		// Hiding the button after a press, while a drag is active or while help is shown stops a
		// second end from being scheduled.
		if (guiMode == GuiMode.Default && !IsDragging && endPrepModeCycle == 0 && !Globals.Instance.IsHelpVisible) {
			if (GUI.Button(doneButtonRect, this.doneText)) {
            	// The end waits two frames, so at least one frame is drawn after ShowLoading
            	// before the mode ends.
            	endPrepModeCycle = Time.frameCount + 2;
            	DefenseModeGlobals.Instance.ShowLoading();
			}
		}
	}

	public GameObject CreateObstacle(GameObject obstaclePrefab, Vector3 placementPoint) {

		GameObject newObstacle = (GameObject)Instantiate(obstaclePrefab, placementPoint, Quaternion.identity);
		// The new obstacle is turned to face the camera.
		newObstacle.transform.LookAt(Camera.mainCamera.transform);

		//----Now Create a NodeCollider for the obstacle
		GameObject newNodeCollider = (GameObject)Instantiate(nodeCollider, newObstacle.transform.position, Quaternion.identity);

		// The node collider is instantiated even when the prefab has no Obstacle component, but it
		// is linked only when there is one.
		Obstacle o = newObstacle.GetComponent(typeof(Obstacle)) as Obstacle;
		if (o != null)
		{
			o.NodeCollider = newNodeCollider;
			((NodeCollider)o.NodeCollider.GetComponent(typeof(NodeCollider))).Obstacle = o;
		}

		return newObstacle;
	}

	public void BeginObstaclePlacement(GameObject obstacle) {
		if (obstacleBeingDragged != null) {
			((Obstacle)obstacleBeingDragged.GetComponent(typeof(Obstacle))).IsDragging = false;
		}

		if (bombBeingDragged != null)
		{
			((Bomb)bombBeingDragged.GetComponent(typeof(Bomb))).IsDragging = false;
			bombBeingDragged = null;
		}

		if (spongecakeBeingDragged != null)
		{
			((Spongecake)spongecakeBeingDragged.GetComponent(typeof(Spongecake))).IsDragging = false;
			spongecakeBeingDragged = null;
		}

		// Without an Obstacle component the previous obstacle reference stays, and its drag flag
		// has already been cleared above.
		Obstacle o = obstacle.GetComponent(typeof(Obstacle)) as Obstacle;
		if (o != null)
		{
			obstacleBeingDragged = obstacle;
			o.IsDragging = true;
		}
		
		foreach (GameObject a in prepareModeDraggingObjects)
		{
			a.active = true;
		}
	}

	public void EndObstaclePlacement() {
		if (obstacleBeingDragged != null) {
			Obstacle p = (Obstacle)obstacleBeingDragged.GetComponent(typeof(Obstacle));
			p.IsDragging = false;
			obstacleBeingDragged = null;
			// The obstacle panel is hidden only when something was actually being dragged; the
			// tagged objects are always hidden.
			DefenseModeGlobals.Instance.HideObstacleGUI();
		}

		foreach (GameObject a in prepareModeDraggingObjects)
		{
			a.active = false;
		}
	}

	public bool IsDragging
	{
		get
		{
			// A human drag counts too, so it also hides the Done button.
			return (obstacleBeingDragged != null || bombBeingDragged != null || spongecakeBeingDragged != null || humanBeingDragged != null);
		}
	}
	
	public void BeginBombPlacement(GameObject bomb) {
		if (obstacleBeingDragged != null) {
			((Obstacle)obstacleBeingDragged.GetComponent(typeof(Obstacle))).IsDragging = false;
			obstacleBeingDragged = null;
		}

		if (bombBeingDragged != null) {
			((Bomb)bombBeingDragged.GetComponent(typeof(Bomb))).IsDragging = false;
		}

		if (spongecakeBeingDragged != null) {
			((Spongecake)spongecakeBeingDragged.GetComponent(typeof(Spongecake))).IsDragging = false;
			spongecakeBeingDragged = null;
		}

		Bomb b = bomb.GetComponent(typeof(Bomb)) as Bomb;
		if (b != null)
		{
			bombBeingDragged = bomb;
			b.IsDragging = true;
		}
		
		foreach (GameObject a in prepareModeDraggingObjects)
		{
			a.active = true;
		}
	}

	public void EndBombPlacement() {
		if (bombBeingDragged != null) {
			Bomb p = (Bomb)bombBeingDragged.GetComponent(typeof(Bomb));
			p.IsDragging = false;
			bombBeingDragged = null;
			DefenseModeGlobals.Instance.HideObstacleGUI();
		}

		foreach (GameObject a in prepareModeDraggingObjects)
		{
			a.active = false;
		}
	}

	public void BeginSpongecakePlacement(GameObject spongecake) {
		if (obstacleBeingDragged != null) {
			((Obstacle)obstacleBeingDragged.GetComponent(typeof(Obstacle))).IsDragging = false;
			obstacleBeingDragged = null;
		}

		if (bombBeingDragged != null) {
			((Bomb)bombBeingDragged.GetComponent(typeof(Bomb))).IsDragging = false;
			bombBeingDragged = null;
		}

		if (spongecakeBeingDragged != null) {
			((Spongecake)spongecakeBeingDragged.GetComponent(typeof(Spongecake))).IsDragging = false;
		}

		Spongecake b = spongecake.GetComponent(typeof(Spongecake)) as Spongecake;
		if (b != null)
		{
			spongecakeBeingDragged = spongecake;
			b.IsDragging = true;
		}
		
		foreach (GameObject a in prepareModeDraggingObjects)
		{
			a.active = true;
		}
	}

	public void EndSpongecakePlacement() {
		if (spongecakeBeingDragged != null) {
			Spongecake p = (Spongecake)spongecakeBeingDragged.GetComponent(typeof(Spongecake));
			p.IsDragging = false;
			spongecakeBeingDragged = null;
			DefenseModeGlobals.Instance.HideObstacleGUI();
		}

		foreach (GameObject a in prepareModeDraggingObjects)
		{
			a.active = false;
		}
	}
	
	// humans don't have their own GUIs, so no need for a different handler
	public void BeginHumanPlacement(Human human)
	{
		// Only the reference is recorded, which keeps IsDragging true until EndHumanPlacement.
		humanBeingDragged = human.gameObject;
	}
	
	public void EndHumanPlacement()
	{
		humanBeingDragged = null;
	}
	
	public void HandleDeleteDragTarget()
	{
		// Only one item is deleted, checked in the order obstacle, bomb, spongecake.
		if(obstacleBeingDragged != null)
		{
			// The component is fetched first because EndObstaclePlacement clears the field.
			Obstacle ob = (Obstacle)obstacleBeingDragged.GetComponent(typeof(Obstacle));
			
			EndObstaclePlacement();
			ob.DestroyIncludingTools();
			
			// The count comes back only if placing the item had already taken it; e.g. 3 sandbags
			// left becomes 4.
			if(ob.HasBeenDeducted)
			{
				Globals.Instance.NumSandbagsToPlace++;
			}
		}
		else if(bombBeingDragged != null)
		{
			Bomb b = (Bomb)bombBeingDragged.GetComponent(typeof(Bomb));

			EndBombPlacement();
			
			if(b.HasBeenDeducted)
			{
				Globals.Instance.NumBombsToPlace++;
			}
			
			// The bomb is unregistered before its object is destroyed.
			DefenseModeGlobals.Instance.UnregisterBomb(b);
			Destroy(b.gameObject);
		}
		else if(spongecakeBeingDragged != null)
		{
			Spongecake s = (Spongecake)spongecakeBeingDragged.GetComponent(typeof(Spongecake));

			EndSpongecakePlacement();
	
			if(s.HasBeenDeducted)
			{
				Globals.Instance.NumSpongecakesToPlace++;
			}

			DefenseModeGlobals.Instance.UnregisterSpongecake(s);
			Destroy(s.gameObject);
		}
	}
}
