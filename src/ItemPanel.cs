/*
 * Lets the player drag an item from a panel onto a survivor. A mouse press inside the panel, below
 * 255 times ScreenHeightFactor, sets IsDragging on the grabbed panel, which clones itself and then
 * moves the clone with the cursor every frame. On release the clone resolves the drop: an ordinary
 * weapon becomes the survivor's Weapon, a found item is consumed by name, and the clone destroys
 * itself in every case.
 */
using UnityEngine;

public class ItemPanel : MonoBehaviour {

	public int visualIndex;
	
	private bool isDragging = false;
	private ItemPanel draggingItemPanel = null;
	/// <summary>
	/// Null on the panel the player grabs and set on its clone; this split decides which instance
	/// may start a drag and which one handles the drop.
	/// </summary>
	private ItemPanel originatingItemPanel = null;
	private Weapon weapon;
	
	/// <summary>
	/// Set once the drop is handled, so the clone acts only once during the 0.1 seconds before it
	/// is destroyed.
	/// </summary>
	private bool scheduledForDeath;
		
	public void Start() {
		scheduledForDeath = false;
	}
	
	public void Update() {
		if (Input.GetMouseButtonDown(0) && originatingItemPanel == null) {
			Rect rect = guiTexture.GetScreenRect();
			if (Input.mousePosition.y < 255 * Globals.Instance.ScreenHeightFactor) {
				if (Input.mousePosition.x >= rect.xMin) {
					if (Input.mousePosition.y >= rect.yMin) {
						if (Input.mousePosition.x <= rect.xMax) {
							if (Input.mousePosition.y <= rect.yMax) {
								IsDragging = true;
							}
						}
					}
				}
			}
		}
		
		if (!Input.GetMouseButton(0)) {
			IsDragging = false;
			if (originatingItemPanel != null && !scheduledForDeath) {
				
				scheduledForDeath = true;
				
				Vector3 screenPoint = Input.mousePosition;
				screenPoint.x = Mathf.Clamp(screenPoint.x, 0, Screen.width);
				screenPoint.y = Mathf.Clamp(screenPoint.y, 0, Screen.height);
				
				// The survivor near the clamped release point, within 50 pixels, receives the
				// item; with none found, the clone is simply destroyed.
				ArmableSurvivor snareableSurvivor = ArmSurvivorsGUI.Instance.GetSurvivorNearScreenPoint(screenPoint, 50f);
				if (snareableSurvivor != null) {
					if (!weapon.isFoundItem) {
						snareableSurvivor.Weapon = weapon;
						ArmSurvivorsGUI.Instance.HandleWeaponAssignmentChanged();
					}
					else {
						// Each recognised found item triggers its survivor reaction and is removed
						// from the found items; an unrecognised name only logs an error, but mojo
						// is refreshed in every found-item case.
						if (weapon.weaponName == "Righteous Beef Jerky") {
							snareableSurvivor.AcceptBeefJerky();
							ArmSurvivorsGUI.Instance.RemoveFoundItem(weapon);
						}
						else if (weapon.weaponName == "Rich, sensual, dark...chocolate") {
							snareableSurvivor.AcceptChocolate();
							ArmSurvivorsGUI.Instance.RemoveFoundItem(weapon);
						}
						else if (weapon.weaponName == "A pack of cigarettes") {
							snareableSurvivor.AcceptCigarettes();
							ArmSurvivorsGUI.Instance.RemoveFoundItem(weapon);
						}
						else if (weapon.weaponName == "A Ridiculously Stimulating Energy Drink") {
							snareableSurvivor.AcceptEnergyDrink();
							ArmSurvivorsGUI.Instance.RemoveFoundItem(weapon);
						}
						else if (weapon.weaponName == "Fabulous hair care products") {
							snareableSurvivor.AcceptHairCare();
							ArmSurvivorsGUI.Instance.RemoveFoundItem(weapon);
						}
						else if (weapon.weaponName == "A Generic Cola") {
							snareableSurvivor.AcceptSoda();
							ArmSurvivorsGUI.Instance.RemoveFoundItem(weapon);
						}
						else if (weapon.weaponName == "A medley of healthy vegetables") {
							snareableSurvivor.AcceptVeggies();
							ArmSurvivorsGUI.Instance.RemoveFoundItem(weapon);
						}
						else {
							Debug.LogError("Failed to resolve weapon name");
						}
						ArmSurvivorsGUI.Instance.HandleMojoChanged();
					}
				}
				
				Destroy(gameObject, 0.1f);
			}
		}
		
		if (isDragging) {
			PlaceDraggingImage();
		}
	}
	
	private void PlaceDraggingImage() {
		Vector3 position = Input.mousePosition;
		position.x = Mathf.Clamp(position.x, 0, Screen.width);
		position.y = Mathf.Clamp(position.y, 0, Screen.height);
		// Depth 4 passes through ScreenToViewportPoint while x and y become 0–1 viewport units;
		// for example, a cursor at (512, 384) on a 1024×768 screen puts the clone at (0.5, 0.5).
		position.z = 4;
		position = Camera.main.ScreenToViewportPoint(position);
		draggingItemPanel.transform.position = position;
	}
	
	public bool IsDragging {
		get {
			return isDragging;
		}
		set {
			if (value != isDragging) {
				isDragging = value;
				if (isDragging) {
					// The clone copies this panel and is told which panel spawned it and which
					// weapon it carries before its first placement.
					draggingItemPanel = (ItemPanel) Instantiate(this);
					draggingItemPanel.originatingItemPanel = this;
					draggingItemPanel.weapon = ArmSurvivorsGUI.Instance.GetWeaponByVisibleIndex(visualIndex);
					PlaceDraggingImage();
				}
			}
		}
	}
}
