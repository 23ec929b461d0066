/*
 * Turns printer paper descriptors into PaperSizeInfo values whose width and height are in
 * hundredths of an inch. Each length is taken in inches, rounded to four decimals, then rounded to
 * two with midpoints going away from zero, and multiplied by 100. For example, 210 mm is 8.267716
 * in, which becomes 8.2677, then 8.27, giving 827. A null array gives an empty list.
 */
using GrapeCity.ActiveReports.Printing;
using System;
using System.Collections.Generic;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class PaperSizeConverter
    {
        internal static List<PaperSizeInfo> ConvertToPaperSizes(PaperDescriptor[] paperSizes)
        {
            var res = new List<PaperSizeInfo>();
            if (paperSizes != null)
            {
                for (int i = 0; i < paperSizes.Length; i++)
                {
                    var descriptor = ConvertDescriptor(paperSizes[i]);
                    res.Add(descriptor);
                }
            }
            return res;
        }

        internal static PaperSizeInfo ConvertDescriptor(PaperDescriptor descriptor)
        {
            var width = RoundValue(Math.Round(descriptor.Width.ToInches(), 4));
            var height = RoundValue(Math.Round(descriptor.Height.ToInches(), 4));
            // x100 = Unit size in hundredths of an inch
            return new PaperSizeInfo(descriptor.PaperName, width * 100, height * 100, descriptor.PaperKind);
        }

        /// <summary>
        /// Rounding in decimal with AwayFromZero sends midpoints upward for positive values, so
        /// 8.125 becomes 8.13 rather than 8.12.
        /// </summary>
        internal static decimal RoundValue(double value)
        {
            return Math.Round(Convert.ToDecimal(value), 2, MidpointRounding.AwayFromZero);
        }
    }
}
