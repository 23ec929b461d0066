using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;
using System.Linq;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Vector layer whose elements are map lines; the constructor fills in a default template and
    /// empty rules so a new layer is never without them.
    /// </summary>
    public sealed class MapLineLayer : MapVectorLayer
    {
        ///<summary>Initializes MapLineLayer</summary>
        public MapLineLayer()
        {
            // The list is created here and has a private setter, so callers add to it but cannot
            // replace it.
            MapLines = new List<MapLine>();
            MapLineTemplate = new MapLineTemplate();
            MapLineRules = new MapLineRules();
        }

        /// <summary>
        /// Default map line template for the layer.
        /// </summary>
        public MapLineTemplate MapLineTemplate { get; set; }

        /// <summary>
        /// Collection of rules that perform conditional formatting for the layer.
        /// </summary>
        public MapLineRules MapLineRules { get; set; }

        /// <summary>
        /// The collection of this instance of MapLine.
        /// </summary>
        public IList<MapLine> MapLines { get; private set; }

        /// <inheritdoc cref="MapVectorLayer.Elements" />
        public override IEnumerable<MapSpatialElement> Elements => MapLines.Cast<MapSpatialElement>();

        /// <summary>
        /// Order is base values, layer template, rules, then each line's values; a null template or
        /// null rules is skipped rather than failing.
        /// </summary>
        internal override IEnumerable<ExpressionInfo> GetExpressions()
        {
            var expressions = base.GetExpressions();
            if (MapLineTemplate != null)
                expressions = expressions.Concat(MapLineTemplate.GetExpressions());
            if (MapLineRules != null)
                expressions = expressions.Concat(MapLineRules.GetExpressions());
            expressions = expressions.Concat(MapLines.SelectMany(l => l.GetExpressions()));
            return expressions;
        }
    }
}
