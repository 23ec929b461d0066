/*
 * Adds a list of markers to an appearance rule and reports the base rule's expressions followed by
 * those of every marker.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    [ToolboxItem(false)]
    public sealed class MapMarkerRule : MapAppearanceRule
    {
        private readonly IList<MapMarker> _markers = new List<MapMarker>();

        ///<summary>Initializes MapMarkerRule</summary>
        public MapMarkerRule()
        {
        }

        public IList<MapMarker> MapMarkers => _markers;

        public override IEnumerable<ExpressionInfo> GetExpressions()
        {
            // Markers are visited in list order; an empty list adds nothing.
            return base.GetExpressions().Concat(_markers.SelectMany(m => m.GetExpressions()));
        }
    }
}
