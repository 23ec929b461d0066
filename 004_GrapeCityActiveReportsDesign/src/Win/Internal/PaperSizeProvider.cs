/*
 * Returns the known paper sizes except the Custom kind, each given a name resolved from its
 * PaperKind. The array is built on the first request and then kept in a static field shared by all
 * instances.
 */
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using System.Drawing.Printing;
using GrapeCity.ActiveReports.Printing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class PaperSizeProvider
    {
        private static PaperDescriptor[] _sizes;
        public PaperDescriptor[] GetPaperSizes()
        {
            return _sizes ?? (_sizes = CreatePaperSizes());
        }

        private static PaperDescriptor[] CreatePaperSizes()
        {
            return PaperSizesProvider.GetPaperSizes().Where(x => x.PaperKind != GrapeCity.ActiveReports.Printing.PaperKind.Custom).Select(x =>
            {
                // Each descriptor's PaperName is overwritten with the resolved name before the
                // array is cached.
                x.PaperName = PaperSizeNameResolver.ResolvePaperName(x.PaperKind);
                return x;
            })
                .ToArray();
        }
    }
}
