/*
 * Lets the player pick an environment from a map: on mouse release a ray from the cursor tests
 * layer 16, and the name of the object it hits is stored in
 * Globals.Instance.SelectedEnvironmentName before the current game mode ends. Screens wider than
 * 480 pixels get a fixed, centered camera. On narrower screens the map can be dragged, after a
 * three-second automatic loop that a press cancels. Update records the press point and camera
 * origin in shared fields, HandleDragDelta places the camera relative to that origin, and a
 * negative beginDragPos.x means no drag is active.
 */
using UnityEngine;

public class PickLocationGUI : MonoBehaviour
{
	public GUIText headerText;
	public Texture2D frenchMapImage;

	/// <summary>
	/// Screen point where the current drag began; x below zero marks that no drag is in progress.
	/// </summary>
	Vector3 beginDragPos;
	/// <summary>
	/// Camera position when the drag began, so each frame's offset is applied to a fixed origin
	/// instead of being accumulated.
	/// </summary>
	Vector3 beginDragCameraPos;

	bool hasScrolled;

	System.Collections.ArrayList environments;

	float startTime;
	bool isScrollable;
	/// <summary>
	/// Length of the intro pan in seconds; a press sets it to zero so the intro test fails from the
	/// next frame on.
	/// </summary>
	float introTime = 3;
	bool hasFinishedIntro;

    public void Awake()
    {
        
    }

	string GetSelectedEnvironment()
	{
		string environment = null;

		Ray ray = Camera.mainCamera.ScreenPointToRay(Input.mousePosition);

		RaycastHit hit;
		// Only layer 16 is tested, up to 1000 units away; a miss leaves the result null.
		if (Physics.Raycast(ray, out hit, 1000, 1 << 16) && hit.collider != null)
		{
			environment = hit.collider.gameObject.name;

        }

        return environment;
	}
	
	public void Start()
	{
        if (Globals.Instance.Localization.language == SystemLanguage.French)
        {
            // Changing the shared material swaps the texture for every renderer that uses it.
            renderer.sharedMaterial.SetTexture("_MainTex", this.frenchMapImage);
        }
		// if the device is large enough, center the camera
		if (Screen.width > 480)
		{
			isScrollable = false;
			Camera.mainCamera.orthographicSize = 1f;
            if (Screen.width >= 1024)
            {
                Camera.mainCamera.transform.position = new Vector3(-0.15f, 10f, 0f);
            }
            else
            {
                Camera.mainCamera.transform.position = new Vector3(0f, 10f, 0f);
            }

			// The scene must contain an object at this path, because a null result from Find would
			// throw here.
			GameObject.Find("/Sun180").active = false;
		}
		else
		{
			isScrollable = true;
			beginDragPos.x = beginDragPos.y = 0.0f;
			beginDragCameraPos = Camera.mainCamera.transform.position;

			// do a longer intro scroll
			startTime = Time.time;
		}
	}

	private void HandleDragDelta(Vector2 dragDelta)
	{
		Vector3 newCameraPosition = beginDragCameraPos;
		// One full screen width of drag moves the camera 1.5 units in x, and a full height moves
		// it 1 unit in z; e.g. 240 px right on a 480 px screen subtracts 0.75, which the clamp
		// then limits to -0.72.
		newCameraPosition.x -= 1.5f * dragDelta.x / Screen.width;
		newCameraPosition.z -= dragDelta.y / Screen.height;

		// clamp
		newCameraPosition.x = Mathf.Clamp(newCameraPosition.x, -0.72f, 0.72f);
		newCameraPosition.z = Mathf.Clamp(newCameraPosition.z, -0.5f, 0.56f);

		Camera.mainCamera.transform.position = newCameraPosition;
	}

	// Update is called once per frame
	public void Update()
	{
		bool doingIntro = false;

		// do a pretend drag for the intro
		if (isScrollable && Time.time <= startTime + introTime)
		{
			doingIntro = true;

			if (Input.GetMouseButtonDown(0))
			{
				Vector3 screenPos = Input.mousePosition;
				// Presses within 32 pixels of the top edge neither skip the intro nor start a
				// drag.
				if (screenPos.y < Screen.height - 32)
				{
					beginDragPos.x = Input.mousePosition.x;
					beginDragPos.y = Input.mousePosition.y;
					beginDragCameraPos = Camera.mainCamera.transform.position;

					// skip intro if the player is interested
					introTime = 0f;
					// Returning stops the same press from being handled again below; the drag
					// stays live because beginDragPos.x is now non-negative.
					return;
				}
			}

			float introTimeAmt = (Time.time - startTime) / introTime;
			Vector3 pseudoDragDelta = new Vector3(1f, 0f, 0f);
			Quaternion pseudoDragRot = Quaternion.Euler(0f, 0f, 360.0f * introTimeAmt);
			pseudoDragDelta = pseudoDragRot * pseudoDragDelta;
			// The direction turns a full circle while the length rises to 250 px at the midpoint
			// and falls back to 0, so the camera loops and returns to its origin; a quarter of the
			// way through, the delta is (0, 125).
			float pseudoDragMagnitude = 500f * (0.5f - Mathf.Abs(introTimeAmt - 0.5f));
			HandleDragDelta(new Vector2(pseudoDragDelta.x * pseudoDragMagnitude, pseudoDragDelta.y * pseudoDragMagnitude));
		}
		else
		{
			if (!hasFinishedIntro)
			{
				// A press made during the intro is kept if the button is still held, so that drag
				// carries on.
				if (!Input.GetMouseButton(0))
				{
					beginDragPos.x = -1.0f;
				}

				hasFinishedIntro = true;
			}
		}

		if (!doingIntro)
		{
			this.headerText.enabled = (Globals.Instance == null || !Globals.Instance.IsHelpVisible) && isScrollable;

			if (null == Globals.Instance || !Globals.Instance.IsHelpVisible)
			{
				// begin dragging
				if (isScrollable && Input.GetMouseButtonDown(0))
				{
					Vector3 screenPos = Input.mousePosition;
					if (screenPos.y < Screen.height - 32)
					{
						beginDragPos.x = Input.mousePosition.x;
						beginDragPos.y = Input.mousePosition.y;
						beginDragCameraPos = Camera.mainCamera.transform.position;
					}
				}

				// end dragging
				if (Input.GetMouseButtonUp(0))
				{
					// On fixed screens every release counts as a tap; otherwise the pointer must
					// have moved under 30 px on both axes.
					if (!isScrollable ||
						(Mathf.Abs(beginDragPos.x - Input.mousePosition.x) < 30.0f &&
						Mathf.Abs(beginDragPos.y - Input.mousePosition.y) < 30.0f))
					{
						// select this environment
						string environmentName = GetSelectedEnvironment();
						if (null != environmentName)
						{
							Globals.Instance.SelectedEnvironmentName = environmentName;
							Globals.Instance.EndCurrentGameMode();
						}
					}

					beginDragPos.x = beginDragPos.y = beginDragPos.z = -1.0f;
				}

				// advance the drag
				if (isScrollable && beginDragPos.x >= 0.0f)
				{
					Vector2 dragDelta = new Vector2(Input.mousePosition.x - beginDragPos.x, Input.mousePosition.y - beginDragPos.y);
					HandleDragDelta(dragDelta); 
				}
			}
		}
	}
}
