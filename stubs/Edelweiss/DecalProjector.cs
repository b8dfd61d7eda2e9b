// Stand-in for the Edelweiss decal system: DecalProjector, the placement of one decal (nothing is kept).
using UnityEngine;

namespace Edelweiss.DecalSystem
{
	public class DecalProjector
	{
		public DecalProjector(Vector3 position, Quaternion rotation, Vector3 scale, float cullingAngle, float meshOffset, int uv1RectangleIndex, int uv2RectangleIndex)
		{
		}
	}
}
