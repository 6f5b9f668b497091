/*
 * Shows the screen after a surviving night. Start saves the game and then calls EndNight. It then
 * fills in the title, the nights left until rescue and the total zombies killed. A left click seen
 * in OnGUI ends the game mode.
 */
using UnityEngine;

public class SurvivedGUI : MonoBehaviour {
    public GUIText titleText;
    public GUIText remainingText;
	
	public GUIText statsText;

    public void Start () {
        Globals.Instance.SaveGame();

        Globals.Instance.EndNight();

		if (Globals.Instance.localization.language == SystemLanguage.English) {
			// English titles spell out nights 1 to 3 and use "th" for 4 to 20. Any other count,
			// such as 21, uses "night N". Other languages get a localized first-night string or a
			// localized phrase followed by the number.
			if (Globals.Instance.NightsSurvived == 1) {
	            titleText.text = "You survived the first night";
			} else if (Globals.Instance.NightsSurvived == 2) {
	            titleText.text = "You survived the second night";
			} else if (Globals.Instance.NightsSurvived == 3) {
	            titleText.text = "You survived the third night";
			} else if (Globals.Instance.NightsSurvived > 3 && Globals.Instance.NightsSurvived < 21) {
	            titleText.text = "You survived the " + Globals.Instance.NightsSurvived + "th night";
			} else {
	            titleText.text = "You survived night " + Globals.Instance.NightsSurvived;
			}
        } else {
            if (Globals.Instance.NightsSurvived == 1) {
                titleText.text = Globals.Instance.localization.GetString(Localization.ResourceKey.SurvivedFirstNight);
            } else {
                titleText.text = Globals.Instance.localization.GetString(Localization.ResourceKey.NightsSurvived) + " " + Globals.Instance.NightsSurvived;
            }
        }

        
        // Rescue comes after night 20. For example, 5 nights survived gives 15 remaining. Any
        // value of 1 or less uses the single-night string.
        int remaining = 20 - Globals.Instance.NightsSurvived;
        if (remaining <= 1) {
            remainingText.text = Globals.Instance.localization.GetString(Localization.ResourceKey.OnlyOneMoreNight);
        } else {
            remainingText.text = string.Format(Globals.Instance.localization.GetString(Localization.ResourceKey.NightsRemainingUntilRescue), remaining);
        }
		
		// The n0 format adds group separators and no decimals, so 12345 prints as "12,345" in
		// English cultures.
		statsText.text = string.Format("{0} {1:n0}", Globals.Instance.localization.GetString(Localization.ResourceKey.ZombiesKilled), Globals.Instance.TotalZombiesKilled);
    }
	
    public void Update () {
    }

    public void OnGUI () {
        if (Input.GetMouseButtonDown(0)) {
            Globals.Instance.EndCurrentGameMode();
        }
	}

}
