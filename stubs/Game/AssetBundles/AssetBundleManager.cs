// Stand-in for Unity's AssetBundle Manager sample: bundles fetched with WWW from the bundle server into a cache folder, assets and levels taken from them (levels load through SceneManager).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AssetBundles
{
	/// <summary>
	/// The bundle format is plain: the manifest is a text file listing the bundles (see
	/// AssetBundleManifest), a bundle is any file, and a bundle's text lists the asset names it holds.
	/// A downloaded bundle is kept under persistentDataPath/UnityCache/Shared/&lt;SHA-1 of name and
	/// hash&gt;/&lt;name&gt;, the layout AssetBundlesRemover works on, and counts as loaded from then on.
	/// </summary>
	public class AssetBundleManager : MonoBehaviour
	{
		/// <summary>
		/// The bundle server: the scheme, host and port of the source URL are replaced by this address
		/// and the URL's path is kept. From the environment variable BUNDLE_SERVER_URL, else the
		/// stand-in server's default on 127.0.0.1.
		/// </summary>
		public static string serverAddress = Environment.GetEnvironmentVariable("BUNDLE_SERVER_URL") ?? "http://127.0.0.1:8090/";

		/// <summary>The manifest's file name under the source URL.</summary>
		public const string ManifestName = "manifest";

		private const string BuildDateKey = "buildDateInSeconds";

		private class Download
		{
			public string name;
			public Hash128 hash;
			public WWW www;
		}

		private static AssetBundleManager runner;
		private static string baseDownloadingURL;
		private static AssetBundleManifest manifest;
		private static readonly List<Download> downloads = new List<Download>();
		private static readonly Dictionary<string, string> errors = new Dictionary<string, string>();
		private static readonly List<AssetBundleLoadOperation> operations = new List<AssetBundleLoadOperation>();

		public static AssetBundleManifest AssetBundleManifestObject
		{
			get
			{
				Ensure();
				return manifest;
			}
		}

		public static bool Initialized
		{
			get
			{
				Ensure();
				return manifest != null;
			}
		}

		/// <summary>The build date (seconds since 1970) of the build that last saved a downloaded manifest; 0 if none did.</summary>
		public static int buildDateWhenManifestSaved
		{
			get { return PlayerPrefs.GetInt(BuildDateKey, 0); }
		}

		public static void SetSourceAssetBundleURL(string url)
		{
			Ensure();
			baseDownloadingURL = Relocate(url);
			if (!baseDownloadingURL.EndsWith("/"))
			{
				baseDownloadingURL += "/";
			}
		}

		/// <summary>Downloads the manifest; when the server cannot be reached the last saved manifest is used.</summary>
		public static AssetBundleLoadManifestOperation Initialize()
		{
			Ensure();
			WWW www = null;
			if (baseDownloadingURL != null)
			{
				www = new WWW(baseDownloadingURL + ManifestName);
			}
			AssetBundleLoadManifestOperation operation = new AssetBundleLoadManifestOperation(ManifestName, www);
			operations.Add(operation);
			return operation;
		}

		/// <summary>True when the bundle (in the manifest's version, if it lists it) is in the cache.</summary>
		public static bool IsBundleCached(string assetBundleName)
		{
			Ensure();
			if (manifest != null && manifest.Contains(assetBundleName))
			{
				return File.Exists(CachePath(assetBundleName, manifest.GetAssetBundleHash(assetBundleName)));
			}
			string shared = SharedCacheFolder();
			if (!Directory.Exists(shared))
			{
				return false;
			}
			foreach (string folder in Directory.GetDirectories(shared))
			{
				if (File.Exists(Path.Combine(folder, assetBundleName)))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Starts downloading the bundle unless it is cached or already downloading.</summary>
		public static void PreLoadAssetBundle(string assetBundleName)
		{
			Ensure();
			if (!IsBundleCached(assetBundleName))
			{
				StartDownload(assetBundleName);
			}
		}

		/// <summary>The progress (0..1) of the oldest running download, or -1 when nothing downloads.</summary>
		public static float CheckProgress()
		{
			Ensure();
			if (downloads.Count == 0)
			{
				return -1f;
			}
			return downloads[0].www.progress;
		}

		public static string GetDownloadError(string assetBundleName)
		{
			Ensure();
			string error;
			if (errors.TryGetValue(assetBundleName, out error))
			{
				return error;
			}
			return null;
		}

		public static bool GetDownloadErrors(out string assetBundleName, out string error)
		{
			Ensure();
			foreach (KeyValuePair<string, string> pair in errors)
			{
				assetBundleName = pair.Key;
				error = pair.Value;
				return true;
			}
			assetBundleName = null;
			error = null;
			return false;
		}

		/// <summary>Drops the running downloads and the recorded errors.</summary>
		public static void CancelDownload()
		{
			Ensure();
			foreach (Download download in downloads)
			{
				download.www.Dispose();
			}
			downloads.Clear();
			errors.Clear();
		}

		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
		{
			PreLoadAssetBundle(assetBundleName);
			AssetBundleLoadAssetOperation operation = new AssetBundleLoadAssetOperation(assetBundleName, assetName, type);
			operations.Add(operation);
			return operation;
		}

		/// <summary>Loads the scene levelName once its bundle is there; without allowDownload a bundle that is not cached fails.</summary>
		public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive, bool allowDownload)
		{
			Ensure();
			if (allowDownload)
			{
				PreLoadAssetBundle(assetBundleName);
			}
			AssetBundleLoadOperation operation = new AssetBundleLoadLevelOperation(assetBundleName, levelName, isAdditive);
			operations.Add(operation);
			return operation;
		}

		/// <summary>
		/// True when the bundle is there. Otherwise error is null while it still downloads, and says
		/// why it will not come (a download error, or no download running).
		/// </summary>
		internal static bool BundleReady(string assetBundleName, out string error)
		{
			error = null;
			if (errors.TryGetValue(assetBundleName, out error))
			{
				return false;
			}
			if (IsBundleCached(assetBundleName))
			{
				return true;
			}
			foreach (Download download in downloads)
			{
				if (download.name == assetBundleName)
				{
					return false;
				}
			}
			error = "Asset bundle " + assetBundleName + " is not downloaded";
			return false;
		}

		/// <summary>The text of a bundle that is there, or null.</summary>
		internal static string ReadBundle(string assetBundleName)
		{
			string path = CachePath(assetBundleName, GetHash(assetBundleName));
			if (File.Exists(path))
			{
				return File.ReadAllText(path);
			}
			string shared = SharedCacheFolder();
			if (Directory.Exists(shared))
			{
				foreach (string folder in Directory.GetDirectories(shared))
				{
					path = Path.Combine(folder, assetBundleName);
					if (File.Exists(path))
					{
						return File.ReadAllText(path);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Takes the downloaded manifest (text), or on a failed download records the error and falls
		/// back to the manifest saved last time. A downloaded manifest is saved with this build's date.
		/// </summary>
		internal static void ManifestDownloaded(string text, string error)
		{
			string saved = SavedManifestPath();
			if (text != null)
			{
				manifest = new AssetBundleManifest(text);
				Directory.CreateDirectory(Path.GetDirectoryName(saved));
				File.WriteAllText(saved, text);
				PlayerPrefs.SetInt(BuildDateKey, DDebug.GetSecondsFrom1970ToBuildDate());
			}
			else
			{
				errors[ManifestName] = error;
				Debug.LogWarning("Asset bundle manifest not downloaded: " + error);
				if (File.Exists(saved))
				{
					manifest = new AssetBundleManifest(File.ReadAllText(saved));
				}
			}
		}

		private static void StartDownload(string assetBundleName)
		{
			errors.Remove(assetBundleName);
			foreach (Download running in downloads)
			{
				if (running.name == assetBundleName)
				{
					return;
				}
			}
			if (baseDownloadingURL == null)
			{
				Debug.LogError("Asset bundle " + assetBundleName + " requested before SetSourceAssetBundleURL");
				return;
			}
			Download download = new Download();
			download.name = assetBundleName;
			download.hash = GetHash(assetBundleName);
			download.www = new WWW(baseDownloadingURL + assetBundleName);
			downloads.Add(download);
		}

		private static Hash128 GetHash(string assetBundleName)
		{
			if (manifest != null && manifest.Contains(assetBundleName))
			{
				return manifest.GetAssetBundleHash(assetBundleName);
			}
			return AssetBundleManifest.HashOfName(assetBundleName);
		}

		private static string SharedCacheFolder()
		{
			return Application.persistentDataPath + "/UnityCache/Shared";
		}

		private static string CachePath(string assetBundleName, Hash128 hash)
		{
			return SharedCacheFolder() + "/" + AssetBundlesRemover.GetHashString(assetBundleName + hash.ToString()) + "/" + assetBundleName;
		}

		private static string SavedManifestPath()
		{
			return Application.persistentDataPath + "/UnityCache/" + ManifestName;
		}

		private static string Relocate(string url)
		{
			Uri uri;
			if (!string.IsNullOrEmpty(serverAddress) && Uri.TryCreate(url, UriKind.Absolute, out uri))
			{
				return serverAddress.TrimEnd('/') + uri.PathAndQuery;
			}
			return url;
		}

		/// <summary>
		/// Makes the hidden object that advances downloads and operations. When the old one is gone
		/// (the engine was reset) the manager starts over from nothing.
		/// </summary>
		private static void Ensure()
		{
			if (runner == null)
			{
				baseDownloadingURL = null;
				manifest = null;
				downloads.Clear();
				errors.Clear();
				operations.Clear();
				GameObject go = new GameObject("~AssetBundleManager");
				DontDestroyOnLoad(go);
				runner = go.AddComponent<AssetBundleManager>();
			}
		}

		private void Update()
		{
			foreach (Download download in downloads.ToArray())
			{
				if (!download.www.isDone)
				{
					continue;
				}
				downloads.Remove(download);
				if (!string.IsNullOrEmpty(download.www.error))
				{
					errors[download.name] = download.www.error;
					continue;
				}
				string path = CachePath(download.name, download.hash);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, download.www.bytes);
			}
			foreach (AssetBundleLoadOperation operation in operations.ToArray())
			{
				if (!operation.Update())
				{
					operations.Remove(operation);
				}
			}
		}
	}
}
