/*
 * CopyMesh builds a new Mesh from the source's geometry arrays, and for a null source it logs an
 * error and returns null.
 */
using UnityEngine;

public class MeshHelpers : MonoBehaviour
{
	public static Mesh CopyMesh(Mesh source)
	{
		if (source == null)
		{
			DDebug.LogError("Null mesh passed");
			return null;
		}

		Mesh copy = new Mesh();
		// Vertices must be set before triangles, because Unity checks triangle indices against the
		// current vertex count.
		copy.vertices = source.vertices;
		copy.triangles = source.triangles;
		copy.uv = source.uv;
		copy.normals = source.normals;
		copy.colors = source.colors;
		copy.tangents = source.tangents;
		return copy;
	}

}
