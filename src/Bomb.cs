/*
 * Places and detonates bombs. In Prepare mode a dragged bomb follows the mouse, snapped to grid
 * nodes. In any other mode, clicking the bomb detonates it, dealing 1000 damage to every zombie
 * and human within a horizontal radius unless an obstacle-layer collider lies in between. Update
 * moves the drag through UpdatePosition and turns left clicks on this bomb into OnMouseDown. The
 * IsDragging setter commits a drop: it keeps the last valid point, deducts one from the global
 * bomb count once and registers the bomb, or it restores the earlier spot or destroys the object.
 * Registration with DefenseModeGlobals is undone on disable and on explosion.
 */
using UnityEngine;
using System.Collections;

public class Bomb : MonoBehaviour {
	public GameObject explosionPrefab;
	
	/// <summary>
	/// Squared once in Start into blastRadiusSquared, so changing blastRadius after Start does not
	/// change the range test.
	/// </summary>
	public float blastRadius;
	public int maxDamage;
	
	private bool isDragging = false;
	
	private MeshRenderer meshRenderer;
	
	private Vector3 recentPlacementPoint;
	private Vector3 preDragPosition;
	/// <summary>
	/// Makes NumBombsToPlace drop only on the first successful drop, not when a placed bomb is
	/// dragged again.
	/// </summary>
	private bool hasBeenDeducted = false;
	
	/// <summary>
	/// Blocks a second detonation during the 0.1 s before the delayed Destroy removes the object.
	/// </summary>
	private bool hasExploded = false;
	
	private float blastRadiusSquared;
	
	// Use this for initialization
	void Start () {
		
		meshRenderer = GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		blastRadiusSquared = blastRadius * blastRadius;
		
	}
	
