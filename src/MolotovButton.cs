/*
 * Arms a molotov when the player clicks inside this button's screen rectangle while none is lit
 * and at least one remains, spending one from the count; the button is hidden while one is lit.
 */
using UnityEngine;

public class MolotovButton : MonoBehaviour {
	
	private Rect rect;
	private bool isVisible = false;
	private bool isFirstUpdate = true;
			
	public void Start() {
	}
	
	public void Update() {
		if (isFirstUpdate) {
			// Read on the first Update and then reused, so later changes to the rectangle are not
			// picked up.
			rect = guiTexture.GetScreenRect();
	
			isFirstUpdate = false;
		}
		if (DefenseModeGlobals.Instance != null && !DefenseModeGlobals.Instance.isMolotovLit && Globals.Instance.NumMolotovsToThrow > 0 && Input.GetMouseButtonDown(0)) {

			if (Input.mousePosition.x >= rect.xMin) {
				if (Input.mousePosition.y >= rect.yMin) {
					if (Input.mousePosition.x <= rect.xMax) {
						if (Input.mousePosition.y <= rect.yMax) {
							DefenseModeGlobals.Instance.isMolotovLit = true;
							Globals.Instance.NumMolotovsToThrow--;
						}
					}
				}
			}
		}
		
		guiTexture.enabled = !DefenseModeGlobals.Instance.isMolotovLit;
	}
	
	public void LateUpdate() {
	}
	
	public void OnGUI() {
	}
}
