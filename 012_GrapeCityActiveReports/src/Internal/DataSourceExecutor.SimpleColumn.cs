/*
 * Holds the name and .NET type of one result column as reported by a data reader; the executor
 * uses it for every non-nested field, and NestedColumn builds on it.
 */
using System;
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
using MSDataExt = System.Data.Common;

namespace GrapeCity.ActiveReports.Internal
{
    internal partial class DataSourceExecutor
    {
        protected class SimpleColumn : ColumnSchema
        {
            /// <summary>
            /// Both values are set only here because the setters are private, so a column
            /// description does not change after the schema is built.
            /// </summary>
            public SimpleColumn(string name, Type dataType)
            {
                Name = name;
                DataType = dataType;
            }
            public string Name { get; private set; }
            public Type DataType { get; private set; }
        }
    }
}