	// Update is called once per frame
	void Update () {
		if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare && isDragging) {
			RaycastHit hit = new RaycastHit();
			// Dividing the mouse position by the screen size gives viewport coordinates from 0 to
			// 1. The ray hits only the ground layer, the hit's x and z are snapped with
			// RoundToNode, and y is fixed at 0.1.
			if (Physics.Raycast(Camera.mainCamera.ViewportPointToRay(new Vector3(Input.mousePosition.x / Screen.width,Input.mousePosition.y / Screen.height, 0)), out hit, Mathf.Infinity, DefenseModeGlobals.LayerMaskGround)) {
				Vector3 p = new Vector3(DefenseModeGlobals.Instance.RoundToNode(hit.point.x),0.1f, DefenseModeGlobals.Instance.RoundToNode(hit.point.z));
				UpdatePosition(p);
			}
		}
		// Clicks are ignored while a molotov is lit and for 2 seconds after the last throw. The
		// ray must hit this object's own collider on the bomb layer, so each bomb reacts only to
		// clicks on itself.
		if (Input.GetMouseButtonDown(0) && !DefenseModeGlobals.Instance.isMolotovLit && Time.time - DefenseModeGlobals.Instance.PreviousMolotovThrownTime > 2) {
			RaycastHit hit = new RaycastHit();
			if (Physics.Raycast(Camera.mainCamera.ViewportPointToRay(new Vector3(Input.mousePosition.x / Screen.width,Input.mousePosition.y / Screen.height, 0)), out hit, Mathf.Infinity, DefenseModeGlobals.LayerMaskBomb) && (hit.collider != null && hit.collider.gameObject == this.gameObject)) {
				Globals.Instance.bombSelected = true;
				OnMouseDown();
			}
		}
	}
	
	public void OnDisable() {
		if (DefenseModeGlobals.Instance != null) {
			DefenseModeGlobals.Instance.UnregisterBomb(this);			
		}	
	}
	
	/// <summary>
	/// In Prepare mode a click starts placement through PrepareGUI unless a drag is already
	/// running; in any other mode it detonates.
	/// </summary>
	public void OnMouseDown() {
		if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare) {
			if (!DefenseModeGlobals.Instance.PrepareGUI.IsDragging) {
				DefenseModeGlobals.Instance.PrepareGUI.BeginBombPlacement(this.gameObject);
			}
			Globals.Instance.bombSelected = false;
		}
		else {
			if (!hasExploded && !DefenseModeGlobals.Instance.isMolotovLit) {
				// Unregistering and setting hasExploded before the damage loops stops a second
				// click from detonating again.
				DefenseModeGlobals.Instance.UnregisterBomb(this);
				DefenseModeGlobals.Instance.ShakeCamera();
				hasExploded = true;
				GameObject explosion = (GameObject)Object.Instantiate(explosionPrefab);
				explosion.transform.position = new Vector3(transform.position.x, 1.3f, transform.position.z);
				Globals.Instance.PlayBombExplodeClip();
				
				// check zombies for damage
				foreach(Zombie zombie in DefenseModeGlobals.Instance.Zombies) {				
					// get distance
					Vector3 distanceVector = zombie.transform.position - this.transform.position;
					distanceVector.y = 0; // not considering height?
					
					// if in range...
					if (distanceVector.sqrMagnitude <= blastRadiusSquared) {
						
						RaycastHit hit = new RaycastHit();
						Vector3 raycastingToVector = zombie.transform.position;
						raycastingToVector.y = zombie.targetHeight;
						
						// The sight ray runs to the zombie's targetHeight and is capped at the
						// exact distance, so obstacles beyond the zombie do not block it.
						Vector3 direction = raycastingToVector - this.transform.position;
						float magnitude = direction.magnitude;
						direction = direction.normalized;
						Ray ray = new Ray(this.transform.position, direction);
						// Damage applies only when nothing on the obstacle layer lies between the bomb
						// and the target height, so cover blocks the blast.
						if (!Physics.Raycast(ray, out hit, magnitude, DefenseModeGlobals.LayerMaskObstacle)) {
							zombie.TakeDamage(1000);
						}
					}
				}
				
				// Humans is copied into deleteList and the loop walks the copy, so its enumeration
				// does not depend on any change TakeDamage makes to Humans.
				ArrayList deleteList = new ArrayList();
				// check humans for damage
				foreach(GameObject human in DefenseModeGlobals.Instance.Humans) {
					deleteList.Add(human);
				}
				
				foreach(GameObject human in deleteList) {
					// get distance
					Vector3 distanceVector = human.transform.position - this.transform.position;
					distanceVector.y = 0; // not considering height?
					
					// if in range...
					if (distanceVector.sqrMagnitude <= blastRadiusSquared) {
					
						RaycastHit hit = new RaycastHit();
						Vector3 raycastingToVector = human.transform.position;
						// Humans are aimed at a fixed height of 0.8, not a per-object target
						// height.
						raycastingToVector.y = 0.8f;
						
						Vector3 direction = raycastingToVector - this.transform.position;
						float magnitude = direction.magnitude;
						direction = direction.normalized;
						Ray ray = new Ray(this.transform.position, direction);
						if (!Physics.Raycast(ray, out hit, magnitude, DefenseModeGlobals.LayerMaskObstacle)) {
						
							Human humanScript = (Human)human.GetComponent(typeof(Human));
							
							humanScript.TakeDamage(1000);
						}					
					}
				}
				
				
				Destroy(this.gameObject, 0.1f);
			}
		}
	}
	
	/// <summary>
	/// Returns true only when the cell is clear, and moves the bomb only then. It always records
	/// recentPlacementPoint, so the IsDragging setter re-tests the last hovered point, valid or
	/// not.
	/// </summary>
	bool UpdatePosition(Vector3 placementPoint)
	{
		bool placedObject = false;
		Vector3 pointToShowUI = placementPoint;
		// The placement marker is drawn at ground level, while the bomb sits at the y passed in
		// (0.1 from Update).
		pointToShowUI.y = 0f;
		// A 0.25-radius vertical capsule from height 0 to 20 tests the grid cell against the
		// obstacle and void layers; any overlap marks the spot invalid and hides the mesh.
		if (Physics.CheckCapsule(new Vector3(placementPoint.x,0,placementPoint.z), new Vector3(placementPoint.x,20,placementPoint.z), 0.25f, DefenseModeGlobals.LayerMaskObstacle | DefenseModeGlobals.LayerMaskVoid)) {
			DefenseModeGlobals.Instance.ShowInvalidObstacleGUI(pointToShowUI);
			if (meshRenderer != null) {
				meshRenderer.enabled = false;
			}
		}
		else {
			DefenseModeGlobals.Instance.ShowValidObstacleGUI(pointToShowUI);
			if (meshRenderer != null) {
				meshRenderer.enabled = true;
			}
			
			transform.position = placementPoint;			
			placedObject = true;
		}
		
		recentPlacementPoint = placementPoint;
		return placedObject;
	}
	
	public bool IsDragging {
		
		get {
			return isDragging;
		}
		
		set {
			
			// Setting true outside Prepare mode becomes false, so a drag can only start in
			// Prepare; on an idle bomb this changes nothing.
			if (value == true && Globals.Instance.CurrentGameMode != Globals.GameMode.Prepare) {
				value = false;
			}
			
			if (isDragging != value) {
				if (value == true) {
					
					preDragPosition = this.transform.position;
					// Layer 0 during the drag, then the bomb layer after, takes the bomb out of
					// the click raycast in Update while it is being moved.
					this.gameObject.layer = 0;
				}
				else {
					// On drop, the last hovered point is tested again. If it is clear, the bomb is
					// counted and registered. If the bomb never had a real spot
					// (BombPlacementDragSource spawns new bombs at -1000, so x <= -900), it is
					// destroyed. Otherwise it returns to its spot from before the drag, or is
					// destroyed if that spot is now blocked.
					if (UpdatePosition(recentPlacementPoint)) {
						
						if (!hasBeenDeducted) {
							Globals.Instance.NumBombsToPlace = Globals.Instance.NumBombsToPlace - 1;		
							hasBeenDeducted = true;
						}
						
						// Runs on every valid drop, including re-drags of bombs that are already
						// placed.
						DefenseModeGlobals.Instance.RegisterBomb(this);
					}
					
					else if (preDragPosition.x <= -900){
						Destroy(this.gameObject); 
					}
					else if (!UpdatePosition(preDragPosition)) {
						Destroy(this.gameObject);
					}
					
					this.gameObject.layer = DefenseModeGlobals.LayerBomb;					
				}
				
				// Assigned after the drop handling, so the UpdatePosition calls above run while
				// the bomb is still flagged as dragging.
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
}
