/*
 * Adds extension methods on WPF Color that forward to ColorUtils for hex text, HLS form and HLS
 * lightness.
 */
using System.Windows.Media;

namespace ELTENOR.WPFLibrary
{
    public static class ColorExtensions
    {
        public static string ToHex(this Color colour) => ColorUtils.ColorToHex(colour);

        public static ColorHls ToHls(this Color colour) => ColorUtils.ColorToHls(colour);

        public static double GetLuminance(this Color colour) => colour.ToHls().L;
    }
}
