/*
 * Counts layout as inside a cell only when the context says so and, for IsFpl contexts, also
 * inside a data region.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class CellContextExtensions
    {
        public static bool InsideCell(this LayoutContext2 ctx) {
            return ctx.InsideCell && (!ctx.IsFpl || ctx.InsideDataRegion);
        }
    }
}
