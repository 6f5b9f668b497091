/*
 * Shows the defeat screen. Awake writes the zombie and night counts into hidden text, Start places
 * the Play Again button by screen width and deletes the saved game, and Update plays the losing
 * movie once and then reveals the results a few frames later. Outside the free deployment the
 * movie is played directly; in the free deployment the reveal waits for the movie controller to
 * call HandleMovieFinished. OnGUI draws the button only after the results are revealed.
 */
using UnityEngine;

public class DefeatGUI : MonoBehaviour, IMovieListener
{
    public GUIText statsText;
    public GUIText nightsText;
    public GameObject background;
    public MovieController movieController;

    /// <summary>
    /// hasPlayedVideo splits Update into a movie phase and a reveal phase; showGui becomes true
    /// only once the reveal frame is reached.
    /// </summary>
    private bool hasPlayedVideo = false,
            showGui = false;
    private Rect playAgainButtonRect;
    /// <summary>
    /// -1 means no reveal is scheduled, which the &gt; 0 test in Update rejects.
    /// </summary>
    private int showResultsFrame = -1;

    public DefeatGUI () {
    }
    
    public void Awake () {
        if (Globals.Instance.deployment == Globals.DeploymentType.FreeDeployment) {
            movieController.SetListener (this);
        }

        // {1:n0} prints the count with group separators and no decimals.
        statsText.text = string.Format ("{0} {1:n0}", 
                Globals.Instance.localization.GetString (Localization.ResourceKey.ZombiesKilled),
                Globals.Instance.TotalZombiesKilled);
        if (Globals.Instance.NightsSurvived == 11) {
            nightsText.text = Globals.Instance.localization.GetString (Localization.ResourceKey.NightsSurvived)
                    + " 1 1";
        }
        else {
            nightsText.text = Globals.Instance.localization.GetString (Localization.ResourceKey.NightsSurvived)
                    + " " + Globals.Instance.NightsSurvived;
        }

        background.active = false;
        statsText.gameObject.active = false;
        nightsText.gameObject.active = false;
    }
    
    public void Start () {
        if (Screen.width >= 600) {
            // Screens 600 px and wider get a larger button; positions are fractions of the screen,
            // sizes are fixed pixels.
            playAgainButtonRect = new Rect (0.75f*Screen.width, 0.73f*Screen.height, 90, 62);
        }
        else {
            playAgainButtonRect = new Rect (0.88f*Screen.width, 0.75f*Screen.height, 68, 42);
        }

        Globals.Instance.DeleteSavedGame ();
    }
    
    public void Update () {
        if (!hasPlayedVideo) {
            if (Globals.Instance.deployment == Globals.DeploymentType.iPadDeployment) {
                iPhoneUtils.PlayMovie ("YouLose.m4v", Color.black, iPhoneMovieControlMode.CancelOnTouch, 
                        iPhoneMovieScalingMode.AspectFit);
            }
            else if (Globals.Instance.deployment == Globals.DeploymentType.FreeDeployment) {
                movieController.SetListener (this);
            }
            else {
                iPhoneUtils.PlayMovie ("YouLose.3gp", Color.black, iPhoneMovieControlMode.CancelOnTouch, 
                        iPhoneMovieScalingMode.AspectFit);
            }

            // In the free deployment hasPlayedVideo stays false here, so this block repeats each
            // frame until HandleMovieFinished sets it.
            if (Globals.Instance.deployment != Globals.DeploymentType.FreeDeployment) {
                hasPlayedVideo = true;
                // e.g. at frame 100 the results appear on frame 103.
                showResultsFrame = Time.frameCount + 3;
            }
        }
        else if (showResultsFrame > 0 && Time.frameCount >= showResultsFrame) {
            background.active = true;
            statsText.gameObject.active = true;
            nightsText.gameObject.active = true;
            showGui = true;
        }
    }
    
    public void OnGUI () {
        if (showGui) {
            GUI.skin = Globals.Instance.zombieDefenseSkin;

            if (hasPlayedVideo) {
                if (GUI.Button (playAgainButtonRect, Globals.Instance.localization.GetString (
                        Localization.ResourceKey.PlayAgain))) {
                    Globals.Instance.PlayAgain ();
                }
            }
        }
    }

    public void HandleMovieFinished () {
        hasPlayedVideo = true; 
        showResultsFrame = Time.frameCount + 1;
    }
}
