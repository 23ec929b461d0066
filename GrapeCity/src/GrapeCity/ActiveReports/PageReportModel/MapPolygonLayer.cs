using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    #region Class MapPolygonLayer
    /// <summary>
    /// Represents a layer of polygons and center points for rendering a map.
    /// </summary>
    public sealed class MapPolygonLayer : MapVectorLayer
    {
        /// <summary>
        /// Gets the list of the <see cref="MapPolygon"/> instances included within this MapPolygonLayer instance.
        /// </summary>
        public IList<MapPolygon> MapPolygons { get; private set; }

        #region properties

        /// <summary>
        /// Gets or sets the <see cref="MapPolygonTemplate"/> of this polygon layer instance. This template of polygon layer can be replaced by the custom <see cref="MapPolygonTemplate"/> in the <see cref="MapPolygon"/>
        /// </summary>
        public MapPolygonTemplate MapPolygonTemplate { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="MapPolygonRules"/> of this polygon layer instance.
        /// </summary>
        public MapPolygonRules MapPolygonRules { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="MapMarkerTemplate"/> of this polygon layer instance. This template of polygon layer can be replaced by the custom <see cref="MapMarkerTemplate"/> in the <see cref="MapPolygon"/>
        /// </summary>
        public MapMarkerTemplate MapCenterPointTemplate { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="MapPointRules"/> of this polygon layer instance.
        /// </summary>
        public MapPointRules MapCenterPointRules { get; set; }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="MapPolygonLayer"/> class.
        /// </summary>
        public MapPolygonLayer()
        {
            // Every part is created here so a new layer never starts with a null collection,
            // template or rule set.
            MapPolygons = new List<MapPolygon>();
            MapPolygonTemplate = new MapPolygonTemplate();
            // GetExpressions reads MapPolygonRules.MapColorRule without a null check on
            // MapPolygonRules, so this property must stay non-null.
            MapPolygonRules = new MapPolygonRules();
            MapCenterPointTemplate = new MapMarkerTemplate();
            MapCenterPointRules = new MapPointRules();
        }

        /// <summary>
        /// spatial elements collection
        /// </summary>
        public override IEnumerable<MapSpatialElement> Elements => MapPolygons.Cast<MapSpatialElement>();

        /// <summary>
        /// The order is base layer, colour rule, polygon template, centre point template, centre
        /// point rules, then each polygon. Nulls other than MapPolygonRules are skipped.
        /// </summary>
        internal override IEnumerable<ExpressionInfo> GetExpressions()
        {
            var expressions = base.GetExpressions();
            // MapColorRule is null unless set, and then it adds no expressions.
            if (MapPolygonRules.MapColorRule != null)
            {
                expressions = expressions.Concat(MapPolygonRules.MapColorRule.GetExpressions());
            }
            if (MapPolygonTemplate != null)
            {
                expressions = expressions.Concat(MapPolygonTemplate.GetExpressions());
            }

            if (this.MapCenterPointTemplate != null)
            {
                expressions = expressions.Concat(MapCenterPointTemplate.GetExpressions());
            }

            if (MapCenterPointRules != null)
            {
                expressions = expressions.Concat(MapCenterPointRules.GetExpressions());
            }
            // Per-polygon expressions come last, in list order. An empty list adds nothing.
            expressions = expressions.Concat(MapPolygons.SelectMany(mp => mp.GetExpressions()));
            return expressions;
        }
    }
    #endregion
}
