using UnityEngine;

public class BackImageSizer : MonoBehaviour
{
	void Start ()
	{
		// Move the back image to the lower-left corner of the screen and set position to 0, 0
		guiTexture.transform.position = new Vector3(0, 0, guiTexture.transform.position.z);
		guiTexture.transform.localScale = Vector3.zero;
		guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
