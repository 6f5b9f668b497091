using UnityEngine;

/// <summary>
/// All three callbacks are empty, so this component draws nothing.
/// </summary>
public class PleasePurchaseGUI : MonoBehaviour {
	
	// Use this for initialization
	public void Start() {
    }
	
	// Update is called once per frame
	public void Update() {
    }

    public void OnGUI()
    {
    }
}
