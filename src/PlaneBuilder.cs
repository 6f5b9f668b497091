/*
 * Gives a game object a unit quad in the local xy plane with normals along +z, textured with the
 * given image. The mesh is built on the first call, cached in a static field and shared by all
 * later targets, so its name comes from the first target. The target needs a MeshFilter and a
 * MeshRenderer; a MeshCollider is optional.
 */
using UnityEngine;

public class PlaneBuilder {
	private static Mesh	sharedMesh;
	
	public static void AttachPlaneMesh(GameObject targetObject, Texture2D texture, bool startTransparent) {
		if (sharedMesh == null) {
			sharedMesh = new Mesh();
			sharedMesh.name = targetObject.name + "BillboardPlane";
			
			Vector3[] vertices = new Vector3[4];
			vertices[0].x = -0.5f; vertices[0].y = 0.5f; vertices[0].z = 0;
			vertices[1].x = 0.5f; vertices[1].y = 0.5f; vertices[1].z = 0;
			vertices[2].x = 0.5f; vertices[2].y = -0.5f; vertices[2].z = 0;
			vertices[3].x = -0.5f; vertices[3].y = -0.5f; vertices[3].z = 0;
			
			sharedMesh.vertices = vertices;
			
			Vector3[] normals = new Vector3[4];
			normals[0].x = 0; normals[0].y = 0; normals[0].z = 1;
			normals[1].x = 0; normals[1].y = 0; normals[1].z = 1;
			normals[2].x = 0; normals[2].y = 0; normals[2].z = 1;
			normals[3].x = 0; normals[3].y = 0; normals[3].z = 1;
			
			sharedMesh.normals = normals;
			
			Vector2[] uv = new Vector2[4];
			// U runs from 1 at the left vertices to 0 at the right, so the image is mirrored along
			// local x.
			uv[0].x = 1; uv[0].y = 1;
			uv[1].x = 0; uv[1].y = 1;
			uv[2].x = 0; uv[2].y = 0;
			uv[3].x = 1; uv[3].y = 0;
		
			sharedMesh.uv = uv;
			
			int[] triangles = new int[6];
			triangles[0] = 2;
			triangles[1] = 1;
			triangles[2] = 0;
			triangles[3] = 0;
			triangles[4] = 3;
			triangles[5] = 2;
			
			sharedMesh.triangles = triangles;
		}
		
		((MeshFilter)targetObject.GetComponent(typeof(MeshFilter))).mesh = sharedMesh;
		((MeshRenderer)targetObject.GetComponent(typeof(MeshRenderer))).sharedMaterial.mainTexture = texture;

		MeshCollider meshCollider = targetObject.GetComponent(typeof(MeshCollider)) as MeshCollider;
		if (meshCollider != null)
		{
			meshCollider.sharedMesh = sharedMesh;
		}
	}
}
