// Stand-in for ArabicSupport: ArabicFixer.Fix, which returns the text unchanged (no glyph shaping here).
namespace ArabicSupport
{
	public class ArabicFixer
	{
		public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
		{
			return str;
		}
	}
}
