using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;
using System.Linq;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Optional size and color rules for a line layer; either may be null.
    /// </summary>
    public class MapLineRules
    {
        ///<summary>Initializes MapLineRules.</summary>
        public MapLineRules()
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
        /// With both rules null this yields an empty sequence, never null.
        /// </summary>
        internal IEnumerable<ExpressionInfo> GetExpressions()
        {
            var expressions = MapSizeRule?.GetExpressions() ?? Enumerable.Empty<ExpressionInfo>();
            if (MapColorRule != null)
                expressions = expressions.Concat(MapColorRule.GetExpressions());

            return expressions;
        }
    }
}
