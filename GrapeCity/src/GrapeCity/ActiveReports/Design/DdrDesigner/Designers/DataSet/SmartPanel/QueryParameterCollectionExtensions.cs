using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    /// <summary>
    /// Collection of QueryParameter extension methods.
    /// </summary>
    internal static class QueryParameterCollectionExtensions
    {
        /// <summary>
        /// Converts the specified QueryParameterCollection to an arary of parameter information.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns>An array of the converted parameters.</returns>
        public static QueryParameterInfo[] ConvertToParametersInfo(this QueryParameterCollection parameters)
        {
            // Only QueryParameter items are kept; names are preserved and values are always null.
            return parameters
                .OfType<QueryParameter>()
                .Select(p => new QueryParameterInfo(p.Name, null)).ToArray();
        }
    }
}
