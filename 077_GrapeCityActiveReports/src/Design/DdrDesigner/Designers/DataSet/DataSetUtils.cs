/*
 * Supports the report designer's data sets. It builds field lists from a data source schema,
 * giving every field a unique valid name. It creates or refreshes the data sets that read a CSV
 * data source, and picks unused names for new data sets. It also walks and renames parent–child
 * links between nested data sets. CreateOrUpdateDataSetForDataSource uses IsCsvDataSource, the
 * naming helpers and AddFieldsInDataSetFromSchema, which relies on GetFieldsFromSchema.
 * CreateChildDataSets recurses down the schema and adds one nested data set for each schema field
 * that carries its own fields.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Text;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Controls.SchemaTreeView;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Rdl.Model;
    using GrapeCity.BI.Data.DataProviders.Csv;
    using GrapeCity.Enterprise.Data.Expressions;

    internal static class DataSetUtils
    {
        public const string DefaultDataSetNamePrefix = "DataSet";
        public const string DefaultFieldNamePrefix = "Field";

        /// <summary>
        /// Asks IDataSourceService for the schema and appends one field per schema field. If the
        /// service is not registered it returns with no change, and a null schema adds nothing.
        /// Existing fields are kept, so a caller that refreshes must clear them first, as
        /// CreateOrUpdateDataSetForDataSource does.
        /// </summary>
        public static void AddFieldsInDataSetFromSchema(IServiceProvider serviceProvider, IDataSet dataSet, DataSource dataSource)
        {
            if (!(serviceProvider.GetService(typeof(IDataSourceService)) is IDataSourceService dataService))
                return;

            var schema = dataService.GetSchema(dataSource, dataSet, default(Credentials2));

            foreach (Field field in GetFieldsFromSchema(schema?.Fields))
                dataSet.Fields.Add(field);
        }

        /// <summary>
        /// A source counts as CSV when its provider is "CSV". When it references a shared data
        /// source that loads, the shared source's provider decides instead. When that load returns
        /// null, the local provider value stands.
        /// </summary>
        public static bool IsCsvDataSource(IServiceProvider serviceProvider, DataSource dataSource)
        {
            if (dataSource == null)
            {
                return false;
            }
        
            var isCvs = dataSource.ConnectionProperties.DataProvider == "CSV";
            if (String.IsNullOrEmpty(dataSource.DataSourceReference))
            {
                return isCvs;
            }
        
            var sharedDataSource = ReportExplorer2.LoadSharedDataSource(serviceProvider, dataSource.DataSourceReference, out _);
        
            if (sharedDataSource != null)
            {
                isCvs = sharedDataSource.ConnectionProperties.DataProvider == "CSV";
            }
        
            return isCvs;
        }

        /// <summary>
        /// Every data set whose parent name matches prevName, ignoring case, is pointed at newName.
        /// Its parent field name is kept.
        /// </summary>
        public static void UpdateChildSources(string prevName, string newName, IEnumerable<IDataSet> dataSets)
        {
            foreach (IDataSet ds in dataSets)
            {
                if (!string.Equals(ds.GetParentDataSetName(), prevName, StringComparison.InvariantCultureIgnoreCase))
                    continue;
                ds.SetSourceDataSetName(newName);
            }
        }

        /// <summary>
        /// Yields descendants depth-first: each direct child comes right before its own
        /// descendants. Unlike the other lookups here, the parent name comparison is
        /// case-sensitive.
        /// </summary>
        public static IEnumerable<IDataSet> GetNestedDataSets(this IDataSet dataSet, IEnumerable<IDataSet> dataSetCollection)
        {
            if (dataSetCollection == null) yield break;

            foreach (IDataSet ds in dataSetCollection)
            {
                if (!string.Equals(ds.GetParentDataSetName(), dataSet.Name))
                    continue;

                yield return ds;
                foreach (var child in GetNestedDataSets(ds, dataSetCollection))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Returns null for a null collection or a data set that is not nested. Otherwise it
        /// returns the first data set whose name matches the parent name, ignoring case.
        /// </summary>
        public static IDataSet FindParentDataSet(this IDataSet dataSet, IEnumerable<IDataSet> dataSetCollection)
        {
            if (dataSetCollection == null || !dataSet.IsNested())
                return null;

            string parentName = dataSet.GetParentDataSetName();
            return dataSetCollection.FirstOrDefault(c => c.Name.Equals(parentName, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Climbs parent links to the topmost ancestor. For example, if C's parent is B and B's
        /// parent is A, which is not nested, the result is A. If a parent is already in the visited
        /// list, as when B's parent is C, the result is null. If the first parent name matches
        /// nothing, ds itself is returned.
        /// </summary>
        public static IDataSet FindRootDataSet(this IDataSet ds, IEnumerable<IDataSet> dataSetCollection)
        {
            if (dataSetCollection == null || !ds.IsNested())
                return null;

            List<IDataSet> nestedDataSetCollection = new List<IDataSet> { ds };
            IDataSet parent = ds.FindParentDataSet(dataSetCollection);
            while (parent != null)
            {
                if (nestedDataSetCollection.Any(c => c == parent))
                    return null;

                ds = parent;
                parent = ds.FindParentDataSet(dataSetCollection);
                nestedDataSetCollection.Add(ds);
            }

            return ds;
        }

        /// <summary>
        /// Does nothing unless the source is CSV. All changes happen inside a ComponentUpdate scope
        /// for the report's DataSets property.
        /// </summary>
        public static void CreateOrUpdateDataSetForDataSource(Report report, DataSource dataSource)
        {
            if (!IsCsvDataSource(report.Site, dataSource))
                return;
            using (new ComponentUpdate(report, TypeDescriptor.GetProperties(typeof(Report))["DataSets"]))
            {
                var dataSets = report.DataSets.Where(c => c.Query.DataSourceName == dataSource.Name).ToList();
                // With no data set querying this source, one is created and named from the CSV
                // file. If that gives null, the default DataSetN name is used.
                if (!dataSets.Any())
                {
                    var dataSet = new DataSet
                    {
                        Name = GetCsvDataSetName(report, dataSource) ?? GetDefaultDataSetName(report),
                        Query = {DataSourceName = dataSource.Name}
                    };
                    report.DataSets.Add(dataSet);
                    dataSets.Add(dataSet);
                }

                // Every data set bound to the source has its fields cleared and rebuilt, so its
                // fields match the current schema.
                foreach (IDataSet dataSet in dataSets)
                {
                    dataSet.Fields.Clear();
                    AddFieldsInDataSetFromSchema(report.Site, dataSet, dataSource);
                }
            }
        }


        internal static string GetCsvDataSetName(Report report, DataSource dataSource)
        {
            var connProps = new CsvConnectionString(dataSource.ConnectionProperties.ConnectString);
            return GetCsvDataSetName(report, connProps);
        }

        /// <summary>
        /// Example: path "data/my sales-2020.csv" gives "my sales-2020", then "My" + "Sales-2020",
        /// then "MySales_2020". "2020 data" becomes "2020Data" and then "ds2020Data". The result is
        /// null if nothing valid remains.
        /// </summary>
        internal static string GetCsvDataSetNameFromFile(CsvConnectionString connProps)
        {
            if (string.IsNullOrEmpty(connProps?.Path))
                return null;

            var name = Path.GetFileNameWithoutExtension(connProps.Path);
            // Converting to a valid name: first letters are uppercase, then the characters '-' and '.' are replaced with '_'
            name = string.Join("", name.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries)
                .Select(UppercaseFirst))
                .Replace('-', '_')
                .Replace('.', '_');
            if (name.Length > 0 && (char.IsDigit(name[0]) || name[0] == '_'))
                name = "ds" + name;
            // Removing invalid chars
            name = new string(name.Where(c => char.IsLetterOrDigit(c) || c == '_').ToArray());
            if (name == string.Empty || !DesignerHelpers.IsValidCLRIdentifier(name))
                return null;
            return name;
        }

        /// <summary>
        /// Adds a numeric suffix starting at 2 until the name is unused. If "Sales" is taken it
        /// tries "Sales2", then "Sales3".
        /// </summary>
        internal static string GetCsvDataSetName(Report report, CsvConnectionString connProps)
        {
            if (string.IsNullOrEmpty(connProps?.Path))
                return null;

            var name = GetCsvDataSetNameFromFile(connProps);
            string resName = name;
            int n = 2;
            while (DataSetExists(report, resName))
            {
                resName = name + (n++);
            }
            return resName;
        }

        /// <summary>
        /// Only the first character changes. The rest of the string stays as it is.
        /// </summary>
        private static string UppercaseFirst(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }

            return char.ToUpper(s[0]) + s.Substring(1);
        }

        /// <summary>
        /// Starts counting at the current count plus one. With two data sets it tries "DataSet3",
        /// then "DataSet4" if that is taken.
        /// </summary>
        public static string GetDefaultDataSetName(Report report)
        {
            int ind = report.DataSets.Count + 1;
            string name;
            do
            {
                name = DefaultDataSetNamePrefix + ind++;
            } while (DataSetExists(report, name));

            return name;
        }

        /// <summary>
        /// Matches with current-culture case-insensitive comparison, while the other name checks
        /// here use invariant culture.
        /// </summary>
        private static bool DataSetExists(Report report, string name)
        {
            return report.DataSets.FirstOrDefault(c => String.Equals(c.Name, name, StringComparison.CurrentCultureIgnoreCase)) != null;
        }

        /// <summary>
        /// Non-nested data sets are skipped. For nested ones only the parent data set name changes,
        /// and the existing parent field is reused.
        /// </summary>
        private static void SetSourceDataSetName(this IDataSet child, string name)
        {
            if (!child.IsNested())
                return;

            var parentField = child.GetParentFieldName();
            child.SetParentDataSet(name, parentField);
        }

        /// <summary>
        /// Makes one Field per schema field, in order. Its name is valid and unique, ignoring case,
        /// among the names made so far. Its DataField is the raw schema name and its value is an
        /// empty expression. A null input gives an empty list.
        /// </summary>
        internal static List<Field> GetFieldsFromSchema(IEnumerable<ISchemaField> schemaFields)
        {
            var fields = new List<Field>();
            if (schemaFields == null)
                return fields;

            var dataFields = new List<string>();
            foreach (ISchemaField schemaField in schemaFields)
            {
                // Make sure the schema field has good and unique name
                string fieldName = GetValidFieldName(schemaField, dataFields);
                dataFields.Add(fieldName);
                fields.Add(new Field(fieldName, schemaField.Name, ExpressionInfo.EmptyString));
            }

            return fields;
        }

        /// <summary>
        /// Passes false for alwaysAddNumberSuffix, so a fallback "Field" name gets a number only
        /// when "Field" is already taken.
        /// </summary>
        internal static string GetValidFieldName(ISchemaField schemaField, List<string> listOfExistingNames)
        {
            return GetUniqueValidName(listOfExistingNames, schemaField.Name, DefaultFieldNamePrefix, false);
        }

        /// <summary>
        /// Turns each character that is not a letter, digit or '_' into '_' and trims underscores
        /// from both ends. If the result is not a valid CLR identifier, the prefix is used instead.
        /// Example: "order-id" with "order_id" taken becomes "order_id1". "1st" with no suffix
        /// forced becomes "Field", or "Field1" if "Field" exists.
        /// </summary>
        public static string GetUniqueValidName(List<string> existingNames, string pattern, string newNamePrefix = null, bool alwaysAddNumberSuffix = true)
        {
            string name = ReplaceInvalidCharacters(pattern, '_').Trim('_');
            bool hasNewName = !DesignerHelpers.IsValidCLRIdentifier(name);
            if (hasNewName)
            {
                name = newNamePrefix;
            }
            string dataSetName = name;
            int num = 1;

            // When the prefix replaced an invalid name and a suffix is required, the first try is
            // prefix + "1", for example "DataSet1".
            if (alwaysAddNumberSuffix && hasNewName)
            {
                dataSetName = name + num;
            }

            while (existingNames.Any(e => string.Equals(e, dataSetName, StringComparison.InvariantCultureIgnoreCase)))
            {
                dataSetName = name + num;
                ++num;
            }
            return dataSetName;
        }

        /// <summary>
        /// For each schema field that has its own fields, it finds the parent field whose DataField
        /// equals the schema field's name, and skips it if there is none. It then adds a nested
        /// data set and recurses with that data set's fields, so deeper levels become
        /// grandchildren.
        /// </summary>
        public static void CreateChildDataSets(DataSetCollection dataSets, IDataSet parentDataSet, IEnumerable<ISchemaField> schemaFields, List<Field> fields)
        {
            var dataSetNames = dataSets.Select(h => h.Name).ToList();
            foreach (var schemaField in schemaFields.OfType<ISchemaFieldsSource>())
            {
                var fieldPath = ((ISchemaField)schemaField).Name;
                var field = fields.FirstOrDefault(l => l.DataField == fieldPath);
                if (field?.Name == null)
                    continue;
                // Names are read again from the collection because recursive calls in earlier
                // passes added data sets.
                dataSetNames = dataSets.Select(h => h.Name).ToList();
                var dataSetName = GetUniqueNestedDataSetName(fieldPath, dataSetNames);
                var newDataSet = CreateChildDataSet(parentDataSet, schemaField.Fields, field.Name, dataSetName);
                dataSets.Add(newDataSet);
                dataSetNames.Add(newDataSet.Name);
                CreateChildDataSets(dataSets, newDataSet, schemaField.Fields, newDataSet.Fields.ToList());
            }
        }

        private static string GetUniqueNestedDataSetName(string pattern, List<string> dataSetNames)
        {
            return GetUniqueValidName(dataSetNames, pattern, DefaultDataSetNamePrefix);
        }

        /// <summary>
        /// The child copies the parent's collation and sensitivity settings, so its comparisons
        /// match the parent's. It is linked through the parent's name plus the parent field name.
        /// </summary>
        private static IDataSet CreateChildDataSet(IDataSet parentDataSet, IEnumerable<ISchemaField> schemaFields, string parentField, string newName)
        {
            var newDataSet = new DataSet
            {
                Name = newName,
                CaseSensitivity = parentDataSet.CaseSensitivity,
                Collation = parentDataSet.Collation,
                AccentSensitivity = parentDataSet.AccentSensitivity,
                KanatypeSensitivity = parentDataSet.KanatypeSensitivity,
                WidthSensitivity = parentDataSet.WidthSensitivity,
            };
            newDataSet.SetParentDataSet(parentDataSet.Name, parentField);

            var fields = GetFieldsFromSchema(schemaFields);

            newDataSet.Fields.AddRange(fields);
            return newDataSet;
        }

        /// <summary>
        /// Example: "a b.c" becomes "a_b_c". Null or empty input gives an empty string.
        /// </summary>
        private static string ReplaceInvalidCharacters(string pattern, char replaceInvalidCharacter)
        {
            if (string.IsNullOrEmpty(pattern))
                return string.Empty;

            var newPattern = new StringBuilder();
            foreach (char c in pattern)
                newPattern.Append(char.IsLetterOrDigit(c) || c == '_' ? c : replaceInvalidCharacter);

            return newPattern.ToString();
        }
    }
}
