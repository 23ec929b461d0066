/*
 * Describes a column whose values are themselves result sets. It keeps the name and type like any
 * simple column and adds the schemas of the nested columns, which DataSourceExecutor fills by
 * reading the nested reader recursively.
 */
using System;
using System.Collections.Generic;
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
        protected sealed class NestedColumn : SimpleColumn
        {
            public NestedColumn(string name, Type dataType, IReadOnlyCollection<ColumnSchema> fields) : base(name, dataType)
            {
                Fields = fields;
            }

            /// <summary>
            /// For columns built by the executor, DataType is IDataReader and entries here may
            /// themselves be NestedColumn instances, so the tree can be any depth.
            /// </summary>
            public IReadOnlyCollection<ColumnSchema> Fields { get; }
        }

    }
}
