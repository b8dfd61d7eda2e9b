// Stand-in for the Edelweiss decal system: DS_Decals, the decals object with its UV rectangles; it keeps the last mesh handed to it and draws nothing.
using UnityEngine;

namespace Edelweiss.DecalSystem
{
	public class DS_Decals : MonoBehaviour
	{
		[SerializeField]
		private UVRectangle[] uvRectangles = new UVRectangle[0];

		public DecalsMesh lastDecalsMesh;

		public UVRectangle[] CurrentUvRectangles
		{
			get { return uvRectangles; }
		}

		public void UpdateDecalsMeshes(DecalsMesh decalsMesh)
		{
			lastDecalsMesh = decalsMesh;
		}
	}

	[System.Serializable]
	public class UVRectangle
	{
		public string name;
		public Rect rectangle;
	}
}
