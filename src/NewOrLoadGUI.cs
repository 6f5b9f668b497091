/*
 * Runs the start screen, where the player resumes a saved game or starts a new one and then picks
 * a difficulty. OnGUI only records choices in flags, and Update turns them into a single call,
 * LoadGame or EndCurrentGameMode, with hasEnded making sure it happens once.
 */
using UnityEngine;

public class NewOrLoadGUI : MonoBehaviour {
	
	private bool resumeGame;
	private bool newGame;
	private bool hasEnded;
	private bool hasChosenDifficulty;
	private GameObject backgroundObject;
	private Color whiteColor = new Color(1, 1, 1, 1);
	
	private Rect resumeButtonRect;
	private Rect newButtonRect;
	private Rect easyButtonRect;
	private Rect mediumButtonRect;
	private Rect hardButtonRect;
	private Rect difficultyLabelRect;
	
	public void Start() {
		// Without a saved game, the resume or new choice is skipped and the difficulty buttons
		// show at once.
		if (!Globals.Instance.SavedGameExists) {
			newGame = true;
		}
		backgroundObject = GameObject.Find("/Background");
		backgroundObject.renderer.material.color = whiteColor;
		
		// Screens wider than 600 pixels get larger buttons; at 1024×768 the medium button spans y
		// 342 to 426, centred on 384, with easy and hard 124 pixels above and below it.
		if (Screen.width > 600) {
			resumeButtonRect = new Rect(Screen.width * 0.5f - 60, Screen.height / 2f - 80 - 15, 120, 60);
			newButtonRect = new Rect(Screen.width * 0.5f - 60, Screen.height / 2f + 35, 120, 60);
			difficultyLabelRect = new Rect(Screen.width / 2f - 44, 20, 200, 40);
			easyButtonRect = new Rect(Screen.width / 2f - 270 / 2, Screen.height / 2f - 42 - 84 - 40, 270, 84);
			mediumButtonRect = new Rect(Screen.width / 2f - 270 / 2, Screen.height / 2f - 42, 270, 84);
			hardButtonRect = new Rect(Screen.width / 2f - 270 / 2, Screen.height / 2f + 84 + 40 - 42, 270, 84);
		}
		else {
			resumeButtonRect = new Rect(Screen.width * 0.5f - 50, Screen.height / 2f - 50 - 5, 100, 50);
			newButtonRect = new Rect(Screen.width * 0.5f - 50, Screen.height / 2f + 50 + 5, 100, 50);
			difficultyLabelRect = new Rect(Screen.width / 2f - 44, Screen.height / 2f - 50 - 75 - 20, 200, 50);
			easyButtonRect = new Rect(Screen.width / 2f - 130, Screen.height / 2f - 10 - 65 - 35, 260, 65);
			mediumButtonRect = new Rect(Screen.width / 2f - 130, Screen.height / 2f - 10, 260, 65);
			hardButtonRect = new Rect(Screen.width / 2f - 130, Screen.height / 2f - 10 + 65 + 35, 260, 65);
		}
	}
	
	public void Update() {
		if (!hasEnded) {
			if (newGame) {
				// A new game waits here until a difficulty button has been pressed.
				if (hasChosenDifficulty) {
					Globals.Instance.EndCurrentGameMode();
					
					hasEnded = true;
				}
			}
			else if (resumeGame) {
				Globals.Instance.LoadGame();
				hasEnded = true;
			}
		}
	}
	
	public void OnGUI() {
		GUI.skin = Globals.Instance.zombieDefenseSkin;
		// The resume and new buttons disappear once either one is chosen.
		if (!newGame && !resumeGame) {
			if (GUI.Button(resumeButtonRect, Globals.Instance.localization.GetString(Localization.ResourceKey.ResumeGame))) {
				resumeGame = true;
			}
			if (GUI.Button(newButtonRect, Globals.Instance.localization.GetString(Localization.ResourceKey.NewGame))) {
				newGame = true;
			}
		}
		
		if (newGame && !hasChosenDifficulty) {
			GUI.Label(difficultyLabelRect, Globals.Instance.localization.GetString(Localization.ResourceKey.DifficultyLevel));
			if (GUI.Button(easyButtonRect, Globals.Instance.localization.GetString(Localization.ResourceKey.EasyLevel))) {
				// Difficulty is stored as a multiplier: 0.7 for easy, 1 for medium and 1.5 for
				// hard.
				Globals.Instance.Difficulty = 0.7f;
				hasChosenDifficulty = true;
			}
			if (GUI.Button(mediumButtonRect, Globals.Instance.localization.GetString(Localization.ResourceKey.MediumLevel))) {
				Globals.Instance.Difficulty = 1f;
				hasChosenDifficulty = true;
			}
			if (GUI.Button(hardButtonRect, Globals.Instance.localization.GetString(Localization.ResourceKey.HardLevel))) {
				Globals.Instance.Difficulty = 1.5f;
				hasChosenDifficulty = true;
			}
		}
	}
}
