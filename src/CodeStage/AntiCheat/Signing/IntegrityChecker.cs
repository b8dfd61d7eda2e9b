/*
 * Checks the running app against a bundled signature resource. Valid calls AreAssembliesValid,
 * which loads the "fn" text asset, verifies its trailing checksum with SignaturesFileGenuine, and
 * then parses each remaining line into an assembly name and an expected fingerprint. Each loaded
 * assembly whose name appears in that table is fingerprinted through
 * Fingerprint.GetAssemblyFingerprint and compared, and the first mismatch ends the loop. On
 * platforms where the engine reports genuineness, that flag must also be true.
 */
namespace CodeStage.AntiCheat.Signing
{
	using UnityEngine;
	using System;
	using System.IO;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Text;
	using ObscuredTypes;
	using Crypto;

	/// <summary>Allows to check assemblies for tampering/hacks and Unity integrity.
	/// </summary>
	public class IntegrityChecker
	{
		private const string NEWLINE = "\r\n";

		/// <summary>
		/// Will be true if integrity check is available for current build type
		/// </summary>
		/// <returns>Integrity check availability</returns>
		public static bool IntegrityCheckAvailable()
		{
			// On web player, WP8 and Flash, the check counts as available only when the engine
			// offers its genuine check. Every other platform reports true.
			if(Application.isWebPlayer || Application.platform == RuntimePlatform.WP8Player || Application.platform == RuntimePlatform.FlashPlayer)
				return Application.genuineCheckAvailable;

			return true;
		}
		
		/// <summary>
		/// If integrity check enabled for current platform - checks Unity runtime and all assemblies integrity.
		/// If check disabled - will skip all checks and return true.
		/// </summary>
		/// <returns>True if all assemblies are valid and unmodified.</returns>
		public static bool Valid()
		{
			if(!IntegrityCheckAvailable())
				return true;

			bool result = true;
			result = AreAssembliesValid();
			// When the engine's genuine flag is available, both the assembly result and that flag
			// must hold.
			if(Application.genuineCheckAvailable)
				return result && Application.genuine;
			return result;
		}

		private static bool AreAssembliesValid()
		{
            var resText  = (TextAsset)Resources.Load("fn", typeof(TextAsset));
			// A missing signature resource fails the check rather than skipping it.
			if(resText == null)
				return false;

			byte[] data = Encoding.UTF8.GetBytes(resText.text);
			Resources.UnloadAsset(resText);

			MemoryStream ms = new MemoryStream(data, false);
			TextReader tr = new StreamReader(ms);

			if(!SignaturesFileGenuine(tr))
				return false;
			
			// SignaturesFileGenuine read the stream to its end, so the stream is rewound and given
			// a new reader before line parsing.
			ms.Position = 0;
			tr = new StreamReader(ms);

			Dictionary<string, string> sigs = new Dictionary<string, string>();
			string line;
			// Parsing ends at the first empty line. The checksum block is preceded by a blank
			// line, so it is never read as an entry.
			while((line = ReadeLineFromTextReader(tr)) != string.Empty)
			{
				line = Uri.UnescapeDataString(line);
				line = ObscuredString.EncryptDecrypt(line, "Greetings from Russia");
				if(line.Contains("=:::="))
				{
					// A line without the separator fails the whole check. An assembly name listed
					// twice makes Add throw.
					string[] result = line.Split(new string[] {"=:::="}, StringSplitOptions.RemoveEmptyEntries);
					string tmpKey = result[0];
					string tmpFingerprint = result[1];
					
					sigs.Add(tmpKey, tmpFingerprint);
				}
				else
				{
					return false;
				}
			}
			tr.Close();
			ms.Close();
			tr.Dispose();
			ms.Dispose();

			bool ok = true;
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach(Assembly ass in assemblies)
			{
				string assName = ass.GetName().Name;
				// Assemblies not named in the file are not fingerprinted at all.
				if(sigs.ContainsKey(assName))
				{
					string tempFp = Fingerprint.GetAssemblyFingerprint(ass);
					if(tempFp != sigs[assName])
					{
						ok = false;
						break;
					}
				}
			}
			
			return ok;
		}
		
		/// <summary>
		/// Reads one line character by character and accepts "\r", "\n" or "\r\n" as the
		/// terminator. It returns an empty string for a blank line and null only at end of input
		/// with nothing read.
		/// </summary>
		private static string ReadeLineFromTextReader(TextReader tr)
		{
			int ch;
			StringBuilder currentLine = new StringBuilder();
			while(true)
			{
				ch = tr.Read();

				if(ch == -1) 
				{ 
					if(currentLine.Length > 0)
						return currentLine.ToString();

					return null; 
				}
				if(ch == '\r' || ch == '\n') 
					break;

				currentLine.Append((char)ch);
			}

			// Consumes the "\n" of a "\r\n" pair so that it does not produce an extra empty line.
			if(ch == '\r' && tr.Peek() == '\n') 
				tr.Read();

			return currentLine.ToString();
		}

		private static bool SignaturesFileGenuine(TextReader tr)
		{
			bool result = false;

			string text = tr.ReadToEnd();
			// For example, with "A\r\nB\r\n\r\nXYZ\r\n" the checksum starts as "\r\n\r\nXYZ\r\n",
			// the text becomes "A\r\nB\r\n", and the trims leave "XYZ". Content without a blank
			// line makes LastIndexOf return -1, and Substring then throws.
			string checksum = text.Substring(text.LastIndexOf(NEWLINE+NEWLINE, StringComparison.Ordinal));
			text = text.Replace(checksum, string.Empty) + NEWLINE;
			checksum = checksum.Remove(0, NEWLINE.Length*2);
			checksum = checksum.Remove(checksum.Length - NEWLINE.Length, NEWLINE.Length);

			byte[] textBytes = Encoding.UTF8.GetBytes(text);
			MemoryStream ms = new MemoryStream(textBytes, false);

			string result1 = MD5Tools.GetMD5(ms);
			// The body's MD5 is mixed with a fixed string and URL-escaped to match the stored
			// form.
			string result2 = Uri.EscapeDataString(ObscuredString.EncryptDecrypt(result1, "howdy"));
			ms.Close();
		
			result = checksum == result2;

			return result;
		}
	}
}
