// Stand-in for Anti-Cheat Toolkit: ObscuredDouble's static Encrypt/Decrypt (the bits of the double masked by the key).
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredDouble
	{
		public static long Encrypt(double value, long key)
		{
			return BitConverter.DoubleToInt64Bits(value) ^ key;
		}

		public static double Decrypt(long value, long key)
		{
			return BitConverter.Int64BitsToDouble(value ^ key);
		}
	}
}
