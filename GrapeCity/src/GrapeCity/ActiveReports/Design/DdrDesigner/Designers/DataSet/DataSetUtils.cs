/*
 * Builds and maintains report data sets and their fields for the designer. For a CSV data source,
 * a data set is created or refreshed with fields from the schema provider, and it is named from
 * the CSV file path or given a numbered "DataSet" default. Nested data sets point to a parent by
 * name, and helpers follow that link up to the root or down to all descendants. Field and data set
 * names are made unique by case-insensitive checks against names already taken, falling back to a
 * prefix plus a numeric suffix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet
{
	static class DataSetUtils
	{
		public const string DefaultDataSetNamePrefix = "DataSet";
		public const string DefaultFieldNamePrefix = "Field";

		public static void AddFieldsInDataSetFromSchema(IServiceProvider serviceProvider, IDataSet dataSet, DataSource dataSource)
		{
			// Without a registered SchemaProvider nothing is added; a null schema or null field
			// list adds no fields, because GetFieldsFromSchema returns an empty list for null.
			if (serviceProvider.GetService(typeof(SchemaProvider)) is SchemaProvider schemaProvider)
			{
				foreach (var field in GetFieldsFromSchema(schemaProvider.GetSchema(dataSource, dataSet, default(Credentials))?.Fields))
				{
					dataSet.Fields.Add(field);
				}
			}
		}

		public static bool IsCsvDataSource(IServiceProvider serviceProvider, DataSource dataSource)
		{
			if (dataSource == null)
			{
				return false;
			}

			// The provider comparison is exact and case-sensitive against "CSV".
			var isCsvDataSource = dataSource.ConnectionProperties.DataProvider == "CSV";
			if (string.IsNullOrEmpty(dataSource.DataSourceReference))
			{
				return isCsvDataSource;
			}

			// When a shared reference is set, the shared source's provider decides the result; if
			// loading gives null, the local provider's result stands.
			DataSource sharedDataSource = ReportExplorerTree.LoadSharedDataSource(serviceProvider, dataSource.DataSourceReference, out var _);
			if (sharedDataSource != null)
			{
				isCsvDataSource = sharedDataSource.ConnectionProperties.DataProvider == "CSV";
			}

			return isCsvDataSource;
		}

		public static void UpdateChildSources(string oldName, string newName, IEnumerable<IDataSet> dataSets)
		{
			foreach (var childDataSet in dataSets)
			{
				// The match is case-insensitive, and SetSourceDataSetName leaves non-nested data
				// sets untouched, so only nested children are re-pointed.
				if (string.Equals(childDataSet.GetParentDataSetName(), oldName, StringComparison.InvariantCultureIgnoreCase))
				{
					childDataSet.SetSourceDataSetName(newName);
				}
			}
		}

		/// <summary>
		/// Yields in depth-first pre-order, each direct child followed by all its descendants;
		/// unlike FindParentDataSet, the parent name comparison here is ordinal and case-sensitive.
		/// </summary>
		public static IEnumerable<IDataSet> GetNestedDataSets(this IDataSet dataSet, IEnumerable<IDataSet> dataSetCollection)
		{
			if (dataSetCollection != null)
			{
				foreach (var ds in dataSetCollection)
				{
					if (string.Equals(ds.GetParentDataSetName(), dataSet.Name))
					{
						yield return ds;
						foreach (var childDataSource in ds.GetNestedDataSets(dataSetCollection))
						{
							yield return childDataSource;
						}
					}
				}
			}
		}

		public static IDataSet FindParentDataSet(this IDataSet dataSet, IEnumerable<IDataSet> collection)
		{
			if (collection == null || !dataSet.IsNested())
			{
				return null;
			}
			var parentName = dataSet.GetParentDataSetName();
			return collection.FirstOrDefault(ds => ds.Name.Equals(parentName, StringComparison.InvariantCultureIgnoreCase));
		}

		/// <summary>
		/// Follows parent links upward and returns the topmost data set reached, or the data set
		/// itself if its parent isn't found; visited data sets are compared by reference. Example:
		/// C's parent is B and B's parent is A, which isn't nested, so it returns A.
		/// </summary>
		public static IDataSet FindRootDataSet(this IDataSet dataSet, IEnumerable<IDataSet> collection)
		{
			if (collection == null || !dataSet.IsNested())
			{
				return null;
			}
			
			var processedNames = new List<IDataSet>() { dataSet };
			var parent = dataSet.FindParentDataSet(collection);
			while (parent != null)
			{
				if (processedNames.Any(ds => ds == parent))
				{
					return null; // circular reference error
				}
				dataSet = parent;
				parent = dataSet.FindParentDataSet(collection);
				processedNames.Add(dataSet);
			}

			return dataSet;
		}

		public static void CreateOrUpdateDataSetForDataSource(Report report, DataSource dataSource)
		{
			if (!IsCsvDataSource(report.Site, dataSource))
			{
				return;
			}

			// All changes to the report's DataSets property happen inside this ComponentUpdate
			// scope, which is disposed when the block ends.
			using (new ComponentUpdate(report, TypeDescriptor.GetProperties(typeof(Report))["DataSets"]))
			{
				// Data sets are bound to the source by exact data source name.
				var dataSets = report.DataSets.Where(ds => ds.Query.DataSourceName == dataSource.Name).ToList();
				if (!dataSets.Any())
				{
					var defaultDataSet = new GrapeCity.ActiveReports.PageReportModel.DataSet
					{
						Name = GetCsvDataSetName(report, dataSource) ?? GetDefaultDataSetName(report),
						Query = { DataSourceName = dataSource.Name }
					};
					report.DataSets.Add(defaultDataSet);
					dataSets.Add(defaultDataSet);
				}

				// Fields are cleared first, so each call replaces existing fields with the current
				// schema rather than appending to them.
				foreach (var dataSet in dataSets)
				{
					dataSet.Fields.Clear();
					AddFieldsInDataSetFromSchema(report.Site, dataSet, dataSource);
				}
			}
		}

		internal static string GetCsvDataSetName(Report report, DataSource dataSource)
		{
			var csvCs = new CsvConnectionString(dataSource.ConnectionProperties.ConnectString);
			return GetCsvDataSetName(report, csvCs);
		}

		internal static string GetCsvDataSetNameFromFile(CsvConnectionString csvCs)
		{
			if (string.IsNullOrEmpty(csvCs?.Path))
			{
				return null;
			}

			var fileName = System.IO.Path.GetFileNameWithoutExtension(csvCs.Path);
			// Words split on spaces get upper-cased first letters and are joined; then '-' and '.'
			// become '_'. Example: "my sales-data.v2.csv" gives "my sales-data.v2", then
			// "MySales-data.v2", then "MySales_data_v2".
			var name = string.Join("", fileName.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(UppercaseFirst)).Replace('-', '_').Replace('.', '_');
			// An empty name, such as from a file name whose words are all spaces, is left empty
			// and gives null after filtering.
			if (name.Length > 0 && (char.IsDigit(name[0]) || name[0] == '_'))
			{
				name = string.Concat("ds", name);
			}
			// Any character other than a letter, digit or underscore is dropped after the prefix
			// check.
			name = new string(name.Where(cc => char.IsLetterOrDigit(cc) || cc == '_').ToArray());
			if (name == string.Empty || !ReportDesignHelpers.IsValidCLRIdentifier(name))
			{
				return null;
			}
			return name;
		}

		internal static string GetCsvDataSetName(Report report, CsvConnectionString csvCs)
		{
			if (string.IsNullOrEmpty(csvCs?.Path))
			{
				return null;
			}

			var name = GetCsvDataSetNameFromFile(csvCs);
			var newName = name;
			var index = 2;
			// Suffixes start at 2: if "Orders" is taken it tries "Orders2", then "Orders3", and so
			// on.
			while (DataSetExists(report, newName))
			{
				newName = $"{name}{index++}"; 
			}
			return newName;
		}

		private static string UppercaseFirst(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				return string.Empty;
			}
			return char.ToUpper(s[0]) + s.Substring(1);
		}

		public static string GetDefaultDataSetName(Report report)
		{
			// Counting starts at the current count plus one, so with two data sets it tries
			// "DataSet3" first and increments until DataSetExists finds no match.
			var index = report.DataSets.Count+1;
			string newName;

			do
			{
				newName = $"{DefaultDataSetNamePrefix}{index++}";
			} while (DataSetExists(report, newName));

			return newName;
		}



		private static bool DataSetExists(Report report, string name)
		{
			// Name matching here uses the current culture and ignores case.
			return report.DataSets.FirstOrDefault(ds => string.Equals(ds.Name, name, StringComparison.CurrentCultureIgnoreCase)) != null;
		}

		/// <summary>
		/// Only the parent data set name changes; the parent field name is read back and kept.
		/// </summary>
		private static void SetSourceDataSetName(this IDataSet dataSet, string dataSetName)
		{
			if (!dataSet.IsNested())
			{
				return;
			}
			var fieldName = dataSet.GetParentFieldName();
			dataSet.SetParentDataSet(dataSetName, fieldName);
		}

		internal static List<Field> GetFieldsFromSchema(IEnumerable<SchemaField> fields)
		{
			var result = new List<Field>();
			if (fields == null)
			{
				return result;
			}

			var fieldNames = new List<string>();
			foreach (var schemaField in fields)
			{
				// The "Field" fallback gets no suffix the first time. Example: two schema names
				// that fail the identifier check give "Field" and then "Field1". Each Field keeps
				// the original schema name as its data field.
				var name = GetUniqueValidName(fieldNames, schemaField.Name, DefaultFieldNamePrefix, false);
				fieldNames.Add(name);
				result.Add(new Field(name, schemaField.Name, ExpressionInfo.EmptyString));
			}

			return result;
		}

		/// <summary>
		/// Characters other than letters, digits and '_' become '_', and outer underscores are
		/// trimmed, so "Order Date" becomes "Order_Date". A result that fails the identifier check
		/// is replaced by baseName, which gets suffix 1 at once when useSuffixForInvalidName is
		/// true. Suffixes then increase until the name is free case-insensitively, e.g. "order
		/// date" against {"Order_Date"} gives "order_date1".
		/// </summary>
		public static string GetUniqueValidName(List<string> names, string name, string baseName = null, bool useSuffixForInvalidName = true)
		{
			var fieldName = ReplaceInvalidCharacters(name, '_').Trim('_');
			var needsBaseNameAsPrefix = !ReportDesignHelpers.IsValidCLRIdentifier(fieldName);
			if (needsBaseNameAsPrefix)
			{
				fieldName = baseName;
			}

			var validName = fieldName;
			var suffix = 1;
			if (needsBaseNameAsPrefix && useSuffixForInvalidName)
			{
				validName = fieldName + suffix;
				suffix++;
			}
			while(names.Any(by => string.Equals(by, validName, StringComparison.InvariantCultureIgnoreCase)))
			{
				validName = fieldName + suffix;
				suffix++;
			}

			return validName;
		}

		/// <summary>
		/// Only SchemaGroupField entries become child data sets, and only when some field in
		/// `fields` has that group's name as its DataField. The recursion goes into the group's own
		/// schema fields, using the fields just generated for the child.
		/// </summary>
		public static void CreateChildDataSets(DataSetCollection dataSetCollection, IDataSet parentDataSet, IEnumerable<SchemaField> schemaFields, List<Field> fields)
		{
			var names = dataSetCollection.Select(ds => ds.Name).ToList();
			var childFields = schemaFields.OfType<SchemaGroupField>();
			foreach (var childField in childFields)
			{
				var fieldPath = childField.Name;
				var parentFieldName = fields.FirstOrDefault(ci => ci.DataField == fieldPath)?.Name;
				if (parentFieldName != null)
				{
					// The name list is re-read here because the recursive call at the end of each
					// pass adds data sets to the collection.
					names = dataSetCollection.Select(ds => ds.Name).ToList();
					var dataSetName = GetUniqueNestedDataSetName(fieldPath, names);
					var childDataSet = CreateChildDataSet(parentDataSet, childField.Fields, parentFieldName, dataSetName);
					dataSetCollection.Add(childDataSet);
					names.Add(childDataSet.Name);
					CreateChildDataSets(dataSetCollection, childDataSet, childField.Fields, childDataSet.Fields.ToList());
				}
			}
		}

		private static string GetUniqueNestedDataSetName(string name, List<string> names)
		{
			return GetUniqueValidName(names, name, DefaultDataSetNamePrefix);
		}



		/// <summary>
		/// The child copies the parent's collation and sensitivity settings and is linked to the
		/// parent by name and parent field.
		/// </summary>
		private static IDataSet CreateChildDataSet(IDataSet parentDataSet, IEnumerable<SchemaField> fields, string parentFieldName, string name)
		{
			var dataSet = new GrapeCity.ActiveReports.PageReportModel.DataSet
			{
				Name = name,
				CaseSensitivity = parentDataSet.CaseSensitivity,
				Collation = parentDataSet.Collation,
				AccentSensitivity = parentDataSet.AccentSensitivity,
				KanatypeSensitivity = parentDataSet.KanatypeSensitivity,
				WidthSensitivity = parentDataSet.WidthSensitivity,
			};
			dataSet.SetParentDataSet(parentDataSet.Name, parentFieldName);
			var result = GetFieldsFromSchema(fields);

			dataSet.Fields.AddRange(result);
			return dataSet;

		}

		private static string ReplaceInvalidCharacters(string s, char replacement)
		{
			if (string.IsNullOrEmpty(s))
			{
				return string.Empty;
			}
			var sb = new StringBuilder();
			foreach (var c in s)
			{
				sb.Append(char.IsLetterOrDigit(c) || c == '_' ? c : replacement);
			}
			return sb.ToString();
		}
	}
}
