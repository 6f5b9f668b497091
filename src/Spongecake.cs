using UnityEngine;

/// <summary>
/// Cake placed on the floor grid. While being dragged in Prepare mode it follows the mouse, and it
/// is removed when its hit points reach zero.
/// </summary>
public class Spongecake : MonoBehaviour {
	public int hitPoints;
    
    private bool isDragging = false;
    private MeshRenderer meshRenderer;
    private Vector3 recentPlacementPoint;
    private Vector3 preDragPosition;
    private bool hasBeenDeducted = false;
	private bool hasBeenEaten;

	private void Start () {
        meshRenderer = GetComponent(typeof(MeshRenderer)) as MeshRenderer;
	}
	
	private void Update () {
        if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare && isDragging == true)
        {
            // Put spongecake at mouse position (floor layer)
            RaycastHit floorHit = new RaycastHit();
            // Ground layer only. The mouse pixels are divided by the screen size to get viewport
            // coordinates.
            if (Physics.Raycast(Camera.mainCamera.ViewportPointToRay(new Vector3(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height, 0.0f)), out floorHit, float.PositiveInfinity, DefenseModeGlobals.LayerMaskGround))
            {
                // Snapped to the node grid, with y = 0.1 so the cake sits just above the floor.
                Vector3 possiblePlacementPoint = new Vector3(DefenseModeGlobals.Instance.RoundToNode(floorHit.point.x), 0.1f, DefenseModeGlobals.Instance.RoundToNode(floorHit.point.z));
                UpdatePosition(possiblePlacementPoint);
            }
        }

		// This ray picks only the Spongecake layer. It is ignored while a bomb is selected.
		if (Input.GetMouseButtonDown(0))
		{
            RaycastHit cakeHit = new RaycastHit();
            if (Physics.Raycast(Camera.mainCamera.ViewportPointToRay(new Vector3(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height, 0.0f)), out cakeHit, float.PositiveInfinity, DefenseModeGlobals.LayerMaskSpongecake))
			{
				if (cakeHit.collider != null && cakeHit.collider.gameObject == gameObject && (Globals.Instance.bombSelected == false))
				{
					OnMouseDown();
				}
			}
		}
	}

    public void OnMouseDown() {
        if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare)
        {
            if (!DefenseModeGlobals.Instance.PrepareGUI.IsDragging)
            {
                DefenseModeGlobals.Instance.PrepareGUI.BeginSpongecakePlacement(gameObject);
            }
        }
    }

    private bool UpdatePosition(Vector3 placementPoint)
    {
        bool isValid = false;
        Vector3 guiPlacementPoint = placementPoint;
        guiPlacementPoint.y = 0.0f;

        // A spot is valid only when z >= 0, it is a valid node, and nothing on the obstacle or void layer lies
        // in a vertical capsule of radius 0.25 from y = 0 to y = 20.
        if ((placementPoint.z >= 0.0f) && DefenseModeGlobals.Instance.IsValidNodePos(placementPoint) && Physics.CheckCapsule(new Vector3(placementPoint.x, 0.0f, placementPoint.z), new Vector3(placementPoint.x, 20.0f, placementPoint.z), 0.5f * 0.5f, DefenseModeGlobals.LayerMaskObstacle | DefenseModeGlobals.LayerMaskVoid) == false)
        {
            // Line of sight is good and not overlapping other objects
            DefenseModeGlobals.Instance.ShowValidObstacleGUI(guiPlacementPoint);
            meshRenderer.enabled = true;
            transform.position = placementPoint;

            isValid = true;
        }
        else
        {
            // Invalid position, not valid LoS or overlap
            DefenseModeGlobals.Instance.ShowInvalidObstacleGUI(guiPlacementPoint);
            // The renderer can be null when this runs before Start.
            if (meshRenderer != null)
            {
                meshRenderer.enabled = false;
            }
        }

        // The point is kept even when invalid, so the drop check re-tests the last spot under the
        // mouse.
        recentPlacementPoint = placementPoint;

        return isValid;
    }

    public bool IsDragging
    {
        get
        {
            return isDragging;
        }
        set
        {
            // Dragging can start only in Prepare mode.
            if (value == true && Globals.Instance.CurrentGameMode != Globals.GameMode.Prepare)
            {
                // never set isDragging to true if we're in attack mode
                value = false;
            }
            
            if (isDragging != value)
            {
                if (value == true)
                {
                    // begin dragging, record our current position and set our layer to be unclickable
                    preDragPosition = transform.position;
                    // Layer 0 keeps the Spongecake-layer raycast in Update from hitting this cake
                    // during the drag.
                    gameObject.layer = 0;
                }
                else
                {
                    // done dragging, leave the object where it currently is, unless its an invalid position
                    if (UpdatePosition(recentPlacementPoint))
                    {
                        // Deduct one Spongecake from inventory that was just placed
                        if (!hasBeenDeducted) {
                            Globals.Instance.NumSpongecakesToPlace--;
                            hasBeenDeducted = true;
                        }
                        DefenseModeGlobals.Instance.RegisterSpongecake(this);
                    }
                    else if (preDragPosition.x <= -900.0f) // It has been dragged, but has never been placed
                    {
                        Destroy(gameObject);
                    }
                    else if (! UpdatePosition(preDragPosition)) {
                        // previous position is now invalid, must delete
                        Destroy(gameObject);
                    }

                    // make sure we're on the right layer
                    gameObject.layer = DefenseModeGlobals.LayerSpongecake;
                }

                isDragging = value;
            }
        }
    }

    public bool HasBeenDeducted
    {
        get
        {
            return hasBeenDeducted;
        }
        set
        {
            hasBeenDeducted = value;
        }
    }

	public void TakeDamage(int damage) {
		// Hit points bottom out at zero. The cake is unregistered first, then destroyed 0.1 s
		// later.
		hitPoints -= damage;
		
		// Make sure the hitpoints don't go below 0.
		if (hitPoints < 0) {
			hitPoints = 0;
		}
		
		// If hitpoints are 0, then destroy Spongecake
		if (hitPoints == 0) {
	        DefenseModeGlobals.Instance.UnregisterSpongecake(this);
            Destroy(gameObject, 0.1f);
		}
	}
}
