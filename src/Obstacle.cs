/*
 * Handles a placeable obstacle during the prepare phase and its damage afterwards. While it is
 * dragged, Update snaps it to the node under the cursor and UpdatePosition accepts or rejects each
 * spot; when the drag ends, the obstacle settles there, returns to its starting spot, or is
 * destroyed. A separate node collider object follows it and stands in for it in physics queries,
 * and Orient picks a wall texture from the neighbours that collider finds. Placing or removing an
 * obstacle marks the pathfinding data dirty.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour {
	
	public delegate void ObstacleDestroyedHandler(Obstacle destroyed);
	/// <summary>
	/// Raised from TakeDamage just before the obstacle destroys itself.
	/// </summary>
	public event ObstacleDestroyedHandler OnObstacleDestroyed;
	
	public int hitPoints;
	
	public Texture2D crossTex;
	public Texture2D northeastCornerTex;
	public Texture2D northeastTex;
	public Texture2D northeastTeeTex;
	public Texture2D northwestCornerTex;
	public Texture2D northwestTex;
	public Texture2D northwestTeeTex;
	public Texture2D orphanTex;
	public Texture2D southeastCornerTex;
	public Texture2D southeastTeeTex;
	public Texture2D southwestCornerTex;
	public Texture2D southwestTeeTex;
	
	private GameObject nodeCollider;
	
	private bool isDragging;
	private Vector3 preDragPosition;
	private Vector3 recentPlacementPoint;
	/// <summary>
	/// Indexed by the NeighborId bitmask built in Orient, so all 16 entries set in Start must be in
	/// place before Orient runs.
	/// </summary>
	private Texture2D[] neighborTextures = new Texture2D[16];
	private MeshRenderer meshRenderer;
	private bool isOrientationDirty;
		
	private bool hasBeenDeducted;
	private MeshFilter meshFilter;
	
	private bool hasAppeared;
	
	public void Start() {
		
		meshRenderer = GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		
		// For example, left and right neighbours give 1|4 = 5 and the northwest piece, front and
		// back give 2|8 = 10 and the northeast piece, and all four give 15 and the cross.
		neighborTextures[0] = orphanTex;
		neighborTextures[15] = crossTex;
		neighborTextures[1] = northwestTex;
		neighborTextures[4] = northwestTex;
		neighborTextures[5] = northwestTex;
		neighborTextures[2] = northeastTex;
		neighborTextures[8] = northeastTex;
		neighborTextures[10] = northeastTex;
		neighborTextures[3] = southwestCornerTex;
		neighborTextures[9] = southeastCornerTex;
		neighborTextures[6] = northwestCornerTex;
		neighborTextures[12] = northeastCornerTex;
		neighborTextures[11] = southeastTeeTex;
		neighborTextures[14] = northwestTeeTex;
		neighborTextures[7] = southwestTeeTex;
		neighborTextures[13] = northeastTeeTex;
	}
	
	private enum NeighborId {
		Left = 1,
		Front = 2,
		Right = 4,
		Back = 8
	}

	public void Orient() {
		Obstacle leftObstacle = null;
		Obstacle bottomObstacle = null;
		Obstacle rightObstacle = null;
		Obstacle topObstacle = null;
		
		// 0.75 of a node reaches adjacent cells only; every hit on the obstacle layer must
		// carry a NodeCollider with its Obstacle set.
		Collider[] colliders = Physics.OverlapSphere(transform.position, DefenseModeGlobals.Instance.Pathfinder.nodeSize * 0.75f, DefenseModeGlobals.LayerMaskObstacle);
		foreach (Collider collider in colliders) {
			if (collider.gameObject != gameObject) {
				NodeCollider nodeCollider = (NodeCollider) collider.gameObject.GetComponent(typeof(NodeCollider));
				Obstacle otherObstacle = nodeCollider.Obstacle;
				if (otherObstacle != this) {
					// A neighbour counts on an axis only if it is more than 0.25 units off; lower
					// z is taken as top (Back) and higher z as bottom (Front), and a later
					// collider on the same side replaces an earlier one.
					if (otherObstacle.transform.position.x < transform.position.x - 0.25f) {
						leftObstacle = otherObstacle;
					}
					else if (otherObstacle.transform.position.x > transform.position.x + 0.25f) {
						rightObstacle = otherObstacle;
					}
					if (otherObstacle.transform.position.z < transform.position.z - 0.25f) {
						topObstacle = otherObstacle;
					}
					else if (otherObstacle.transform.position.z > transform.position.z + 0.25f) {
						bottomObstacle = otherObstacle;
					}
				}
			}
		}
		
		int index = 0;
		if (leftObstacle != null) {
			index |= (int) NeighborId.Left;
		}
		if (rightObstacle != null) {
			index |= (int) NeighborId.Right;
		}
		if (bottomObstacle != null) {
			index |= (int) NeighborId.Front;
		}
		if (topObstacle != null) {
			index |= (int) NeighborId.Back;
		}
		
		renderer.material.SetTexture("_MainTex", neighborTextures[index]);
		
		// Neighbours are flagged instead of being reoriented here; each one redoes its own texture
		// on its next Update that is not part of a drag.
		if (topObstacle != null) {
			topObstacle.isOrientationDirty = true;
		}
		if (bottomObstacle != null) {
			bottomObstacle.isOrientationDirty = true;
		}
		if (rightObstacle != null) {
			rightObstacle.isOrientationDirty = true;
		}
		if (leftObstacle != null) {
			leftObstacle.isOrientationDirty = true;
		}
	}
	
	public void Update() {
		if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare) {
			if (isDragging) {
				
				// With an offset of 0, the ray passes exactly under the cursor.
				int dragOffset = 0;
				
				RaycastHit hit = new RaycastHit();
				// Follows the cursor onto the ground layer, snapped to the node grid.
				if (Physics.Raycast(Camera.mainCamera.ViewportPointToRay(new Vector3(Input.mousePosition.x / Screen.width, (Input.mousePosition.y + dragOffset) / Screen.height, 0)), out hit, float.PositiveInfinity, DefenseModeGlobals.LayerMaskGround)) {
					
					// Height 0.3 is used for every placement, and x and z come from RoundToNode.
					Vector3 placementPoint = new Vector3(DefenseModeGlobals.Instance.RoundToNode(hit.point.x), 0.3f, DefenseModeGlobals.Instance.RoundToNode(hit.point.z));
					UpdatePosition(placementPoint);
				}
			}
			else if (isOrientationDirty) {
				Orient();
				isOrientationDirty = false;
			}
		}
	}
	
	public void TakeDamage(int damage) {
		hitPoints -= damage;
		// Damage that takes hit points to zero or below destroys the obstacle, and listeners are
		// told before it goes.
		if (hitPoints <= 0) {
			if (OnObstacleDestroyed != null) {
				OnObstacleDestroyed(this);
			}
			DestroyIncludingTools();
		}
	}

	public void OnMouseDown() {
		// Ignored outside the prepare phase and while the prepare GUI reports a drag in progress.
		if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare && !DefenseModeGlobals.Instance.PrepareGUI.IsDragging) {
			DefenseModeGlobals.Instance.PrepareGUI.BeginObstaclePlacement(gameObject);
		}
	}
	
	private bool UpdatePosition(Vector3 placementPoint) {
		return UpdatePosition(placementPoint, false);
	}
	
	private bool UpdatePosition(Vector3 placementPoint, bool force) {
		// returns whether or not the obstacle successfully placed at the specified argument

		bool updated = false;
		
		Vector3 guiPlacementPoint = placementPoint;
		guiPlacementPoint.y = 0;
		
		// The spot is blocked by an obstacle, or with wider radii by a void or a human.
		bool isBlocked = false;
		// force skips every check; it is used to put an obstacle back where it stood before the
		// drag.
		if (!force) {
			// check to see if there are any obstacles in the way
			if (Physics.CheckCapsule(new Vector3(placementPoint.x, 0, placementPoint.z), new Vector3(placementPoint.x, 20, placementPoint.z), 0.25f, DefenseModeGlobals.LayerMaskObstacle)) {
				isBlocked = true;
			}
			if (!isBlocked && Physics.CheckCapsule(new Vector3(placementPoint.x, 0, placementPoint.z), new Vector3(placementPoint.x, 20, placementPoint.z), 0.6f, DefenseModeGlobals.LayerMaskVoid)) {
				isBlocked = true;
			}
			if (!isBlocked && Physics.CheckCapsule(new Vector3(placementPoint.x, 0, placementPoint.z), new Vector3(placementPoint.x, 20, placementPoint.z), 0.51f, DefenseModeGlobals.LayerMaskHuman)) {
				isBlocked = true;
			}
		}
		
		// A blocked spot hides the mesh and leaves the obstacle where it was, while the invalid
		// marker is shown at the cursor's spot.
		if (isBlocked) {
			DefenseModeGlobals.Instance.ShowInvalidObstacleGUI(guiPlacementPoint);
			
			if (meshRenderer != null) {
				meshRenderer.enabled = false;
			}
		}
		else {
			DefenseModeGlobals.Instance.ShowValidObstacleGUI(guiPlacementPoint);
			
			if (meshRenderer != null) {
				meshRenderer.enabled = true;
			}
			
			transform.position = placementPoint;
			nodeCollider.transform.position = transform.position;
			
			updated = true;
		}
		// Recorded even when the spot is blocked, so ending the drag retries the last spot the
		// cursor reached.
		recentPlacementPoint = placementPoint;
		return updated;
	}
	
	public void LateUpdate() {
		if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare && isDragging) {
			// Keeps the node collider on the obstacle after any movement made during this frame's
			// updates.
			nodeCollider.transform.position = transform.position;
		}
	}
	
	public GameObject NodeCollider {
		get {
			return nodeCollider;
		}
		set {
			nodeCollider = value;
		}
	}
	
	public bool IsDragging {
		get {
			return isDragging;
		}
		set {
			// A drag can only begin in the prepare phase; a request to start one at any other time
			// is treated as false.
			if (value && Globals.Instance.CurrentGameMode != Globals.GameMode.Prepare) {
				value = false;
			}
			
			if (isDragging != value) {
				if (value) {
					preDragPosition = transform.position;
					// Moving the node collider off the obstacle layer during the drag keeps the
					// blocked-spot check and neighbours from finding this obstacle itself.
					nodeCollider.layer = 0;
				}
				else {
					// end of drag
					if (UpdatePosition(recentPlacementPoint)) {
						
						Orient();
						
						// The sandbag count is charged only the first time an obstacle is placed
						// successfully, so moving it again costs nothing.
						if (!hasBeenDeducted) {
							Globals.Instance.NumSandbagsToPlace = Globals.Instance.NumSandbagsToPlace - 1;
						}
						hasBeenDeducted = true;
	
						DefenseModeGlobals.Instance.RegisterObstacle(this);
						DefenseModeGlobals.Instance.DirtyAStar();
					}
					else if (preDragPosition.x <= -900) {
						// it wasn't initially placed (hacky test)
						DestroyIncludingTools();
					}
					else if (!UpdatePosition(preDragPosition, true)) {
						// wasn't able to replace it
						DestroyIncludingTools();
					}
					// Back on the obstacle layer so other obstacles and the blast raycast see it.
					nodeCollider.layer = DefenseModeGlobals.LayerObstacle;
				}
				isDragging = value;
			}
		}
	}
	
	public bool HasBeenDeducted {
		get {
			return hasBeenDeducted;
		}
		set {
			hasBeenDeducted = value;
		}
	}
	
	public void DestroyIncludingTools() {
		Destroy(gameObject);
		Destroy(nodeCollider);
		// The pathfinder is dirtied in every mode, but the obstacle is unregistered only in the
		// prepare and defend modes.
		DefenseModeGlobals.Instance.Pathfinder.DirtyNodes();
		if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare || Globals.Instance.CurrentGameMode == Globals.GameMode.Defend) {
			DefenseModeGlobals.Instance.UnregisterObstacle(this);
		}
	}
}
