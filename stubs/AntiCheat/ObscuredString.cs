// Stand-in for Anti-Cheat Toolkit: ObscuredString.EncryptDecrypt, a symmetric character mask (applied twice it gives the text back).
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public sealed class ObscuredString
	{
		private static string cryptoKey = "stand-in";

		public static string EncryptDecrypt(string value)
		{
			return EncryptDecrypt(value, string.Empty);
		}

		/// <summary>
		/// Flips the low seven bits of each character by a mask taken from the key and the position,
		/// so ASCII stays ASCII and the same call undoes it. An empty key means the default one.
		/// </summary>
		public static string EncryptDecrypt(string value, string key)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}
			if (string.IsNullOrEmpty(key))
			{
				key = cryptoKey;
			}
			char[] result = new char[value.Length];
			for (int i = 0; i < value.Length; i++)
			{
				int mask = (key[i % key.Length] + i) & 0x7F;
				result[i] = (char)(value[i] ^ mask);
			}
			return new string(result);
		}
	}
}
