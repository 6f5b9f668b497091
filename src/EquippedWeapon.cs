using UnityEngine;

/// <summary>
/// An instance of a weapon that a survivor has selected for battle.
///
/// @see SurvivorProfile
/// </summary>
public class EquippedWeapon {
    /// <summary>
    /// Plain data holder for weapon stats; only the name is wrapped in a property.
    /// </summary>
    private string weaponName;
    public int numShotsPerBurst;
    public float burstShotTimePeriod;
    public float burstShotSpread;
    public float shotDamage;
    public int numBurstsPerClip;
    public string audioClipName;

    public EquippedWeapon () {
    }

    public string WeaponName {
        get {
            return weaponName;
        }
        set {
            weaponName = value;
        }
    }
}
