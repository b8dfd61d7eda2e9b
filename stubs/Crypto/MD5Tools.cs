// Stand-in for the MD5Tools helper that the CodeStage Signing code imports from namespace Crypto: MD5 as lowercase hex, on System.Security.Cryptography.
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Crypto
{
	public static class MD5Tools
	{
		public static string GetMD5(byte[] data)
		{
			return ToHex(MD5.HashData(data));
		}

		public static string GetMD5(Stream stream)
		{
			return ToHex(MD5.HashData(stream));
		}

		public static string GetMD5(string text)
		{
			return GetMD5(Encoding.UTF8.GetBytes(text));
		}

		private static string ToHex(byte[] hash)
		{
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
			{
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}
}
