/*
 * Map spatial data source whose content is one string expression, VectorData, which GetExpressions
 * returns as its only expression.
 */
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.PageReportModel
{
    public sealed class MapSpatialDataRegion : MapSpatialData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapSpatialDataRegion"/> class.
        /// </summary>
        public MapSpatialDataRegion()
        {

        }

        [ExpressionBaseType(typeof(string))]
        public ExpressionInfo VectorData { get; set; }

        /// <summary>
        /// The constructor never sets VectorData, so it yields null until VectorData is assigned.
        /// </summary>
        internal override IEnumerable<ExpressionInfo> GetExpressions()
        {
            yield return VectorData;
        }
    }
}
