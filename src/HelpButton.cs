using UnityEngine;

/// <summary>
/// The help button of a screen. A tap on its texture shows the help text of the current game mode
/// and sets Globals.IsHelpVisible, so the screen hides or dims its own controls; the next tap (the
/// button now serves as the back button) hides it again.
/// </summary>
public class HelpButton : MonoBehaviour {
	
	public void Update() {
		if (Input.GetMouseButtonDown(0) && HelpText != null) {
			Rect rect = guiTexture.GetScreenRect();
			if (Input.mousePosition.x >= rect.xMin && Input.mousePosition.y >= rect.yMin && Input.mousePosition.x <= rect.xMax && Input.mousePosition.y <= rect.yMax) {
				Globals.Instance.IsHelpVisible = !Globals.Instance.IsHelpVisible;
			}
		}
	}
	
	public void OnGUI() {
		if (Globals.Instance.IsHelpVisible && HelpText != null) {
			GUI.skin = Globals.Instance.zombieDefenseSkin;
			GUI.Label(new Rect(Screen.width * 0.1f, Screen.height * 0.15f, Screen.width * 0.8f, Screen.height * 0.7f), HelpText);
		}
	}
	
	/// <summary>
	/// Leaving the screen leaves the help too.
	/// </summary>
	public void OnDisable() {
		if (Globals.Instance != null) {
			Globals.Instance.IsHelpVisible = false;
		}
	}
	
	/// <summary>
	/// Null in a mode that has no help.
	/// </summary>
	private string HelpText {
		get {
			Globals.GameMode mode = Globals.Instance.CurrentGameMode;
			if (mode == Globals.GameMode.Equip) {
				return Globals.Instance.Localization.GetString(Localization.ResourceKey.ArmHelp);
			}
			else if (mode == Globals.GameMode.Search) {
				return Globals.Instance.Localization.GetString(Localization.ResourceKey.SearchHelp);
			}
			else if (mode == Globals.GameMode.PickLocation) {
				return Globals.Instance.Localization.GetString(Localization.ResourceKey.PickLocationHelp);
			}
			else if (mode == Globals.GameMode.Prepare) {
				return Globals.Instance.Localization.GetString(Localization.ResourceKey.PrepareDefensesHelp);
			}
			return null;
		}
	}
}
