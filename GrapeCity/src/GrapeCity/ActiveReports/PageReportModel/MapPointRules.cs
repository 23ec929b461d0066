using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;
using System.Linq;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Optional size, color and marker rules for a point layer; any of them may be null.
    /// </summary>
    public sealed class MapPointRules
    {
        ///<summary>Initializes MapPointRules.</summary>
        public MapPointRules()
        {
        }

        /// <summary>
        /// Rule that performs conditional size formatting on the containing layer elements.
        /// </summary>
        public MapSizeRule MapSizeRule { get; set; }

        /// <summary>
        /// Rule that performs conditional color formatting on the containing layer elements.
        /// </summary>
        public MapColorRule MapColorRule { get; set; }

        /// <summary>
        /// Rule that performs conditional marker or image formatting on the containing layer elements.
        /// </summary>
        public MapMarkerRule MapMarkerRule { get; set; }

        /// <summary>
        /// Values come in size, color, marker order; with no rules set this yields an empty
        /// sequence.
        /// </summary>
        internal IEnumerable<ExpressionInfo> GetExpressions()
        {
            var expressions = Enumerable.Empty<ExpressionInfo>();
            if (MapSizeRule != null)
                expressions = expressions.Concat(MapSizeRule.GetExpressions());

            if (MapColorRule != null)
                expressions = expressions.Concat(MapColorRule.GetExpressions());

            if (MapMarkerRule != null)
                expressions = expressions.Concat(MapMarkerRule.GetExpressions());

            return expressions;
        }
    }
}
