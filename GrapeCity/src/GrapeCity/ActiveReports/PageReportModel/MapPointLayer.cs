using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;
using System.Linq;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Vector layer whose elements are map points; a default marker template and empty rules are
    /// created here.
    /// </summary>
    public sealed class MapPointLayer : MapVectorLayer
    {
        ///<summary>Initializes MapPointLayer instance.</summary>
        public MapPointLayer()
        {
            // The private setter keeps this list for the life of the layer.
            MapPoints = new List<MapPoint>();
            MapPointTemplate = new MapMarkerTemplate();
            MapPointRules = new MapPointRules();
        }

        /// <summary>
        /// Default map point template for the layer.
        /// </summary>
        public MapMarkerTemplate MapPointTemplate { get; set; }

        /// <summary>
        /// Collection of rules that perform conditional formatting for the layer.
        /// </summary>
        public MapPointRules MapPointRules { get; set; }

        /// <summary>
        /// The collection of this instance of MapPoint.
        /// </summary>
        public IList<MapPoint> MapPoints { get; private set; }

        /// <inheritdoc cref="MapVectorLayer.Elements" />
        public override IEnumerable<MapSpatialElement> Elements => MapPoints.Cast<MapSpatialElement>();

        /// <summary>
        /// Order is base values, layer template, rules, then each point's values; a null template
        /// or null rules is skipped.
        /// </summary>
        internal override IEnumerable<ExpressionInfo> GetExpressions()
        {
            var expressions = base.GetExpressions();
            if (MapPointTemplate != null)
                expressions = expressions.Concat(MapPointTemplate.GetExpressions());
            if (MapPointRules != null)
                expressions = expressions.Concat(MapPointRules.GetExpressions());
            expressions = expressions.Concat(MapPoints.SelectMany(p => p.GetExpressions()));
            return expressions;
        }
    }
}
