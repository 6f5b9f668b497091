/*
 * Holds the settings of one weapon type as a component, and counts how many of it the player owns.
 * The search screen increments that count. CreateEquippedWeapon copies the name, burst and clip
 * settings, damage, spread and audio clip name into a new EquippedWeapon. Accuracy, reload time,
 * normal shot period, category, textures and AudioClips are not copied.
 */
using UnityEngine;

public class Weapon : MonoBehaviour {
    public enum WeaponCategory {Handgun, Rifle, SMG, Shotgun, None}
    public WeaponCategory category;

    public Texture2D panelTexture;
    public string audioClipName;

    public string weaponName;
    public int numShotsPerBurst;
    public float burstShotTimePeriod;
    public float burstShotSpread;
    public float shotDamage;
    public float accuracy;
    public int numBurstsPerClip;
    public float findChancePerDay;
    public int minFindDay;
    public float reloadTime;
    public float normalShotPeriod;
    public AudioClip fireBurstAudioClip;
    public AudioClip reloadAudioClip;

    private int numInInventory;
    public bool isFoundItem;

    private void Start () {
    }
    
    private void Update () {
    }

    /// <summary>
    /// ResolveSearch caps this count at four and restores it from a backup whenever it reshuffles.
    /// </summary>
    public int NumInInventory {
        get {
            return numInInventory;
        }
        set {
            numInInventory = value;
        }
    }

    public EquippedWeapon CreateEquippedWeapon() {
        EquippedWeapon equipped = new EquippedWeapon();

        equipped.WeaponName = this.weaponName;
        equipped.numShotsPerBurst = this.numShotsPerBurst;
        equipped.burstShotTimePeriod = this.burstShotTimePeriod;
        equipped.burstShotSpread = this.burstShotSpread;
        equipped.shotDamage = this.shotDamage;
        equipped.numBurstsPerClip = this.numBurstsPerClip;
        equipped.audioClipName = this.audioClipName;
        
        return equipped;
    }
}
