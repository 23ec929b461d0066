using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Rdl;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// One line element of a line layer, with an optional template of its own.
    /// </summary>
    public sealed class MapLine : MapSpatialElement
    {
        /// <summary>
        /// Kept as a string so the value is a formula that can also be an expression, not only a
        /// fixed boolean.
        /// </summary>
        public const string DefaultUseCustomLineTemplate = "False";

        ///<summary>Initializes MapLine with set default values.</summary>
        public MapLine()
        {
            UseCustomLineTemplate = DefaultUseCustomLineTemplate;
        }

        /// <summary>
        /// Enables or disables custom map line template for this element.
        /// </summary>
        [ExpressionBaseType(typeof(bool))]
        [DefaultValue(typeof(ExpressionInfo), DefaultUseCustomLineTemplate)]
        public ExpressionInfo UseCustomLineTemplate { get; set; }

        /// <summary>
        /// Template for the single map line.
        /// </summary>
        public MapLineTemplate MapLineTemplate { get; set; }

        /// <summary>
        /// The flag always comes first; the template's values follow only when a template is set.
        /// </summary>
        internal IEnumerable<ExpressionInfo> GetExpressions()
        {
            IEnumerable<ExpressionInfo> expressions = new[] { UseCustomLineTemplate };
            if (MapLineTemplate != null)
                expressions = expressions.Concat(MapLineTemplate.GetExpressions());

            return expressions;
        }
    }
}
