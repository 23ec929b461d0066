/*
 * Carries the result of DataSourceBuilder.BuildDataSourceInfo: connection string, provider, query
 * text and a field map for the data set.
 */
using System.Collections.Generic;
using CrystalDecisions.Shared;

namespace GrapeCity.ActiveReports.Imports.Crystal.Internal
{
	/// <summary>
	/// Info about external connection
	/// </summary>
	internal class DataSourceInfo2
    {
        public string ConnectionString;
        public DataProvider Provider;
        public string Query;
        public Dictionary<string, string> FieldMap;
    }
}
