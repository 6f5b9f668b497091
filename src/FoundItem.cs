/*
 * Only carries inspector-set item data such as texture, sound and stat changes; Start and Update
 * do nothing.
 */
using UnityEngine;

public class FoundItem : MonoBehaviour {
    public Texture2D panelTexture;
    public string audioClipName;
    public string itemName;
    public int numHitPointsAdded;
    public float accuracyChange;
    public float findChancePerDay;
    public int minFindDay;
    public float reloadTimeChange;

    private void Start () {
    }

    private void Update () {
    }
}
