// Stand-in for Unity's AssetBundle Manager sample: AssetBundleLoadManifestOperation, the manifest's download.
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperation
	{
		private readonly WWW www;

		public AssetBundleLoadManifestOperation(string manifestName, WWW www)
			: base(manifestName, manifestName, typeof(AssetBundleManifest))
		{
			this.www = www;
		}

		public override bool Update()
		{
			if (done)
			{
				return false;
			}
			if (www == null)
			{
				AssetBundleManager.ManifestDownloaded(null, "no source URL set");
			}
			else if (!www.isDone)
			{
				progress = www.progress;
				return true;
			}
			else if (!string.IsNullOrEmpty(www.error))
			{
				AssetBundleManager.ManifestDownloaded(null, www.error);
			}
			else
			{
				// The manifest arrives as plain text, not as an asset bundle that holds an
				// AssetBundleManifest.
				AssetBundleManager.ManifestDownloaded(www.text, null);
			}
			done = true;
			progress = 1f;
			return false;
		}
	}
}
