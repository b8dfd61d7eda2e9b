// Stand-in for Unity's AssetBundle Manager sample: the level operation, which loads the scene through SceneManager once its bundle is there.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
	public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
	{
		private readonly string assetBundleName;
		private readonly string levelName;
		private readonly bool isAdditive;
		private AsyncOperation request;
		private bool done;

		public AssetBundleLoadLevelOperation(string assetBundleName, string levelName, bool isAdditive)
		{
			this.assetBundleName = assetBundleName;
			this.levelName = levelName;
			this.isAdditive = isAdditive;
		}

		public override bool Update()
		{
			if (done)
			{
				return false;
			}
			if (request == null)
			{
				string error;
				if (!AssetBundleManager.BundleReady(assetBundleName, out error))
				{
					if (error == null)
					{
						return true;
					}
					Debug.LogError("Level " + levelName + " not loaded: " + error);
					done = true;
					return false;
				}
				// The bundle file's presence is the only check. SceneManager looks the scene up by
				// name among the scenes it already has, not inside the bundle.
				request = SceneManager.LoadSceneAsync(levelName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
			}
			progress = request.progress;
			if (request.isDone)
			{
				done = true;
				return false;
			}
			return true;
		}

		public override bool IsDone()
		{
			return done;
		}
	}
}
