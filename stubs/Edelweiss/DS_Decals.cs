// Stand-in for the Edelweiss decal system: DS_Decals, the decals object with its UV rectangles; it draws nothing.
using UnityEngine;

namespace Edelweiss.DecalSystem
{
	public class DS_Decals : MonoBehaviour
	{
		[SerializeField]
		private UVRectangle[] uvRectangles = new UVRectangle[0];

		public UVRectangle[] CurrentUvRectangles
		{
			get { return uvRectangles; }
		}

		public void UpdateDecalsMeshes(DecalsMesh decalsMesh)
		{
		}
	}

	[System.Serializable]
	public class UVRectangle
	{
		public string name;
	}
}
