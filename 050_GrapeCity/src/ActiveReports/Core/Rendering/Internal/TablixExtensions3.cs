/*
 * Adds a LayoutContext2 extension that lays out a tablix by giving both to a new
 * TablixLayoutBuilder and returning its nested segment factory.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    ///<exclude/> 
    internal static class TablixExtensions3
    {
        public static SegmentFactory<SegmentFactory<ILayoutItem>> TablixLayout(this LayoutContext2 context, ITablix tablix)
        {
            var extractor = new TablixLayoutBuilder(context, tablix);
            return extractor.BuildLayout();
        }
    }
}
