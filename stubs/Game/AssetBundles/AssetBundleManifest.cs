// Stand-in for Unity's AssetBundleManifest, in the plain text form of the stand-in bundle server: one bundle a line, "name" or "name hash" (32 hex digits).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleManifest
	{
		private readonly List<string> names = new List<string>();
		private readonly Dictionary<string, Hash128> hashes = new Dictionary<string, Hash128>();

		public AssetBundleManifest(string text)
		{
			foreach (string rawLine in text.Split('\n'))
			{
				string[] parts = rawLine.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 0 || hashes.ContainsKey(parts[0]))
				{
					continue;
				}
				names.Add(parts[0]);
				hashes[parts[0]] = parts.Length > 1 ? Hash128.Parse(parts[1]) : HashOfName(parts[0]);
			}
		}

		public string[] GetAllAssetBundles()
		{
			return names.ToArray();
		}

		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			Hash128 hash;
			if (hashes.TryGetValue(assetBundleName, out hash))
			{
				return hash;
			}
			return new Hash128();
		}

		internal bool Contains(string assetBundleName)
		{
			return hashes.ContainsKey(assetBundleName);
		}

		/// <summary>A bundle listed without a hash, or known without a manifest, gets the MD5 of its name.</summary>
		internal static Hash128 HashOfName(string assetBundleName)
		{
			byte[] md5 = MD5.HashData(Encoding.UTF8.GetBytes(assetBundleName));
			return new Hash128(BitConverter.ToUInt32(md5, 0), BitConverter.ToUInt32(md5, 4), BitConverter.ToUInt32(md5, 8), BitConverter.ToUInt32(md5, 12));
		}
	}
}
