using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// A map layer of vector shapes: the base of the point, line and polygon layers, holding the
    /// spatial data they are read from and how they bind to a map data region (written from its
    /// callers: the three layers, MapReportSerializer, Map, RenderReportItemFactory and
    /// ReportBuilder).
    /// </summary>
    public abstract class MapVectorLayer : MapLayer
    {
        private readonly IList<MapBindingFieldPair> _mapBindingFieldPairs = new Collection<MapBindingFieldPair>();
        private readonly IList<MapFieldDefinition> _mapFieldDefinitions = new Collection<MapFieldDefinition>();

        /// <summary>
        /// Gets or sets the name of the map data region that the layer shows.
        /// </summary>
        public string MapDataRegionName { get; set; }

        /// <summary>
        /// Gets or sets the name of the layer's element in data output.
        /// </summary>
        public string DataElementName { get; set; }

        /// <summary>
        /// Gets or sets whether the layer appears in data output.
        /// </summary>
        public DataElementOutput DataElementOutput { get; set; } = DataElementOutput.Output;

        /// <summary>
        /// Gets or sets the spatial data of the layer: a shapefile, a spatial data set or a
        /// spatial data region.
        /// </summary>
        public MapSpatialData MapSpatialData { get; set; }

        /// <summary>
        /// Gets the pairs that bind the shapes to the data region's fields.
        /// </summary>
        public IList<MapBindingFieldPair> MapBindingFieldPairs => _mapBindingFieldPairs;

        /// <summary>
        /// Gets the definitions of the fields of the spatial data.
        /// </summary>
        public IList<MapFieldDefinition> MapFieldDefinitions => _mapFieldDefinitions;

        /// <summary>
        /// Gets the spatial elements of the layer.
        /// </summary>
        public abstract IEnumerable<MapSpatialElement> Elements { get; }

        /// <inheritdoc/>
        internal override IEnumerable<ExpressionInfo> GetExpressions()
        {
            var expressions = base.GetExpressions().Concat(MapBindingFieldPairs.SelectMany(pair => pair.GetExpressions()));
            if (MapSpatialData != null)
                expressions = expressions.Concat(MapSpatialData.GetExpressions());
            return expressions;
        }
    }
}
