// Stand-in for the Edelweiss decal system: DecalsMesh (nothing is kept, no geometry is built).
using UnityEngine;

namespace Edelweiss.DecalSystem
{
	public class DecalsMesh
	{
		public DecalsMesh(DS_Decals decals)
		{
		}

		public void AddProjector(DecalProjector projector)
		{
		}

		public void RemoveProjector(DecalProjector projector)
		{
		}

		public void Add(Mesh mesh, Matrix4x4 worldToLocal, Matrix4x4 localToWorld)
		{
		}

		public void OffsetActiveProjectorVertices()
		{
		}
	}
}
