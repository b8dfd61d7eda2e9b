using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// Drop-in replacement data type for the Vector3 to store it in the encrypted way.
	/// </summary>
	public struct ObscuredVector3
	{
		/// <summary>
		/// This is the key hiddenValue was encrypted with. It can differ from the static cryptoKey
		/// after SetNewCryptoKey.
		/// </summary>
		int currentCryptoKey;
		Vector3 hiddenValue;

		private ObscuredVector3(Vector3 value)
		{
			currentCryptoKey = cryptoKey;
			hiddenValue = value;
		}

		static int cryptoKey = 120205;
		/// <summary>
		/// Sets the cryptographic key for all ObscuredVector3 values. Cached values remain the same.
		/// </summary>
		public static void SetNewCryptoKey(int newKey) { cryptoKey = newKey; }

		/// <summary>
		/// Get a value directly from memory without encryption. Try to avoid it, since it mostly for debug purposes.
		/// </summary>
		/// <returns>The encrypted value.</returns>
		public Vector3 GetEncrypted()
		{
			// Values created before a key change are re-encrypted under the current key the first
			// time they are read here.
			if(currentCryptoKey != cryptoKey)
			{
				Vector3 newValue = InternalDecrypt();
				hiddenValue = Encrypt(newValue, cryptoKey);
				currentCryptoKey = cryptoKey;
			}
			
			return hiddenValue;
		}

		/// <summary>
		/// Set the already encrypted value directly to memory. Opposite to the GetEncrypted. Use with caution.
		/// </summary>
		/// <param name="encrypted">Encrypted value to store and use</param>
		public void SetEncrypted(Vector3 encrypted)
		{
			// currentCryptoKey is left unchanged, so the value passed in must be encrypted with
			// the key this instance already holds.
			hiddenValue = encrypted;
		}

		/// <summary>
		/// Encrypts input value with dynamic or current key.
		/// </summary>
		/// <param name="value"> Original value to hide.</param>
		/// <returns>Encrypted value</returns>
		public static Vector3 Encrypt(Vector3 value)
		{
			return Encrypt(value, 0);
		}

		/// <summary>
		/// Encrypts input value with dynamic or specified key.
		/// </summary>
		/// <param name="value"> Original value to hide.</param>
		/// <param name="key"> Key to use in encryption process.</param>
		/// <returns>Encrypted value.</returns>
		public static Vector3 Encrypt(Vector3 value, int key)
		{
			// A key of 0 is treated as "no key given" and replaced by the current static key.
			if (key == 0)
				key = cryptoKey;
			
			// Each component's bits are mixed with the same key. Decrypt and InternalDecrypt must
			// read them back through the matching XorBits.
			value.x = XorBits(value.x, key);
			value.y = XorBits(value.y, key);
			value.z = XorBits(value.z, key);
	
			return value;
		}

		/// <summary>
		/// Decrypts input value with dynamic or current key.
		/// </summary>
		/// <param name="value"> Encrypted value.</param>
		/// <returns>Decrypted value.</returns>
		public static Vector3 Decrypt(Vector3 value)
		{
			return Decrypt(value, 0);
		}

		/// <summary>
		/// Decrypts input value with dynamic or specified key.
		/// </summary>
		/// <param name="value"> Encrypted value.</param>
		/// <param name="key"> Key to use in decryption process. </param>
		/// <returns>Decrypted value.</returns>
		public static Vector3 Decrypt(Vector3 value, int key)
		{
			if(key == 0) 
				key = cryptoKey;
			
			value.x = XorBits(value.x, key);
			value.y = XorBits(value.y, key);
			value.z = XorBits(value.z, key);
			
			return value;
		}

		/// <summary>
		/// Gets decrypted value based on the hiddenValue and currentCryptoKey or cryptoKey seeds.
		/// </summary>
		Vector3 InternalDecrypt()
		{
			// Decrypting with the stored key keeps old values readable after SetNewCryptoKey,
			// without having to re-encrypt them first.
			int usedKey = cryptoKey;
			if(currentCryptoKey != cryptoKey)
				usedKey = currentCryptoKey;

			Vector3 result;
			result.x = XorBits(hiddenValue.x, usedKey);
			result.y = XorBits(hiddenValue.y, usedKey);
			result.z = XorBits(hiddenValue.z, usedKey);
			return result;
		}

		private static float XorBits(float value, int key)
		{
			int bits = BitConverter.ToInt32(BitConverter.GetBytes(value), 0) ^ key;
			return BitConverter.ToSingle(BitConverter.GetBytes(bits), 0);
		}

		/// <summary>
		/// The hash and the text come from the decrypted vector, so they do not depend on which key
		/// is in use.
		/// </summary>
		public override int GetHashCode() { return InternalDecrypt().GetHashCode(); }
		public override string ToString() { return InternalDecrypt().ToString(); }
		public string ToString(string format) { return InternalDecrypt().ToString(format); }

		public static implicit operator ObscuredVector3(Vector3 value)
		{
			// The key recorded by the constructor is the same static key Encrypt uses here, so the
			// pair always matches.
			return new ObscuredVector3(Encrypt(value));
		}

		public static implicit operator Vector3(ObscuredVector3 value)
		{
			return value.InternalDecrypt();
		}
	}
}
