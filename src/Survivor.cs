/*
 * Makes a survivor show its name and weapon on a child label, and enrols it for combat. Listening
 * for mode changes uses one delegate instance created in Awake, so the removals in OnDisable,
 * OnEnable and Start all match the added handler. Removing before adding keeps OnEnable and Start
 * from subscribing twice. When the mode becomes Prepare, the survivor registers an
 * EquippedSurvivor carrying its weapon, or the default weapon if none is set.
 */
using UnityEngine;

public class Survivor : MonoBehaviour {
    public string survivorName;

    private BillboardAnimationManager animationManager;
    private Weapon weapon;
    private GUIText label;
    private Globals.GameModeChangeHandler modeChangeHandler = null;
    private bool isDead = false;

    public void Awake() {
        if (modeChangeHandler == null) {
            modeChangeHandler = new Globals.GameModeChangeHandler(HandleGameModeChanged);
        }
    }


    public void OnDisable() {
        Globals.Instance.OnGameModeChanged -= modeChangeHandler;
    }

    // Enabled again after OnDisable, the survivor listens again; Start runs only once.
    public void OnEnable() {
        Globals.Instance.OnGameModeChanged -= modeChangeHandler;
        Globals.Instance.OnGameModeChanged += modeChangeHandler;
    }

    public bool IsDead {
        get {
            return isDead;
        }
        set {
            isDead = value;
        }
    }
    
    public void Start () {
        animationManager = (BillboardAnimationManager)GetComponent(typeof(BillboardAnimationManager));

        // IsDead must be set before Start runs for the survivor to begin in the dying animation.
        animationManager.CurrentAnimation = isDead ?
                                            BillboardAnimation.AnimationName.Dying :
                                            BillboardAnimation.AnimationName.Standing;

        Biped biped = (Biped)GetComponent(typeof(Biped));
        // Turns the biped to face along +x.
        biped.Facing = new Vector3(1.0f, 0.0f, 0.0f);

        label = (GUIText)GetComponentInChildren(typeof(GUIText));

        Globals.Instance.OnGameModeChanged -= modeChangeHandler;
        Globals.Instance.OnGameModeChanged += modeChangeHandler;
    }
    
    public void Update () {
        
    }

    public Weapon Weapon {
        get {
            return weapon;
        }

        set {
            // The label is rewritten only when the weapon actually changes. It shows "name:
            // weapon", or just the name when the weapon is null.
            if (value != weapon) {
                weapon = value;

                if (weapon != null) {
                    label.text = survivorName + ": " + weapon.weaponName;
                } else {
                    label.text = survivorName;
                }
            }
        }
    }

    private void HandleGameModeChanged(Globals.GameMode newGameMode) {
        if (newGameMode == Globals.GameMode.Prepare) {
            // when preparing for combat, register the equipped survivors. Base
            // any default weapons on the default weapon defined in ArmSurvivors GUI
            EquippedSurvivor survivor = new EquippedSurvivor();
            survivor.SurvivorName = survivorName;

            // The default weapon goes through the property, so the label shows it too.
            if (weapon == null) {
                Weapon = Globals.Instance.GetWeapon(ArmSurvivorsGUI.Instance.defaultWeaponName);
            }

            // Reads the field after the default may have been assigned, so the registered survivor
            // always carries whichever weapon the label shows.
            survivor.Weapon = weapon;
            Globals.Instance.RegisterEquippedSurvivor(survivor);
        }
    }
}
