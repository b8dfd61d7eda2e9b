/*
 * Holds one constant that QualityProvider uses for its quality threshold.
 */
namespace UnityHelpers
{
    public class QualityConfig
    {
        public const int qualityDivisor = 2;
    }
}
