/*
 * Builds and converts arrangement flag values: one-axis Arrangement first/last flags and two-axis
 * Arrangement2 flags, where combining takes the horizontal flags from one value and the vertical
 * flags from another.
 */
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class ArrangementUtils
    {
        public static Arrangement CreateArrangement(bool first, bool last)
        {
            return (Arrangement) ((first ? Arrangement.First : Arrangement.None) | (last ? Arrangement.Last : Arrangement.None));
        }


        /// <summary>
        /// The left value supplies the horizontal flags and the right value the vertical ones; for
        /// example l = First, r = Last gives HFirst | VLast.
        /// </summary>
        public static Arrangement2 CombineArrangements(Arrangement l, Arrangement r)
        {
            return CreateArrangement(
                (l & Arrangement.First) == Arrangement.First,
                (r & Arrangement.First) == Arrangement.First,
                (l & Arrangement.Last) == Arrangement.Last,
                (r & Arrangement.Last) == Arrangement.Last);
        }
        
        public static Arrangement2 CreateArrangement(bool hFirst, bool vFirst, bool hLast, bool vLast)
        {
            return (Arrangement2) (
                   (hFirst ? Arrangement2.HFirst : Arrangement2.None) |
                   (hLast ? Arrangement2.HLast : Arrangement2.None) |
                   (vFirst ? Arrangement2.VFirst : Arrangement2.None) |
                   (vLast ? Arrangement2.VLast : Arrangement2.None));
        }
        
        /// <summary>
        /// Drops the horizontal flags and maps VFirst and VLast back to First and Last.
        /// </summary>
        public static Arrangement ExtractVertical(Arrangement2 a)
        {
            return CreateArrangement(
                (a & Arrangement2.VFirst) == Arrangement2.VFirst,
                (a & Arrangement2.VLast) == Arrangement2.VLast);
        }
    }
}
