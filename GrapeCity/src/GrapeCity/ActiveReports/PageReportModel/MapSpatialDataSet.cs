/*
 * Describes map spatial data read from a report dataset. It holds a dataset name and a spatial
 * field as string expressions, plus an ordered, mutable list of field-name expressions.
 * GetExpressions hands all of these out in that order.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    public sealed class MapSpatialDataSet : MapSpatialData
    {
        private readonly IList<ExpressionInfo> _mapFieldNames = new List<ExpressionInfo>();

        public MapSpatialDataSet()
        {
        }

        [ExpressionBaseType(typeof(string))]
        public ExpressionInfo DataSetName { get; set; }

        [ExpressionBaseType(typeof(string))]
        public ExpressionInfo SpatialField { get; set; }

        public IList<ExpressionInfo> MapFieldNames => _mapFieldNames;

        internal override IEnumerable<ExpressionInfo> GetExpressions()
        {
            // DataSetName and SpatialField are yielded even when unset, so consumers of this
            // sequence must accept null entries.
            yield return DataSetName;
            yield return SpatialField;
            foreach (var item in _mapFieldNames)
            {
                yield return item;
            }
        }
    }
}
