using UnityEngine;

/// <summary>
/// A figure that looks left or right: a negative Facing.x mirrors the sprite, a positive one turns
/// it back, and a Facing straight up or down the screen keeps the side it had.
/// </summary>
public class Biped : MonoBehaviour {
	private Vector3 facing = new Vector3(1, 0, 0);
	
	public Vector3 Facing {
		get { return facing; }
		set {
			facing = value;
			if (facing.x != 0) {
				Vector3 scale = transform.localScale;
				scale.x = facing.x < 0 ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
				transform.localScale = scale;
			}
		}
	}
}
