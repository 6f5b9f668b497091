/*
 * Forwards mouse clicks on this collider to whichever Obstacle was assigned through the Obstacle
 * property.
 */
using UnityEngine;

public class NodeCollider : MonoBehaviour {
	
	private Obstacle obstacle;
			
	public void Start() {
	}
	
	public void Update() {
	}
	
	public void OnMouseDown() {
		obstacle.OnMouseDown();
	}
	
	public Obstacle Obstacle {
		get {
			return obstacle;
		}
		set {
			obstacle = value;
		}
	}
}
