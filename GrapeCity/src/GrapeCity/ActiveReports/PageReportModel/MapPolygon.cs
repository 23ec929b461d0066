using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    #region Class MapPolygon
    /// <summary>
    /// Represents a single map polygon instance.
    /// </summary>
    public sealed class MapPolygon : MapSpatialElement
    {
        /// <summary>
        /// The default value for <see cref="UseCustomPolygonTemplate"/>
        /// </summary>
        public const string DefaultUseCustomPolygonTemplate = "False";

        /// <summary>
        /// The default value for <see cref="UseCustomCenterPointTemplate"/>
        /// </summary>
        public const string DefaultUseCustomCenterPointTemplate = "False";

        /// <summary>
        /// Initializes a new instance of the <see cref="MapPolygon"/> class.
        /// </summary>
        public MapPolygon()
        {
            // The flag is kept as the text "False" and evaluated as a bool. While it is false, the
            // layer's polygon template applies instead of this polygon's own.
            UseCustomPolygonTemplate = DefaultUseCustomPolygonTemplate;
            // Same as above for the centre point: while "False", the layer's centre point template
            // applies.
            UseCustomCenterPointTemplate = DefaultUseCustomCenterPointTemplate;
        }

        /// <summary>
        /// Gets or sets the value whether the <see cref="MapPolygonTemplate"/> in this polygon is taken into account.
        /// </summary>
        [ExpressionBaseType(typeof(bool))]
        [DefaultValue(typeof(ExpressionInfo), DefaultUseCustomPolygonTemplate)]
        public ExpressionInfo UseCustomPolygonTemplate { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="MapPolygonTemplate"/> of this polygon instance.
        /// </summary>
        public MapPolygonTemplate MapPolygonTemplate { get; set; }

        /// <summary>
        /// Gets or sets the value whether the <see cref="MapCenterPointTemplate"/> in this polygon is taken into account.
        /// </summary>
        [ExpressionBaseType(typeof(bool))]
        [DefaultValue(typeof(ExpressionInfo), DefaultUseCustomCenterPointTemplate)]
        public ExpressionInfo UseCustomCenterPointTemplate { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="MapMarkerTemplate"/> of this polygon instance.
        /// </summary>
        public MapMarkerTemplate MapCenterPointTemplate { get; set; }

        /// <summary>
        /// The two flags are always returned, even when both templates are null. The constructor
        /// sets neither template, so a new polygon yields exactly two expressions.
        /// </summary>
        internal IEnumerable<ExpressionInfo> GetExpressions()
        {
            var expressions = new[]
            {
                UseCustomPolygonTemplate, UseCustomCenterPointTemplate
            }.AsEnumerable();
            // A null template contributes nothing instead of failing.
            if (MapPolygonTemplate != null)
            {
                expressions = expressions.Concat(MapPolygonTemplate.GetExpressions());
            }
            if (MapCenterPointTemplate != null)
            {
                // Centre point expressions follow the polygon template's, so the output order is
                // flags, polygon template, then centre point template.
                expressions = expressions.Concat(MapCenterPointTemplate.GetExpressions());
            }
            return expressions;
        }
    }
    #endregion
}
