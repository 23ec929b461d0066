/*
 * Helper routines for the page report designer that build and maintain data sets. They fill a data
 * set's fields from a schema fetched through the service provider's DataSourceSchemaProvider. When
 * a data source is CSV, they create a data set named after the CSV file and refresh the fields of
 * any data sets already using it. Nested data sets link to a parent by name and parent field;
 * helpers walk these links down or up, stop at cycles and rewrite them when a parent is renamed.
 * Schema-derived field and data set names go through one uniqueness routine that appends counters
 * on clashes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.BI.Data.DataProviders.Csv;
using System.IO;
using System.Text;
using System.Data;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rdl.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet
{
	using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
	internal static class DataSetUtils
	{		
		/// <summary>
		/// Appends schema-derived fields to the data set without clearing existing ones; if no
		/// schema provider is registered nothing happens, and a null schema yields no fields.
		/// </summary>
		public static void AddFieldsInDataSetFromSchema(IServiceProvider serviceProvider, IDataSet dataSet, DataSource dataSource)
		{		
			var schemaProvider = serviceProvider.FindService<DataSourceSchemaProvider>();
			if (schemaProvider == null)
				return;

			List<Field> fields = GetFieldsFromSchema(schemaProvider.GetSchema(dataSource, dataSet, default)?.Fields);
			foreach (var field in fields)
				dataSet.Fields.Add(field);			
		}

		public const string DefaultDataSetNamePrefix = "DataSet";
		public const string DefaultFieldNamePrefix = "Field";

		/// <summary>
		/// A shared data source reference overrides the inline provider name, but if the shared
		/// source cannot be loaded the inline provider decides the result.
		/// </summary>
		public static bool IsCsvDataSource(IServiceProvider serviceProvider, DataSource dataSource)
		{
			if (dataSource == null)
				return false;			

			bool result = dataSource.ConnectionProperties.DataProvider == "CSV";
			if (string.IsNullOrEmpty(dataSource.DataSourceReference))
				return result;

			string reason;
			var sharedDataSource = ReportExplorer2.LoadSharedDataSource(serviceProvider, dataSource.DataSourceReference, out reason);
			if (sharedDataSource != null)
				result = sharedDataSource.ConnectionProperties.DataProvider == "CSV";
			return result;
		}

		/// <summary>
		/// Repoints every nested data set whose parent name matches oldName (ignoring case) to the
		/// new name, keeping its parent field name.
		/// </summary>
		public static void UpdateChildSources(string oldName, string name, IEnumerable<IDataSet> dataSetCollection)
        {
            foreach (var ds in dataSetCollection)
            {
                if (!string.Equals(ds.GetParentDataSetName(), oldName, StringComparison.InvariantCultureIgnoreCase))
                    continue;
                ds.SetSourceDataSetName(name);
            }
        }

		/// <summary>
		/// Public entry point; the starting data set is seeded as an ancestor so a link back to it
		/// is not followed.
		/// </summary>
		public static IEnumerable<IDataSet> GetNestedDataSets(this IDataSet dataSet, IEnumerable<IDataSet> dataSetCollection)
		{
			return GetNestedDataSets(dataSet, dataSetCollection, new HashSet<IDataSet> { dataSet });
		}

		private static IEnumerable<IDataSet> GetNestedDataSets(IDataSet dataSet, IEnumerable<IDataSet> dataSetCollection, HashSet<IDataSet> ancestors)
		{
			if (dataSetCollection == null)
				yield break;

			foreach (var ds in dataSetCollection)
			{
				if (!string.Equals(ds.GetParentDataSetName(), dataSet.Name))
					continue;
				// A data set already on the current path means the links form a cycle.
				if (ancestors.Contains(ds))
					continue;
				yield return ds;
				// Depth-first: each child comes right before its own descendants. Parent names are
				// compared case-sensitively here, unlike FindParentDataSet.
				ancestors.Add(ds);
				foreach (var d in GetNestedDataSets(ds, dataSetCollection, ancestors))
					yield return d;
				// Removing the child after its subtree lets the same data set appear again under a
				// different branch; only repeats along one path are blocked.
				ancestors.Remove(ds);
			}
		}

		/// <summary>
		/// Returns null for a non-nested data set, and also when no data set has the parent name;
		/// the first case-insensitive match wins.
		/// </summary>
		public static IDataSet FindParentDataSet(this IDataSet dataSet, IEnumerable<IDataSet> dataSetCollection)
		{
			if (dataSetCollection == null || dataSet.IsNested() == false)
				return null;
		
			string parentName = dataSet.GetParentDataSetName();
			return dataSetCollection.FirstOrDefault(ds => ds.Name.Equals(parentName, StringComparison.InvariantCultureIgnoreCase));
		}

		/// <summary>
		/// Climbs parent links to the topmost data set. For C→B→A where A is not nested, returns A.
		/// A nested data set whose parent is missing returns itself, and a cycle such as A↔B
		/// returns null.
		/// </summary>
		public static IDataSet FindRootDataSet(this IDataSet dataSet, IEnumerable<IDataSet> dataSetCollection)
		{
			if (dataSetCollection == null || dataSet.IsNested() == false)
				return null;

			var visitedDataSets = new List<IDataSet>() { dataSet };
			var parentDataSet = dataSet.FindParentDataSet(dataSetCollection);
			while (parentDataSet != null)
			{
				// A parent already seen means the chain loops, so there is no root.
				if (visitedDataSets.Any(ds => ds == parentDataSet))
					return null;

				dataSet = parentDataSet;
				parentDataSet = dataSet.FindParentDataSet(dataSetCollection);
				visitedDataSets.Add(dataSet);
			}

			return dataSet;
		}

		public static void CreateOrUpdateDataSetForDataSource(Report report, DataSource dataSource)
		{
			// Only CSV sources get an automatic data set; other providers leave the report
			// unchanged.
			if (IsCsvDataSource(report.Site, dataSource) == false)
				return;

			var prop = TypeDescriptor.GetProperties(typeof(Report))["DataSets"];
			// All changes to the DataSets collection happen inside this ComponentUpdate scope,
			// which is disposed when the using block ends.
			using (var rtc = new ComponentUpdate(report, prop))
			{
				// Data sets are matched to the source by exact, case-sensitive comparison of the
				// query's data source name.
				var existingDataSets = report.DataSets.Where(ds => ds.Query.DataSourceName == dataSource.Name).ToList();
				if (existingDataSets.Any() == false)
				{
					// Falls back to "DataSetN" when the file name gives no usable identifier.
					var nds = new PageReportModel.DataSet { Name = GetCsvDataSetName(report, dataSource) ?? GetDefaultDataSetName(report), Query = { DataSourceName = dataSource.Name } };
					report.DataSets.Add(nds);
					existingDataSets.Add(nds);
				}

				foreach (var ds in existingDataSets)
				{
					// Fields are rebuilt from scratch, so any manual edits to these data sets'
					// fields are replaced; if no schema provider exists they end up empty.
					ds.Fields.Clear();
					AddFieldsInDataSetFromSchema(report.Site, ds, dataSource);
				}				
			}
		}

		internal static string GetCsvDataSetName(Report report, DataSource dataSource)
        {
            var csv = new CsvConnectionString(dataSource.ConnectionProperties.ConnectString);
            return GetCsvDataSetName(report, csv);
        }

        internal static string GetCsvDataSetNameFromFile(CsvConnectionString csvConnectionString)
        {
            if (string.IsNullOrEmpty(csvConnectionString?.Path))
            {
                return null;
            }

            var dataSetName = Path.GetFileNameWithoutExtension(csvConnectionString.Path);
            var dataSetNameParts = dataSetName.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var parts = dataSetNameParts.Select(UppercaseFirst);            
            // '-' and '.' become underscores before the filter below, e.g. "my-data.v2" becomes
            // "My_data_v2" instead of losing the separators.
            var defaultDataSetName = string.Join("", parts).Replace('-', '_').Replace('.', '_');
            // Runs before the filter below, so a name that starts with a digit or underscore gets
            // the "ds" prefix; e.g. "2024 sales.csv" becomes "ds2024Sales". An empty joined name
            // is left empty and gives null below.
            if (defaultDataSetName.Length > 0 && (Char.IsDigit(defaultDataSetName[0])
                || defaultDataSetName[0] == '_'))
            {
                defaultDataSetName = "ds" + defaultDataSetName;
            }
            // Drops any other character that is not a letter, digit or underscore, such as
            // parentheses or '&'.
            defaultDataSetName = new string(defaultDataSetName.Where(x => Char.IsLetterOrDigit(x) || x == '_').ToArray());
            if (defaultDataSetName == string.Empty || !defaultDataSetName.IsValidCLRIdentifier())
            {
                return null;
            }
            return defaultDataSetName;
        }

        internal static string GetCsvDataSetName(Report report, CsvConnectionString csvConnectionString)
        {
            if (string.IsNullOrEmpty(csvConnectionString?.Path))
            {
                return null;
            }

            var defaultDataSetName = GetCsvDataSetNameFromFile(csvConnectionString);
            var dataSetName = defaultDataSetName;
            var suffix = 2;
            // Appends 2, 3, … until free, e.g. "Sales" taken gives "Sales2"; comparison is
            // case-insensitive under the current culture.
            while (DataSetExists(report, dataSetName))
            {
                dataSetName = defaultDataSetName + suffix++;
            }

            return dataSetName;
        }

        private static string UppercaseFirst(string s)
		{
			if (string.IsNullOrEmpty(s))
				return string.Empty;

			// Uses the current culture's upper-casing for the first character only; the rest is
			// kept as is.
			return char.ToUpper(s[0]) + s.Substring(1);
		}

		public static string GetDefaultDataSetName(Report report)
		{
			// Starts at the collection size plus one: with two data sets the first try is
			// "DataSet3", then "DataSet4" if that is taken.
			int index = report.DataSets.Count + 1;
			string name;
			do
			{
				name = DefaultDataSetNamePrefix + index++;
			}
			while (DataSetExists(report, name));

			return name;
		}

		private static bool DataSetExists(Report report, string name)
		{
			return report.DataSets.FirstOrDefault(dataSet => string.Equals((dataSet).Name, name, StringComparison.CurrentCultureIgnoreCase)) != null;
		}

		private static void SetSourceDataSetName(this IDataSet dataSet, string sourceDataSetName)
		{			
			if (dataSet.IsNested() == false)
				return;
			string parentFieldName = dataSet.GetParentFieldName();
			dataSet.SetParentDataSet(sourceDataSetName, parentFieldName);
		}

		/// <summary>
		/// Each field's Name is a unique identifier-style name while its DataField keeps the raw
		/// schema name; names made earlier in the list are taken into account, so duplicates get
		/// counters.
		/// </summary>
		internal static List<Field> GetFieldsFromSchema(IEnumerable<ISchemaField> schemaFields)
		{
			var fields = new List<Field>();
			if (schemaFields == null)
				return fields;

			var existingNames = new List<string>();
			foreach (var schemaField in schemaFields)
			{
				var fieldName = GetValidFieldName(schemaField, existingNames);
				existingNames.Add(fieldName);
				fields.Add(new Field(fieldName, schemaField.Name, ExpressionInfo.EmptyString));
			}

			return fields;
		}

		internal static string GetValidFieldName(ISchemaField schemaField, List<string> existingNames)
		{		
			// For fields, an unusable name becomes plain "Field" first and only gets "Field1",
			// "Field2" on clashes.
			return GetUniqueValidName(existingNames, schemaField.Name, DefaultFieldNamePrefix, false);
		}

		public static string GetUniqueValidName(List<string> existingNames, string prefix, string defaultPrefix = null,
			bool addCounterToDefaultPrefix = true)
		{
			// Non-identifier characters become underscores and outer underscores are trimmed, e.g.
			// "order id" gives "order_id" and "__a__" gives "a".
			string validName = ReplaceInvalidCharacters(prefix, '_').Trim('_');
			bool isInvalid = validName.IsValidCLRIdentifier() == false;
			if (isInvalid)
				validName = defaultPrefix;

			string validFieldName = validName;
			int counter = 1;
			// For data sets an unusable name starts as "DataSet1" rather than bare "DataSet".
			if (addCounterToDefaultPrefix && isInvalid)
				validFieldName = validName + counter;

			// Case-insensitive probe; with "order_id" taken the result is "order_id1", then
			// "order_id2". When the default already ends in 1, the first pass rebuilds the same
			// name and the next gives "DataSet2".
			while (existingNames.Any(existingName => string.Equals(existingName, validFieldName, StringComparison.InvariantCultureIgnoreCase)))
			{
				validFieldName = validName + counter;
				counter++;
			}
			
			return validFieldName;			
		}

		/// <summary>
		/// Creates one child data set per nested schema field that has a matching parent field,
		/// then recurses with the child's fields, so deeper nesting produces grandchildren linked
		/// by name.
		/// </summary>
		public static void CreateChildDataSets(DataSetCollection dataSets, IDataSet parentDataSet, IEnumerable<ISchemaField> fields, List<Field> dbFields)
		{
            // The names are read again before each new data set, so sibling and descendant data
            // sets created in one pass do not clash.
            var existingDataSetNames = dataSets.Select(x => x.Name).ToList();
			foreach (var field in fields.OfType<NestedSchemaField>())
			{
				var fieldPath = ((ISchemaField)field).Name;				
				// The nested field is linked through the parent data set field whose DataField
				// equals the schema path; without one no child is made.
				string parentDataSetFieldName = dbFields.FirstOrDefault(x => x.DataField == fieldPath)?.Name;

				if (parentDataSetFieldName == null)
					continue;

				existingDataSetNames = dataSets.Select(x => x.Name).ToList();
				string uniqueNestedDataSetName = GetUniqueNestedDataSetName(fieldPath, existingDataSetNames);

				var dataSet = CreateChildDataSet(parentDataSet, field.Fields, parentDataSetFieldName, uniqueNestedDataSetName);
				dataSets.Add(dataSet);
                existingDataSetNames.Add(dataSet.Name);
				CreateChildDataSets(dataSets, dataSet, field.Fields, dataSet.Fields.ToList());
			}
		}

		private static string GetUniqueNestedDataSetName(string fieldName, List<string> existingNames)
        {
            return GetUniqueValidName(existingNames, fieldName, DefaultDataSetNamePrefix);
        }

        private static IDataSet CreateChildDataSet(IDataSet parentDataSet, IEnumerable<ISchemaField> schemaFields, string parentDataSetFieldName, string dataSetName)
		{
		    // The child copies the parent's collation and sensitivity settings so comparisons
		    // behave the same at both levels.
		    var dataSet = new PageReportModel.DataSet()
		    {
                Name = dataSetName,
                CaseSensitivity = parentDataSet.CaseSensitivity,
                Collation = parentDataSet.Collation,
                AccentSensitivity = parentDataSet.AccentSensitivity,
                KanatypeSensitivity = parentDataSet.KanatypeSensitivity,
                WidthSensitivity = parentDataSet.WidthSensitivity
            };
			dataSet.SetParentDataSet(parentDataSet.Name, parentDataSetFieldName);
			var fields = GetFieldsFromSchema(schemaFields);
			dataSet.Fields.AddRange(fields);
			return dataSet;
		}

		/// <summary>
		/// Empty or null input gives an empty string; each other character maps to itself or to
		/// replaceBy one-for-one, so the length is preserved.
		/// </summary>
		private static string ReplaceInvalidCharacters(string value, char replaceBy)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}

			StringBuilder stringBuilder = new StringBuilder();
			foreach (char c in value)
			{
				if (char.IsLetterOrDigit(c) || c == '_')
				{
					stringBuilder.Append(c);
					continue;
				}
				stringBuilder.Append(replaceBy);
			}
			return stringBuilder.ToString();
		}
	}
}
