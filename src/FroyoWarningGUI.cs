/*
 * Shows a full-screen warning to Samsung devices whose OS string contains "2.1", then loads the
 * "Globals" scene once OK is pressed. OnGUI sets isFinished and Update performs the load; other
 * devices skip straight to "Globals".
 */
using UnityEngine;

public class FroyoWarningGUI : MonoBehaviour {

	public GUISkin				guiSkinHD;
	public GUISkin				guiSkin;
	
	/* PRIVATE MEMBERS */
	
	private	bool				isFinished = false;
	private	GUISkin				guiSkinToUse;
	private	Rect				boxRect;
	private	Rect				labelRect;
	
	private	Rect				buttonRect;
	private	bool				needsWarning = false;

	
	/* START */
	
	private void Start() {
		
		// The model is lowercased, so "GT-I9000" matches.
		needsWarning = SystemInfo.operatingSystem.Contains("2.1") && (iPhoneSettings.model.ToLower().Contains("gt-i9000") || iPhoneSettings.model.ToLower().Contains("samsung"));
		if(!needsWarning) {
			Application.LoadLevel("Globals");
		}
		
		// Example: an 800-pixel-wide screen gets the HD skin; 480 gets the standard skin.
		if( Screen.width > 600) {
			guiSkinToUse = guiSkinHD;
		} else {
			guiSkinToUse = guiSkin;
		}
		
		// Centred 440x200 box; on 800x480 it starts at (180, 132).
		boxRect		= new Rect(Screen.width/2f-220, Screen.height/2f-108, 440, 200);
		labelRect	= new Rect(Screen.width/2f-200, Screen.height/2f-74, 400, 240);

		// Horizontally centred and sitting 70 pixels above the bottom edge.
		buttonRect	= new Rect(Screen.width/2f-45, Screen.height-70, 90, 60);
	}

	
	/* UPDATE */
	
	private void Update() {
		// The isLoadingLevel check stops LoadLevel being requested again every frame while the
		// scene is still loading.
		if(isFinished && !Application.isLoadingLevel) {
			Application.LoadLevel("Globals");
		}
	}
	

	/* ON GUI */
	
	private void OnGUI() {
		if(needsWarning) {
			
			GUI.skin = guiSkinToUse;
			
			// draw alert window
			GUI.Box(boxRect, "WARNING!");
			var text = "This game requires Android 2.2 (Froyo) in order to run correctly on Samsung devices like this one. Your carrier will be offering an update to Android 2.2 in the near future. Until then, this game is likely to be unstable. You are welcome to play anyway, but be aware that it will crash and misbehave intermittently until you upgrade to Android 2.2.";
			GUI.Label(labelRect, text);
			
			// OK button
			if( GUI.Button(buttonRect, "OK") ) {
				isFinished = true;
			}
		
		} else {
			isFinished = true;
		}
	}

}
