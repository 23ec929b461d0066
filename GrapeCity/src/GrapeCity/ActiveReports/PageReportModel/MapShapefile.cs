using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Specifies shapefiles to be binding.
    /// </summary>
    public sealed class MapShapefile : MapSpatialData
    {
        /// <summary>
        /// The list is created once and read-only as a field. Callers change its contents through
        /// MapFieldNames but cannot replace the list.
        /// </summary>
        private readonly IList<ExpressionInfo> _mapFieldNames = new List<ExpressionInfo>();

        /// <summary>
        /// Initializes a new instance of the <see cref="MapShapefile"/> class.
        /// </summary>
        public MapShapefile()
        {
        }

        /// <summary>
        /// Gets or sets the url of the shapefile.
        /// </summary>
        [ExpressionBaseType(typeof(string))]
        public ExpressionInfo Source { get; set; }

        /// <summary>
        /// Gets the names of the fields in the shapefile.
        /// </summary>
        public IList<ExpressionInfo> MapFieldNames => _mapFieldNames;

        /// <summary>
        /// Source is returned first even while it is null, because nothing sets it by default.
        /// Field names follow in list order, and none follow if the list is empty.
        /// </summary>
        internal override IEnumerable<ExpressionInfo> GetExpressions()
        {
            yield return Source;
            foreach (var exp in MapFieldNames)
            {
                yield return exp;
            }
        }
    }
}
