// Stand-in for DynamicDataDisplay's MathHelper (a renderer library, not served): only the checks
// this project's callers (026 viewport restrictions) use.
namespace Microsoft.Research.DynamicDataDisplay
{
    public static class MathHelper
    {
        public static bool IsNotNaN(double d)
        {
            return !double.IsNaN(d);
        }

        public static bool IsInfinite(double d)
        {
            return double.IsInfinity(d);
        }
    }
}
