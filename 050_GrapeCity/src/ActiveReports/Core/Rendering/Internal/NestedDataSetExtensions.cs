using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Aggregates;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <exclude />
#if COREBUILD
    /// <exclude />
#endif
    internal static class NestedDataSetExtensions
    {
        public static IDataSet GetParentDataSet(this IDataSet dataSet, IDictionary<string, IDataSet> dataSets)
        {
            if (dataSets == null || !dataSet.IsNested())
                return null;
            var parentName = dataSet.GetParentDataSetName();
            dataSets.TryGetValue(parentName, out var dataSetRunning);
            return dataSetRunning;
        }

        public static bool IsChildOf(this IDataSet dataSet, string parentDataSet, string fieldName)
        {
            if (!dataSet.IsNested())
                return false;
            //DataSourceName: $DataSet:parent/field
            var dataSourceName = dataSet.Query.DataSourceName;
            if (dataSourceName.EndsWith("/"))
                throw new ArgumentException("Wrong data source name");
            int startIndxOfDS = "$dataset:".Length;
            int indxSeparator = dataSourceName?.IndexOf("/") ?? -1;
            if (indxSeparator < 0 || indxSeparator == dataSourceName.Length-1)
                throw new ArgumentException("Wrong data source name");
            if (dataSourceName.Substring(startIndxOfDS, indxSeparator - startIndxOfDS) != parentDataSet)
                return false;
            return dataSourceName.Substring(indxSeparator + 1) == fieldName;
        }
    }
}
