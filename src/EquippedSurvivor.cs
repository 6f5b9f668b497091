using UnityEngine;

/// <summary>
/// An instance of a survivor that the player has set up for battle,
/// including weapon selection.
/// </summary>
public class EquippedSurvivor {
    private string survivorName;
    private Weapon weapon;

    public EquippedSurvivor () {
    }

    public string SurvivorName {
        get {
            return survivorName;
        }
        set {
            survivorName = value;
        }
    }

    public Weapon Weapon {
        get {
            return weapon;
        }
        set {
            weapon = value;
        }
    }

    /// <summary>
    /// Copies the name and weapon into other; the weapon reference is shared, not duplicated.
    /// </summary>
    public void CloneTo (EquippedSurvivor other) {
        other.Weapon = Weapon;
        other.SurvivorName = SurvivorName;
    }
}
