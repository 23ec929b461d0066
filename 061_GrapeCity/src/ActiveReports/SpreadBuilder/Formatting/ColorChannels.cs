/*
 * Color arithmetic over PaletteColor values, whose packed integer keeps red in the low byte, green
 * in the next and blue in the third. It reads channels out of that packing, converts a color to
 * hue, lightness and saturation on a 0-240 scale or to L, A, B coordinates, and measures how far a
 * color lies from given L, A, B coordinates. The palette table holds STDCOLOR_COUNT entries in the
 * same packing.
 */
using System;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    internal class ColorChannels
    {
        public const int STDCOLOR_COUNT = 56;

        public static readonly PaletteColor BIFFCOLOR_BLACK = (uint)0;

        public static readonly PaletteColor BIFFCOLOR_WHITE = (uint)16777215;

        public static readonly PaletteColor[] biff8ColorPalette = new PaletteColor[]
        {
            (uint)0,
            (uint)16777215,
            (uint)255,
            (uint)65280,
            (uint)16711680,
            (uint)65535,
            (uint)16711935,
            (uint)16776960,
            (uint)128,
            (uint)32768,
            (uint)8388608,
            (uint)32896,
            (uint)8388736,
            (uint)8421376,
            (uint)12632256,
            (uint)8421504,
            (uint)16751001,
            (uint)6697881,
            (uint)13434879,
            (uint)16777164,
            (uint)6684774,
            (uint)8421631,
            (uint)13395456,
            (uint)16764108,
            (uint)8388608,
            (uint)16711935,
            (uint)65535,
            (uint)16776960,
            (uint)8388736,
            (uint)128,
            (uint)8421376,
            (uint)16711680,
            (uint)16763904,
            (uint)16777164,
            (uint)13434828,
            (uint)10092543,
            (uint)16764057,
            (uint)13408767,
            (uint)16751052,
            (uint)10079487,
            (uint)16737843,
            (uint)13421619,
            (uint)52377,
            (uint)52479,
            (uint)39423,
            (uint)26367,
            (uint)10053222,
            (uint)9868950,
            (uint)6697728,
            (uint)6723891,
            (uint)13056,
            (uint)13107,
            (uint)13209,
            (uint)6697881,
            (uint)10040115,
            (uint)3355443
        };

        /// <summary>
        /// Low byte of the packed value; for 0x123456 red is 0x56, green 0x34 and blue 0x12.
        /// </summary>
        public static byte GetRValue(PaletteColor rgb)
        {
            return (byte)(rgb.val);
        }

        public static byte GetGValue(PaletteColor rgb)
        {
            // Truncating to 16 bits before the shift keeps only bits 8-15 in the low byte, so any
            // sign extension from the short cast is dropped by the final byte cast.
            return (byte)(((short)rgb.val) >> 8);
        }

        public static byte GetBValue(PaletteColor rgb)
        {
            return (byte)(rgb.val >> 16);
        }

        public static void GetHLSFromRGB(PaletteColor color, ref byte H, ref byte L, ref byte S)
        {
            short R, G, B;                  //Declare variables for color values
            byte cMax, cMin;                //Max and Min RGB values
            //Get RGB values for colors
            R = (short)GetRValue(color);
            G = (short)GetGValue(color);
            B = (short)GetBValue(color);

            //Calculate lightness
            cMax = (byte)Math.Max(Math.Max(R, G), B);
            cMin = (byte)Math.Min(Math.Min(R, G), B);
            // Lightness rescales max plus min (0-510) to 0-240, with +255 rounding half up; pure
            // red (255, 0, 0) gives 61455 / 510 = 120.
            L = (byte)((((cMax + cMin) * 240) + 255) / 510);

            //Calculate saturation and hue
            //Achromatic case
            if (cMax == cMin)
            {
                S = 0;
                H = 160;
            }
            else
            {
                //Chromatic case
                //Saturation
                if (L <= 120)
                {
                    S = (byte)((((cMax - cMin) * 240) + ((cMax + cMin) / 2)) / (cMax + cMin));
                }
                else
                {
                    S = (byte)((((cMax - cMin) * 240) + ((510 - cMax - cMin) / 2)) / (510 - cMax - cMin));
                }
                //Hue
                //Determine RGB weightings
                short Rdelta, Gdelta, Bdelta;    //Intermediate value: % of spread from max
                // Each delta is how far a channel sits below the max as a share of the spread,
                // scaled to 40 (one sixth of 240) and rounded; for pure red Rdelta is 0 while
                // Gdelta and Bdelta are 40.
                Rdelta = (short)((((cMax - R) * 40) + ((cMax - cMin) / 2)) / (cMax - cMin));
                Gdelta = (short)((((cMax - G) * 40) + ((cMax - cMin) / 2)) / (cMax - cMin));
                Bdelta = (short)((((cMax - B) * 40) + ((cMax - cMin) / 2)) / (cMax - cMin));

                int hue;
                // The max channel picks the hue sector, red near 0, green near 80, blue near 160;
                // pure red gives 40 - 40 = 0.
                if (R == cMax)
                {
                    hue = Bdelta - Gdelta;
                }
                else if (G == cMax)
                {
                    hue = 80 + Rdelta - Bdelta;
                }
                else
                {
                    hue = 160 + Gdelta - Rdelta;
                }

                // Brings the hue back into 0-240; 240 itself is kept.
                if (hue < 0)
                {
                    hue += 240;
                }

                if (hue > 240)
                {
                    hue -= 240;
                }

                H = (byte)hue;
            }
        }

        /// <summary>
        /// Linearizes each channel to 0-100, weights the channels into X, Y and Z, divides by the
        /// D65 reference white, applies the cube-root curve with its linear part for small values,
        /// then computes L, A and B from the curved values with the formulas in the block comment.
        /// The curve gives at least 16/116 for non-negative input, so Math.Sqrt(Y) is never zero in
        /// the divisions.
        /// </summary>
        public static void GetLabFromRGB(PaletteColor color, ref double L, ref double A, ref double B)
        {
            /*
            ' Convert RGB to Lab
            ' The conversion formulas are the following:
            ' [ R ]   [ 3.240479  -1.537150  -0.498535] [ X ]
            ' [ G ] = [-0.969256   1.875992   0.041556] [ Y ]
            ' [ B ]   [ 0.055648  -0.204043   1.057311] [ Z ]
            ' L = 10*(Y ^ 1/2)
            ' A = 17.5 * (((1.02 * X) - Y) / (Y ^ 1/2))
            ' B = 7 * ((Y - (0.847 * Z)) / (Y ^ 1 / 2))
            */

            double rgb_R, rgb_G, rgb_B, X, Y, Z;
            rgb_R = GetRValue(color) / 255.0;        //R from 0 to 255
            rgb_G = GetGValue(color) / 255.0;        //G from 0 to 255
            rgb_B = GetBValue(color) / 255.0;        //B from 0 to 255
            rgb_R = ToLinearPercent(rgb_R);
            rgb_G = ToLinearPercent(rgb_G);
            rgb_B = ToLinearPercent(rgb_B);

            X = rgb_R * 0.4124 + rgb_G * 0.3576 + rgb_B * 0.1805;
            Y = rgb_R * 0.2126 + rgb_G * 0.7152 + rgb_B * 0.0722;
            Z = rgb_R * 0.0193 + rgb_G * 0.1192 + rgb_B * 0.9505;

            X = X / 95.047;                         //ref_X =  95.047     Observer= 2°, Illuminant= D65
            Y = Y / 100.000;                        //ref_Y = 100.000
            Z = Z / 108.883;                        //ref_Z = 108.883

            X = X > 0.008856 ? Math.Pow(X, (1.0 / 3.0)) : 7.787 * X + 16.0 / 116.0;
            Y = Y > 0.008856 ? Math.Pow(Y, (1.0 / 3.0)) : 7.787 * Y + 16.0 / 116.0;
            Z = Z > 0.008856 ? Math.Pow(Z, (1.0 / 3.0)) : 7.787 * Z + 16.0 / 116.0;

            L = 10 * Math.Sqrt(Y);
            A = 17.5 * ((1.02 * X - Y) / Math.Sqrt(Y));
            B = 7 * ((Y - 0.847 * Z) / Math.Sqrt(Y));
        }

        /// <summary>
        /// Inverse sRGB gamma: values above 0.04045 take the power curve, smaller ones the linear
        /// part, then the result is scaled to 0-100; 1.0 gives 100 and 0.5 about 21.4.
        /// </summary>
        private static double ToLinearPercent(double n)
        {
            if (n > 0.04045)
            {
                n = Math.Pow((n + 0.055) / 1.055, 2.4);
            }
            else
            {
                n /= 12.92;
            }
            n *= 100;
            return n;
        }

        /// <summary>
        /// Euclidean distance between the given coordinates and those GetLabFromRGB computes for
        /// color1; a color measured against its own coordinates gives 0, and smaller results mean
        /// closer colors.
        /// </summary>
        public static double ColorDifference(double lab_L, double lab_A, double lab_B, PaletteColor color1)
        {
            double L1 = 0, A1 = 0, B1 = 0;
            GetLabFromRGB(color1, ref L1, ref A1, ref B1);
            double colorDiff = Math.Sqrt(Math.Pow(L1 - lab_L, 2) + Math.Pow(A1 - lab_A, 2) + Math.Pow(B1 - lab_B, 2));
            return colorDiff;
        }
    }
}
