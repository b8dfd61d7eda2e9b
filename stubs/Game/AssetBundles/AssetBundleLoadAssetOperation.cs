// Stand-in for Unity's AssetBundle Manager sample: AssetBundleLoadAssetOperation, one asset taken from a bundle once the bundle is there.
using System;
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		protected readonly string assetBundleName;
		protected readonly string assetName;
		protected readonly Type type;
		protected string error;
		protected bool done;
		private UnityEngine.Object asset;

		public AssetBundleLoadAssetOperation(string assetBundleName, string assetName, Type type)
		{
			this.assetBundleName = assetBundleName;
			this.assetName = assetName;
			this.type = type;
		}

		/// <summary>The asset, or null when the bundle failed or does not list the asset.</summary>
		public T GetAsset<T>() where T : UnityEngine.Object
		{
			return asset as T;
		}

		/// <summary>
		/// Waits for the bundle; then the asset is found when a line of the bundle's text starts with
		/// its name, and made as a blank object of the asked type with that name.
		/// </summary>
		public override bool Update()
		{
			if (done)
			{
				return false;
			}
			if (!AssetBundleManager.BundleReady(assetBundleName, out error))
			{
				if (error == null)
				{
					return true;
				}
				Debug.LogWarning("Asset " + assetName + " not loaded: " + error);
			}
			else
			{
				string text = AssetBundleManager.ReadBundle(assetBundleName);
				foreach (string line in text.Split('\n'))
				{
					string[] parts = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					if (parts.Length > 0 && parts[0] == assetName)
					{
						asset = MakeAsset(parts);
						asset.name = assetName;
						break;
					}
				}
			}
			done = true;
			progress = 1f;
			return false;
		}

		/// <summary>A texture's line may give its size after the name ("name width height"); it is 1 by 1 otherwise.</summary>
		private UnityEngine.Object MakeAsset(string[] parts)
		{
			if (type.IsAssignableFrom(typeof(Texture2D)))
			{
				int width = 1;
				int height = 1;
				if (parts.Length >= 3)
				{
					int.TryParse(parts[1], out width);
					int.TryParse(parts[2], out height);
				}
				return new Texture2D(width, height);
			}
			return (UnityEngine.Object)Activator.CreateInstance(type, true);
		}

		public override bool IsDone()
		{
			return done;
		}
	}
}
