using UnityEngine;

public class Vitals : MonoBehaviour {
    public int hitPoints;
	
	/// <summary>
	/// miss chance = shotAccuracy. Higher skill = lower accuracy number
	/// </summary>
	public float shotAccuracy;

	public float reloadSkillCoefficient;
	
	private void Start () {
	    // These overwrite any inspector values at Start.
	    hitPoints = 100;
	    
		shotAccuracy = 0.0f;
		reloadSkillCoefficient = 1.0f;
	}
	
	private void Update () {
	}
}
