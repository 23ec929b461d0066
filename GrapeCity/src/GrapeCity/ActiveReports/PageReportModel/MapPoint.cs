using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Rdl;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// One point element of a point layer, with an optional marker template of its own.
    /// </summary>
    public sealed class MapPoint : MapSpatialElement
    {
        /// <summary>
        /// Kept as a string formula so it can hold an expression as well as a fixed value.
        /// </summary>
        public const string DefaultUseCustomPointTemplate = "False";

        ///<summary>Initializes MapPoint with set default values.</summary>
        public MapPoint()
        {
            UseCustomPointTemplate = DefaultUseCustomPointTemplate;
        }

        /// <summary>
        /// Enables or disables custom map point template for this element.
        /// </summary>
        [ExpressionBaseType(typeof(bool))]
        [DefaultValue(typeof(ExpressionInfo), DefaultUseCustomPointTemplate)]
        public ExpressionInfo UseCustomPointTemplate { get; set; }

        /// <summary>
        /// Template for map point.
        /// </summary>
        public MapMarkerTemplate MapPointTemplate { get; set; }

        /// <summary>
        /// The flag always comes first; the template's values follow only when a template is set.
        /// </summary>
        internal IEnumerable<ExpressionInfo> GetExpressions()
        {
            var expressions = new[] {UseCustomPointTemplate};
            if (MapPointTemplate != null)
                return expressions.Concat(MapPointTemplate.GetExpressions());

            return expressions;
        }
    }
}
