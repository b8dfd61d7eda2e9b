// Stand-in for the Edelweiss decal system: DecalProjector, the placement of one decal (state only).
using UnityEngine;

namespace Edelweiss.DecalSystem
{
	public class DecalProjector
	{
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 scale;
		public float cullingAngle;
		public float meshOffset;
		public int uv1RectangleIndex;
		public int uv2RectangleIndex;

		public DecalProjector(Vector3 position, Quaternion rotation, Vector3 scale, float cullingAngle, float meshOffset, int uv1RectangleIndex, int uv2RectangleIndex)
		{
			this.position = position;
			this.rotation = rotation;
			this.scale = scale;
			this.cullingAngle = cullingAngle;
			this.meshOffset = meshOffset;
			this.uv1RectangleIndex = uv1RectangleIndex;
			this.uv2RectangleIndex = uv2RectangleIndex;
		}
	}
}
