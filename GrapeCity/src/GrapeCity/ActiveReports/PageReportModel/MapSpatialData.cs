using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Represents spatial data sources of the map.
    /// </summary>
    public abstract class MapSpatialData
    {
        /// <summary>
        /// Each kind of spatial data returns the expressions it needs evaluated. Null entries may
        /// appear.
        /// </summary>
        internal abstract IEnumerable<ExpressionInfo> GetExpressions();
    }
}
