/*
 * Supplies one shared IRoundingRadius whose default radius and four corner radii are all
 * Length.Empty. BodyRegion returns it instead of null, so callers reading RoundingRadius always
 * get an object.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class EmptyRoundingRadius : IRoundingRadius
    {
        /// <summary>
        /// A single instance is enough because the type has no state.
        /// </summary>
        public static readonly IRoundingRadius Instance = new EmptyRoundingRadius();
        public Length Default => Length.Empty;
        public Length TopLeft => Length.Empty;
        public Length TopRight => Length.Empty;
        public Length BottomLeft => Length.Empty;
        public Length BottomRight => Length.Empty;
    }
}
