/*
 * Computes a hash string for an assembly from the IL bytes of the methods its types declare, and
 * returns an empty string on the four listed platforms. Method bodies are appended in module, type
 * and method order, the whole buffer is hashed with MD5, and that hex result is mixed with a fixed
 * string and hashed again.
 */
using System.Collections.Generic;

namespace CodeStage.AntiCheat.Signing
{
	using System;
	using System.Reflection;
	using UnityEngine;
	using CodeStage.AntiCheat.ObscuredTypes;
	using Crypto;

	internal class Fingerprint
	{
		internal static string GetAssemblyFingerprint(Assembly ass)
		{
			if(Application.platform == RuntimePlatform.FlashPlayer ||
				Application.platform == RuntimePlatform.WP8Player ||
				Application.platform == RuntimePlatform.WindowsWebPlayer ||
				Application.platform == RuntimePlatform.OSXWebPlayer)
			{
				DDebug.LogWarning("Sorry, assembly fingerprint is not supported in WebPlayer, Flash Player and WP8 Player.", LogTags.AntiCheat);		
				return string.Empty;
			}

			int count = 0;
			List<byte> bytes = new List<byte>();
			
			Module[] modules = ass.GetModules();
			
			for(int m = 0; m < modules.Length; m++)
			{
				Type[] types = modules[m].GetTypes();

				for(int t = 0; t < types.Length; t++)
				{
					MethodInfo[] minfs = types[t].GetMethods
						(
							BindingFlags.Static | 
							BindingFlags.NonPublic | 
							BindingFlags.Public | 
							BindingFlags.Instance |
							BindingFlags.DeclaredOnly
						);
					
					foreach(MethodInfo mi in minfs)
					{
						MethodBody mb = mi.GetMethodBody();
						// Methods without a body, such as abstract ones, return null here and add
						// no bytes.
						if(mb != null)
						{
							byte[] bytesFromMethod = mb.GetILAsByteArray();
							bytes.AddRange(bytesFromMethod);
							count++;
						
						}
					}
				}
			}
			
			string result1 = MD5Tools.GetMD5(bytes.ToArray());
			bytes.Clear();

			// Because of this second hash, the returned value is not the plain MD5 of the IL.
			string result2 = MD5Tools.GetMD5(ObscuredString.EncryptDecrypt(result1, "c6b54f68b453dd18fa3c5058ea1e5d49"));

			return result2;
		}
	}
}
