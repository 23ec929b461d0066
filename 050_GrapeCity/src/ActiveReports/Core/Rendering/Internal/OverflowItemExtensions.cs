/*
 * Returns a report item as an overflow item, unwrapping a custom report item adapter to its
 * original item, and null when neither one is an overflow item.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class OverflowItemExtensions
    {
        public static IOverflowItem AsOverflowItem(this IReportItem item) {
            if (item is ICustomReportItemAdapter) {
                return ((ICustomReportItemAdapter)item).OriginalReportItem as IOverflowItem;
            }
            return item as IOverflowItem;
        }
    }
}
