/*
 * Wraps the column list read from one result set as a QuerySchema; GetSchema returns it after
 * describing every field of the reader.
 */
using System.Data.Common;
using System.Dynamic;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Extension;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataExceptions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.AR.Data;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Rendering;
using System.Text.Json;
using GrapeCity.ActiveReports.Data;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using System.Collections.ObjectModel;
using MSDataExt = System.Data.Common;

namespace GrapeCity.ActiveReports.Internal
{
    internal partial class DataSourceExecutor
    {
        protected sealed class SingleResultSchema : QuerySchema
        {
            public ReadOnlyCollection<ColumnSchema> Fields { get; private set; }            
            
            /// <summary>
            /// ReadOnlyCollection wraps the array rather than copying it, so Fields is a read-only
            /// view, and later writes to the same array by whoever holds it would show through.
            /// </summary>
            public SingleResultSchema(ColumnSchema[] fields)
            {
                Fields = new ReadOnlyCollection<ColumnSchema>(fields);
            }
        }
    }
}
