/*
 * Shows the victory screen. Start picks an outcome message by difficulty and adds the kill total.
 * The first Update plays the win movie: iPad and other handheld builds play a file, while desktop
 * builds register this object with the MovieController. Desktop builds show the Play Again button
 * only after HandleMovieFinished reports that the movie ended.
 */
using UnityEngine;

public class VictoryGUI : MonoBehaviour, IMovieListener {
    public GUIText statsText;
	public MovieController movieController;

    private bool hasPlayedVideo = false;
    private bool showGui;

	public void Start () {
        showGui = Globals.Instance.deployment != Globals.DeploymentType.DesktopDeployment;

	    string outcomeText = string.Empty;
	    // Below 0.9 counts as easy and below 1.5 as medium; anything else is hard. For example,
	    // 1.0 gives the medium message.
	    if (Globals.Instance.Difficulty < 0.9f) {
	        outcomeText = Globals.Instance.localization.GetString(Localization.ResourceKey.WonEasy);
        } else if (Globals.Instance.Difficulty < 1.5f) {
            outcomeText = Globals.Instance.localization.GetString(Localization.ResourceKey.WonMedium);
        } else {
            outcomeText = Globals.Instance.localization.GetString(Localization.ResourceKey.WonHard);
        }

        statsText.text = string.Format("{0}\n\n{1} {2:n0}", outcomeText, Globals.Instance.localization.GetString(Localization.ResourceKey.ZombiesKilled), Globals.Instance.TotalZombiesKilled);
	}
	
	public void Update () {
	    if (! hasPlayedVideo) {
            this.hasPlayedVideo = true;

            if (Globals.Instance.deployment == Globals.DeploymentType.iPadDeployment) {
                iPhoneUtils.PlayMovie("YouWin.m4v", Color.black, iPhoneMovieControlMode.Hidden, iPhoneMovieScalingMode.AspectFit);
            } else if (Globals.Instance.deployment == Globals.DeploymentType.DesktopDeployment) {
				movieController.SetListener(this);
            } else {
                iPhoneUtils.PlayMovie("YouWin.3gp", Color.black, iPhoneMovieControlMode.Hidden, iPhoneMovieScalingMode.AspectFit);
            }
	    }
	}

    public void OnGUI () {
        if (showGui) {
            GUI.skin = Globals.Instance.zombieDefenseSkin;
            // The button appears only after Update has started the movie, so it is never drawn
            // before playback begins.
            if (hasPlayedVideo && GUI.Button(new Rect(0.88f * Screen.width, 0.75f * Screen.height, 68.0f, 42.0f), Globals.Instance.localization.GetString(Localization.ResourceKey.PlayAgain))) {
                Globals.Instance.PlayAgain();
            }
        }
    }

    public void HandleMovieFinished() {
        showGui = true;
    }
}
