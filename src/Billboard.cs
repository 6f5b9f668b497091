/*
 * Turns this object's plane to face the main camera. Start attaches a generated plane mesh unless
 * useDesignedMesh is set, and marks it animated when a BillboardAnimationManager is present. In
 * continuous mode the object turns toward the camera every frame. Otherwise it is placed in front
 * of the camera if centerInView is set, aligned once against the camera's forward direction, and
 * then stops updating.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class Billboard : MonoBehaviour
{
	public bool continuous = false;
	public bool centerInView = false;
	public bool useDesignedMesh = false;
	public float centeredDistanceFromCamera = 0.0f;
	public Texture2D texture = null;

	public void Start()
	{
		if (!useDesignedMesh)
		{
			bool animated = (GetComponent(typeof(BillboardAnimationManager)) != null);
			PlaneBuilder.AttachPlaneMesh(gameObject, texture, animated);
		}
	}
	
	public void Update()
	{
		if (Camera.mainCamera != null)
		{
			if (continuous)
			{
				transform.LookAt(Camera.mainCamera.transform, new Vector3(0.0f, 1.0f, 0.0f));
			}
			else
			{
				Vector3 cameraOrientation = Camera.mainCamera.transform.forward;

				if (centerInView)
				{
					transform.position = Camera.mainCamera.transform.position + (cameraOrientation * centeredDistanceFromCamera);
				}
			
				// Looking at a point one unit along the reversed view direction makes the plane
				// parallel to the view, not angled toward the camera's position.
				cameraOrientation *= -1.0f;
				Vector3 alongPoint = transform.position;
				alongPoint += cameraOrientation;
				
				transform.LookAt(alongPoint);
				
				// Disabling stops Update, so the orientation stays fixed after the first frame
				// that has a main camera.
				enabled = false;
			}
		}
	}
}
