/*
 * Converts WPF Color values to and from "#AARRGGBB" hex text and an HLS form (ColorHls). In that
 * form H is in degrees from 0 to 360, and S, L and A are fractions from 0 to 1. HlsToColor inverts
 * ColorToHls and uses SetColor to compute each channel. No state is kept between calls.
 */
using System;
using System.Text;
using System.Windows.Media;

namespace ELTENOR.WPFLibrary
{
    public static class ColorUtils
    {
        /// <summary>
        /// A leading "#" is optional. Any failure, including null input (StartsWith throws inside
        /// the try), surfaces as an ArgumentException that wraps the original exception.
        /// </summary>
        public static Color HexToColor(string hexRgbColor)
        {
            try
            {
                var result =
                    (Color?)ColorConverter.ConvertFromString(hexRgbColor.StartsWith("#") ? hexRgbColor : "#" + hexRgbColor);

                return (Color)result;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Invalid hex/html color specified", nameof(hexRgbColor), ex);
            }
        }

        /// <summary>
        /// Alpha comes first, with two uppercase hex digits per channel, so opaque red gives
        /// "#FFFF0000".
        /// </summary>
        public static string ColorToHex(Color rgbColor)
        {
            var builder = new StringBuilder("#");
            builder.Append(rgbColor.A.ToString("X2"));
            builder.Append(rgbColor.R.ToString("X2"));
            builder.Append(rgbColor.G.ToString("X2"));
            builder.Append(rgbColor.B.ToString("X2"));

            return builder.ToString();
        }

        public static ColorHls ColorToHls(Color rgbColor)
        {
            ColorHls result = default(ColorHls);

            var r = rgbColor.R / 255.0;
            var g = rgbColor.G / 255.0;
            var b = rgbColor.B / 255.0;
            var a = rgbColor.A / 255.0;

            var min = Math.Min(r, Math.Min(g, b));
            var max = Math.Max(r, Math.Max(g, b));
            var diff = max - min;

            // achromatic
            if (max == min)
            {
                result.H = 0.0;
                result.S = 0.0;
                result.L = max;
                result.A = a;
                return result;
            }

            // compute L
            result.L = (min + max) / 2.0;

            // compute S
            if (result.L < 0.5)
            {
                // diff is nonzero here, so neither divisor can be zero. For pure red, L is 0.5, so
                // the second form gives S = 1/(2-1-0) = 1.
                result.S = diff / (max + min);
            }
            else
            {
                result.S = diff / (2.0 - max - min);
            }

            // compute H
            if (r == max)
            {
                // Hue is measured in sixths of the circle from the largest channel. The checks are
                // not exclusive, so when two channels tie the later branch wins: magenta gives 4 +
                // (1-0)/1 = 5, which becomes 300°.
                result.H = (g - b) / diff;
            }
            if (g == max)
            {
                result.H = 2.0 + (b - r) / diff;
            }
            if (b == max)
            {
                result.H = 4.0 + (r - g) / diff;
            }
            result.H *= 60;

            // A red-dominant colour with blue above green gives a negative hue: (255,0,128) gives
            // about -30.1 here, which wraps to about 329.9.
            if (result.H < 0)
            {
                result.H += 360.0;
            }

            result.A = a;
            return result;
        }

        public static Color HlsToColor(ColorHls hlsColor)
        {
            Color result = default(Color);
            // Byte casts truncate, so L = 0.5 gives 127, not 128.
            if (hlsColor.S == 0)
            {
                // achromatic color (gray scale)
                result.R = (byte)(hlsColor.L * 255.0);
                result.G = (byte)(hlsColor.L * 255.0);
                result.B = (byte)(hlsColor.L * 255.0);
                result.A = (byte)(hlsColor.A * 255.0);
                return result;
            }

            double t2;
            if (hlsColor.L < 0.5)
            {
                t2 = hlsColor.L * (1.0 + hlsColor.S);
            }
            else
            {
                t2 = hlsColor.L + hlsColor.S - (hlsColor.L * hlsColor.S);
            }

            var t1 = 2.0 * hlsColor.L - t2;

            // Red and blue sample the same curve a third of a turn on either side of the hue, and
            // green samples it at the hue itself.
            var h = hlsColor.H / 360.0;
            var t3 = h + (1.0 / 3.0);
            // For H=0, S=1, L=0.5, t2 is 1 and t1 is 0. Red samples 1/3 on the plateau (255),
            // green samples 0 (0), and blue samples -1/3, which wraps to 2/3 (0).
            var r = SetColor(t2, t1, t3);
            var t4 = h;
            var g = SetColor(t2, t1, t4);
            var t5 = h - (1.0 / 3.0);
            var b = SetColor(t2, t1, t5);

            result.R = (byte)(r * 255.0);
            result.G = (byte)(g * 255.0);
            result.B = (byte)(b * 255.0);
            result.A = (byte)(hlsColor.A * 255.0);

            return result;
        }

        /// <summary>
        /// Callers pass the upper bound first, so here t1 is the upper bound and t2 the lower. The
        /// value ramps up over the first sixth, holds at the upper bound until one half, ramps down
        /// until two thirds, then stays at the lower bound.
        /// </summary>
        private static double SetColor(double t1, double t2, double t3)
        {
            // A single wrap is enough, because for H from 0 to 360 the shifted offset lies between
            // -1/3 and 4/3.
            if (t3 < 0.0)
            {
                t3++;
            }
            if (t3 > 1.0)
            {
                t3--;
            }

            double result;
            if (6.0 * t3 < 1.0)
            {
                result = t2 + ((t1 - t2) * 6.0 * t3);
            }
            else
            {
                if (2.0 * t3 < 1.0)
                {
                    result = t1;
                }
                else
                {
                    if (3.0 * t3 < 2.0)
                    {
                        result = t2 + ((t1 - t2) * (2.0 / 3.0 - t3) * 6.0);
                    }
                    else
                    {
                        result = t2;
                    }
                }
            }
            return result;
        }
    }
}
