using RenderingPaperSizes = GrapeCity.ActiveReports.Rendering.Tools.PaperSizesProvider;
using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Printing
{
    /// <summary>
    /// Provides the list of paper sizes defined in standard printers.
    /// </summary>
    public static class PaperSizesProvider
    {
        /// <summary>
        /// Built once when the type initializes. It covers every rendering PaperSizes value except
        /// 0.
        /// </summary>
        private static PaperDescriptor[] _sizes = 
            (from RenderingPaperSizes.PaperSizes paperSize in Enum.GetValues(typeof(RenderingPaperSizes.PaperSizes))
                where (int)paperSize != 0
                select RenderingPaperSizes.GetActualPaperSize(paperSize)).Select(x => new PaperDescriptor((PaperKind)x.PaperSize, x.Width, x.Height)).ToArray();

        /// <summary>
        /// Gets the paper sizes defined in standard printers.
        /// </summary>
        /// <returns>Paper sizes array.</returns>
        public static PaperDescriptor[] GetPaperSizes()
        {
            // Every caller gets the same array instance, so writing to an element changes what
            // later callers see.
            return _sizes;
        }
    }
}
