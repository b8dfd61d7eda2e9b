// Stand-in for the Edelweiss decal system: DecalsMesh, which keeps its projectors and the meshes added to it (state only, no geometry is built).
using System.Collections.Generic;
using UnityEngine;

namespace Edelweiss.DecalSystem
{
	public class DecalsMesh
	{
		public readonly DS_Decals decals;
		public readonly List<DecalProjector> projectors = new List<DecalProjector>();
		public readonly List<Mesh> meshes = new List<Mesh>();

		public DecalsMesh(DS_Decals decals)
		{
			this.decals = decals;
		}

		public void AddProjector(DecalProjector projector)
		{
			projectors.Add(projector);
		}

		public void RemoveProjector(DecalProjector projector)
		{
			projectors.Remove(projector);
		}

		public void Add(Mesh mesh, Matrix4x4 worldToLocal, Matrix4x4 localToWorld)
		{
			meshes.Add(mesh);
		}

		public void OffsetActiveProjectorVertices()
		{
		}
	}
}
