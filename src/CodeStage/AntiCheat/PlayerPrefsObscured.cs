namespace CodeStage.AntiCheat
{
	using System;
	using UnityEngine;
	using System.Text;

	using ObscuredTypes;

	/// <summary>
	/// Stores app preferences in the encrypted way, acts like PlayerPrefs.
	/// </summary>
	[Obsolete("Please consider using ObscuredPrefs instead of PlayerPrefsObscured!")]
	public class PlayerPrefsObscured
	{
		static string encryptionKey = "e806f6";
		static bool lockToDevice = false;

		private static string uniqueHash;
		private static string UniqueHash { get { if (string.IsNullOrEmpty(uniqueHash)) uniqueHash = string.Empty; return uniqueHash; } }

		/// <summary>
		/// Toggling this changes both the stored key names and the value encoding, so entries
		/// written under the other setting are no longer found or read.
		/// </summary>
		public static bool LockToDevice { get { return lockToDevice; } set { lockToDevice = value; } }

		/// <summary>
		/// Values written under the old key become unreadable. Key names do not depend on this key,
		/// so HasKey still finds them.
		/// </summary>
		public static void SetNewCryptoKey(string newKey)
		{
			encryptionKey = newKey;
		}

		/// <summary>
		/// Call this if you exactly know that you really need unique device id request inside PlayerPrefs class even without LockToDevice enabled.
		/// Do not just call this method at all, please, you could not use it anyway until fully understand why you need it! 
		/// </summary>
		public static void ForceLockToDeviceInit() 
		{
			if (string.IsNullOrEmpty(uniqueHash))
				uniqueHash = string.Empty;
			else
				DDebug.LogWarning("PlayerPrefsObscured.ForceLockToDeviceInit() is called while device id already obtained!", LogTags.AntiCheat);
		}

		public static void SetInt(string key, int value)
		{
			ProcessKey(ref key);
			PlayerPrefs.SetString(key, EncryptValue(value.ToString()));
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			ProcessKey(ref key);
			// A missing key falls back to the encrypted default, so both paths decode the same
			// way. int.Parse throws if the stored text is not an integer.
			int result = int.Parse(DecryptValue(PlayerPrefs.GetString(key, EncryptValue(defaultValue.ToString()))));
			return result;
		}
		
		public static void SetString(string key, string value)
		{
			ProcessKey(ref key);
			PlayerPrefs.SetString(key, EncryptValue(value));
		}

		public static string GetString(string key, string defaultValue = "")
		{
			ProcessKey(ref key);
			return DecryptValue(PlayerPrefs.GetString(key, EncryptValue(defaultValue)));
		}

		public static void SetFloat(string key, float value)
		{
			ProcessKey(ref key);
			// ToString here and Parse in the getters both follow the current culture, and the two
			// must stay matched for the round trip.
			PlayerPrefs.SetString(key, EncryptValue(value.ToString()));
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			ProcessKey(ref key);
			float result = float.Parse(DecryptValue(PlayerPrefs.GetString(key, EncryptValue(defaultValue.ToString()))));
			return result;
		}

		public static void SetDouble(string key, double value)
		{
			ProcessKey(ref key);
			PlayerPrefs.SetString(key, EncryptValue(value.ToString()));
		}

		public static double GetDouble(string key, double defaultValue = 0.0)
		{
			ProcessKey(ref key);
			double result = double.Parse(DecryptValue(PlayerPrefs.GetString(key, EncryptValue(defaultValue.ToString()))));
			return result;
		}

		public static bool HasKey(string key)
		{
			ProcessKey(ref key);
			return PlayerPrefs.HasKey(key);
		}

		public static void DeleteKey(string key)
		{
			ProcessKey(ref key);
			PlayerPrefs.DeleteKey(key);
		}

		public static void DeleteAll()
		{
			// This deletes every PlayerPrefs entry, including ones not written through this class.
			PlayerPrefs.DeleteAll();
		}

		public static void Save()
		{
			PlayerPrefs.Save();
		}

		/// <summary>
		/// The same plain key always maps to the same stored key. The Base64 step keeps the stored
		/// name to plain characters.
		/// </summary>
		static void ProcessKey(ref string key)
		{
			key = ObscuredString.EncryptDecrypt(key);
			if(lockToDevice)
				key = ObscuredString.EncryptDecrypt(key, UniqueHash);

            key = Convert.ToBase64String(Encoding.UTF8.GetBytes(key)); // escaping possible weird symbols    
		}
		
		/// <summary>
		/// DecryptValue undoes these steps in reverse: Base64 first, then the device pass, then the
		/// key pass.
		/// </summary>
		static string EncryptValue(string value)
		{
			value = ObscuredString.EncryptDecrypt(value, encryptionKey);
			
			if(lockToDevice)
				value = ObscuredString.EncryptDecrypt(value, UniqueHash);

            // basic Base64 encoding now left for PlayerPrefs Editor compatibility
            value = Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
            
			return value;
		}

		static string DecryptValue(string value)
		{
			// basic Base64 encoding now left for PlayerPrefs Editor compatibility
		    value = Encoding.UTF8.GetString(Convert.FromBase64String(value));
            
			if(lockToDevice)
				value = ObscuredString.EncryptDecrypt(value, UniqueHash);
			
			value = ObscuredString.EncryptDecrypt(value, encryptionKey);
			
			return value;
		}
	}
}
