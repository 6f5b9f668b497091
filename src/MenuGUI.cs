/*
 * Shows a full-screen pause menu whose buttons only set flags in OnGUI; Update then acts on one
 * set flag, checked in the order continue, restart, quit, and never while a level is loading.
 */
using UnityEngine;

public class MenuGUI : MonoBehaviour {
	
	private bool continueGame;
	private bool restartGame;
	private bool quitGame;
	/// <summary>
	/// Set after a choice is acted on, so Update ignores any later clicks.
	/// </summary>
	private bool hasEnded;
	
	public void Start() {
		guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
	}
	
	public void Update() {
		if (!hasEnded && !Application.isLoadingLevel) {
			if (continueGame) {
				Globals.Instance.HandleMenuDismissed();
				Destroy(gameObject, 0.5f);
				hasEnded = true;
			}
			else if (restartGame) {
				Globals.Instance.HandleMenuDismissed();
				Globals.Instance.DeleteSavedGame();
				Globals.Instance.PlayAgain();
				hasEnded = true;
			}
			else if (quitGame) {
				Application.Quit();
				hasEnded = true;
			}
		}
	}

	public void OnGUI() {
		GUI.skin = Globals.Instance.zombieDefenseSkin;
		if (GUI.Button(new Rect(Screen.width / 2f - 100, Screen.height / 2f - 110, 200, 65), "Continue")) {
			continueGame = true;
		}
		if (GUI.Button(new Rect(Screen.width / 2f - 100, Screen.height / 2f - 10, 200, 65), "Quit")) {
			quitGame = true;
		}
		if (GUI.Button(new Rect(Screen.width / 2f - 100, Screen.height / 2f + 90, 200, 65), "Play Again")) {
			restartGame = true;
		}
	}
}
