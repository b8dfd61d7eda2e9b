/*
 * Projects bullet-hole decals onto the mesh behind a raycast hit. Start instantiates decalsPrefab
 * and builds the DecalsMesh and cutter, so it must run before any Create call. Each Create*Bullet
 * method first advances the shared UV rectangle index to the next rectangle whose name contains a
 * material word, then calls CreateBullet. CreateBullet finds a readable mesh for the hit collider,
 * adds a projector, cuts and offsets the geometry, and pushes the result to DS_Decals. At most
 * maxBulletDecals projectors are kept, and the oldest is dropped first.
 */
using Edelweiss.DecalSystem;
using System.Collections.Generic;
using UnityEngine;
using UnityHelpers;

/// <summary>
/// PlayerBullet decals.
/// </summary>
public class PlayerBulletDecals : MonoBehaviour
{
	public GameObject decalsPrefab;		
	public int maxBulletDecals = 80;
	
	/// <summary>
	/// Kept in creation order, so index 0 is always the oldest projector.
	/// </summary>
	private List<DecalProjector> m_DecalProjectors = new List<DecalProjector>();
	private DS_Decals m_Decals;	
	private DecalsMesh m_DecalsMesh;
	private DecalsMeshCutter m_DecalsMeshCutter;
	private float decalProjectorOffset = 0.025f;	
	private Vector3 decalProjectorScale = new Vector3(0.2f, 2f, 0.2f);
	private float cullingAngle = 80f;
	private float meshOffset = 0.02f;
	/// <summary>
	/// One index is shared by all materials; each search starts just after the rectangle used last.
	/// </summary>
	private int m_UVRectangleIndex;

	private void NextUVRectangleIndex()
	{
		m_UVRectangleIndex += 1;
		if (m_UVRectangleIndex >= m_Decals.CurrentUvRectangles.Length)
			m_UVRectangleIndex = 0;
	}
	
	/// <summary>
	/// The do-while always advances at least once, so repeated hits on the same material cycle
	/// through its matching rectangles. At least one rectangle name must contain the pattern, or
	/// the loop never ends.
	/// </summary>
	private void NextUVRectangleIndexWithString(string pattern)
	{
		do
		{
			m_UVRectangleIndex += 1;
			if (m_UVRectangleIndex >= m_Decals.CurrentUvRectangles.Length)
				m_UVRectangleIndex = 0;
		} while (!(m_Decals.CurrentUvRectangles[m_UVRectangleIndex].name.Contains(pattern)));
	}

	private void Start()
	{
		GameObject decalsPrefabInstance = Instantiate(decalsPrefab) as GameObject;
		
		m_Decals= decalsPrefabInstance.GetComponentInChildren<DS_Decals>();
		// On failure this only logs an error; m_DecalsMesh and m_DecalsMeshCutter stay null.
		if (m_Decals == null)
		{
			DDebug.LogError ("The 'decalsPrefab' does not contain a 'DS_Decals' instance!", LogTags.INITIALIZATION);
		}
		else
		{
			m_DecalsMesh = new DecalsMesh(m_Decals);
			m_DecalsMeshCutter = new DecalsMeshCutter();
		}
	}

	public void CreateMetalBullet(Vector3 position, Ray ray, RaycastHit hit)
	{
		NextUVRectangleIndexWithString("Metal");
		CreateBullet(position, ray, hit);
	}
	
	public void CreateWoodenBullet(Vector3 position, Ray ray, RaycastHit hit)
	{
		NextUVRectangleIndexWithString("Wood");
		CreateBullet(position, ray, hit);
	}
	
	public void CreateConcreteBullet(Vector3 position, Ray ray, RaycastHit hit)
	{
		NextUVRectangleIndexWithString("Concrete");
		CreateBullet(position, ray, hit);
	}
	
	public void CreateGenericBullet(Vector3 position, Ray ray, RaycastHit hit)
	{
		NextUVRectangleIndexWithString("Generic");
		CreateBullet(position, ray, hit);
	}
	
