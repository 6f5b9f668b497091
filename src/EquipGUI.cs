/*
 * Draws a Finish Equip button in the top-left corner that loads the Defense scene when clicked.
 */
using UnityEngine;

public class EquipGUI : MonoBehaviour {
    public EquipGUI () {
    }

    public void Start () {
    }

    public void Update () {
    }

    public void OnGUI () {
        if (GUI.Button (new Rect (6, 6, 128, 128), "Finish Equip")) {
            Application.LoadLevel ("Defense");
        }
    }
}
