// Stand-in for the Edelweiss decal system: DecalsMeshCutter (no geometry is cut here).
namespace Edelweiss.DecalSystem
{
	public class DecalsMeshCutter
	{
		public void CutDecalsPlanes(DecalsMesh decalsMesh)
		{
		}
	}
}