	/// <summary>
	/// Searches for a mesh in fixed order and returns the first readable one. The order is: a
	/// MeshFilter on the collider's object or its children; then a MeshCollider (the collider
	/// itself or one in self/children); then a UVMesh's originalMesh; then a MeshCollider under the
	/// parent; then one under the grandparent. Otherwise it returns null. Only meshes with
	/// isReadable are accepted, because the decal code must read vertex data on the CPU.
	/// </summary>
	public static Mesh GetProperMesh(Collider collider)
	{
		
		MeshFilter collMeshFiter = collider.gameObject.GetComponentOnSelfOrInChilds<MeshFilter>();
		if (collMeshFiter != null &&  collMeshFiter.sharedMesh != null && collMeshFiter.sharedMesh.isReadable)
		{
			return collMeshFiter.sharedMesh;
		}
		
		MeshCollider collMeshCollider = collider as MeshCollider;
		if (collMeshCollider == null)
		{
			collMeshCollider = collider.gameObject.GetComponentOnSelfOrInChilds<MeshCollider>();
		}
		
		if (collMeshCollider != null && collMeshCollider.sharedMesh != null && collMeshCollider.sharedMesh.isReadable)
		{
			return collMeshCollider.sharedMesh;
		}
		
		UVMesh collMeshUV = collider.gameObject.GetComponentOnSelfOrInChilds<UVMesh>();
		// The parent is searched for a UVMesh only when the collider's object has no children and
		// has a parent.
		if (collMeshUV == null && collider.transform.childCount == 0 && collider.transform.parent != null)
		{
			collMeshUV = collider.transform.parent.gameObject.GetComponentOnSelfOrInChilds<UVMesh>();
		}
		if(collMeshUV != null && collMeshUV.originalMesh != null && collMeshUV.originalMesh.isReadable)
		{
			return collMeshUV.originalMesh;
		}
		
		if (collider.transform.parent != null)
		{
			collMeshCollider = collider.transform.parent.gameObject.GetComponentOnSelfOrInChilds<MeshCollider>();
			if (collMeshCollider != null && collMeshCollider.sharedMesh != null && collMeshCollider.sharedMesh.isReadable)
			{
				return collMeshCollider.sharedMesh;
			}
		}
		
		if (collider.transform.parent != null && collider.transform.parent.parent != null)
		{
			collMeshCollider = collider.transform.parent.parent.gameObject.GetComponentOnSelfOrInChilds<MeshCollider>();
			if (collMeshCollider != null && collMeshCollider.sharedMesh != null && collMeshCollider.sharedMesh.isReadable)
			{
				return collMeshCollider.sharedMesh;
			}
		}
		
		return null;
	}
	
	private void CreateBullet(Vector3 position, Ray ray, RaycastHit hit)
	{
		// An early return here leaves the UV index already advanced by the caller.
		if (hit.collider == null) return;
		
		Mesh mesh = GetProperMesh(hit.collider);
		if (mesh == null) return;		
		
		// With the default cap of 80, the 81st hit removes the projector at index 0 from both the
		// list and the mesh before the new one is added.
		if (m_DecalProjectors.Count >= maxBulletDecals)
		{
			DecalProjector firstProjector = m_DecalProjectors[0];
			m_DecalProjectors.RemoveAt(0);
			m_DecalsMesh.RemoveProjector(firstProjector);
		}
		
		// Subtracting offset * -normal moves the projector 0.025 units out of the surface along
		// the hit normal.
		Vector3 localProjectorPosition = position - decalProjectorOffset * -hit.normal; // 0.05 was too big for bad angles on plates - it was overlaping other plates
		// The projector is aimed into the surface (-normal) with world up as reference. It is then
		// spun by a random angle about its local Y axis so neighbouring holes look different.
		Quaternion localProjectorRotation = ProjectorRotationUtility.ProjectorRotation(-hit.normal, Vector3.up);
		localProjectorRotation *= Quaternion.Euler(0, Random.Range(0f, 360f), 0);
		
		// The same UV rectangle index is passed for both rectangle arguments.
		DecalProjector decalProjector = new DecalProjector(localProjectorPosition, localProjectorRotation, decalProjectorScale, cullingAngle, meshOffset, m_UVRectangleIndex, m_UVRectangleIndex);
		m_DecalProjectors.Add(decalProjector);
		
		m_DecalsMesh.AddProjector(decalProjector);
		
		// The hit collider transform's world-to-local matrix and its inverse are passed with the
		// mesh.
		Matrix4x4 matrixTransform = hit.collider.transform.worldToLocalMatrix;
		Matrix4x4 matrixTransformInverse = hit.collider.transform.localToWorldMatrix;
		m_DecalsMesh.Add(mesh, matrixTransform, matrixTransformInverse);
		
		// Cutting must follow both AddProjector and Add so the new projector clips the newly added
		// geometry. Offsetting then lifts the vertices by meshOffset before the rendered meshes
		// are rebuilt.
		m_DecalsMeshCutter.CutDecalsPlanes(m_DecalsMesh);
		m_DecalsMesh.OffsetActiveProjectorVertices();
		
		m_Decals.UpdateDecalsMeshes(m_DecalsMesh);
	}
}
