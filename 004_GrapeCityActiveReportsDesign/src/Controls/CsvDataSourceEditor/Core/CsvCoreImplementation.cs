using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.BI.Data.DataProviders.Csv;

namespace GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core
{
    /// <summary>
    /// Represent base functional wrapper to work with csv files
    /// </summary>
    internal sealed class CsvCoreImplementation : ICsvCore
    {
        #region Constants

        /// <summary>
        /// Represents max column count in csv preview data table
        /// </summary>
        internal const int MaxPreviewColCount = 500;

        /// <summary>
        /// Represents max row count in csv preview data table
        /// </summary>
        internal const int MaxPreviewRowCount = 20;

        /// <summary>
        /// Represents default column name
        /// </summary>
        internal const string DefaultColumnName = "Column";
        /// <summary>
        /// Matches the default name followed only by digits, ignoring case, e.g. "Column12" or
        /// "column3", but not "Column" or "Column1a".
        /// </summary>
        internal static readonly Regex DefaultColumnNameRegex = new Regex($@"^{ DefaultColumnName }\d+$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes new instance of CsvCoreImplementation
        /// </summary>
        public CsvCoreImplementation(ResourceLocator resourceLocator)
        {
            ResourceProvider = resourceLocator != null ? new CsvFileResourceProvider(resourceLocator) : new CsvFileResourceProvider(new DefaultResourceLocator());
        }

        #endregion

        #region ICsvCore implementation

        public ICsvResourceProvider ResourceProvider { get; set; }

        /// <summary>
        /// Convert .NET data type to CsvConnectionString.ColumnType (OleDb) data type
        /// </summary>
        /// <param name="dataType">.NET data type</param>
        /// <returns>CsvConnectionString.ColumnType (OleDb) data type</returns>
        public CsvConnectionString.ColumnType ConvertType(Type dataType)
        {
            return ColumnTypeConverter.ConvertType(dataType);
        }

        /// <summary>
        /// Generates column names.
        /// </summary>
        /// <param name="defaultColumnName">Default column name to be used for generating column names</param>
        /// <param name="headerColNames">Column names from file</param>
        /// <returns>List of generated column names</returns>
        public IEnumerable<string> GenerateColumnNames(string defaultColumnName, string[] headerColNames)
        {
            // Every slot is filled from the header array, since both arrays have the same length;
            // the nameless branch below is reached only if that ever changes.
            var previewColNames = new string[headerColNames.Length];
            var columnHistory = new HashSet<string>();
            var namelessColIndexes = new HashSet<int>();

            for (int i = 0; i < previewColNames.Length; i++)
            {
                // Freshly allocated slots are always null, so this check holds for every index on
                // the first pass.
                if (string.IsNullOrEmpty(previewColNames[i]))
                {
                    string headerColName;
                    bool isNamelessColumnIndex = false;
                    if (headerColNames.Length > i)
                        headerColName = headerColNames[i];
                    else
                    {
                        headerColName = string.Empty;
                        isNamelessColumnIndex = true;
                    }

                    if (isNamelessColumnIndex == false)
                    {
                        // To distinct duplicate names of existing columns with generated ones, so add existing names into special collection
                        previewColNames[i] = headerColName;
                        columnHistory.Add(headerColName);
                    }
                    else
                    {
                        namelessColIndexes.Add(i);
                    }
                }
            }

            // This collection is used for keeping last generated index of column with specific name
            var generatedColumnHistory = new Dictionary<string, int>();

            // Form column name for nameless columns
            foreach (int colNamelessIndex in namelessColIndexes)
            {
                // The header is used as the template when present; otherwise the default name is
                // the base, e.g. "Column" gives "Column1", "Column2".
                string headerColName = (headerColNames.Length > colNamelessIndex) ? headerColNames[colNamelessIndex] : string.Empty;
                string colName = GenerateColumnName((string.IsNullOrEmpty(headerColName) ? defaultColumnName : headerColName), columnHistory, generatedColumnHistory);
                previewColNames[colNamelessIndex] = colName;

                // Keep generated column name in the history
                columnHistory.Add(colName);
            }

            return previewColNames;
        }

        /// <summary>
        /// The history remembers the last suffix per template so the search resumes there; with
        /// "Column1" and "Column2" taken, the first call yields "Column3" and the next starts from
        /// 3.
        /// </summary>
        private static string GenerateColumnName(string template, HashSet<string> existingNames, Dictionary<string, int> history)
        {
            int generatedSuffix = history.ContainsKey(template) ? history[template] : 0;
            string name;
            // The suffix is pre-incremented, so numbering starts at 1, never 0.
            while (existingNames.Contains((name = template + (++generatedSuffix))))
            {
            }
            history[template] = generatedSuffix;
            return name;
        }

        /// <summary>
        /// Localize default name of column
        /// For example locale of AR is "ja-JP" and ResourceManager resolved resource  is "en-Us"
        /// While column name generation it takes localized name and generates "Column1"
        /// When control loads data it takes first column with no headers and assigns "column1" name
        /// AR is not able to find appropriate field
        /// We localize here column name for AR to see field name exactly as 
        /// hardcoded example is Column1, while loclized is CSV_Column_DefaultName1 
        /// we replace CSV_Column_DefaultName with Column
        /// </summary>
        /// <param name="columnName">localized column name to change, example CSV_Column_DefaultName1</param>
        /// <param name="connectionString">connection string</param>
        /// <param name="countColumnsPreviewtable">preview table columns count</param>
        /// <param name="countColumnsBindingSource">report columns count</param>
        /// <returns>localized column name</returns>
        public string LocalizeDefaultColumnName(string columnName, CsvConnectionString connectionString, int countColumnsPreviewtable, int countColumnsBindingSource)
        {
            // When the resource already equals the default name, nothing is replaced and the name
            // is returned unchanged.
            var localizedName = CommonResources.CsvColumnDefaultName;
            if (localizedName == DefaultColumnName)
                return columnName;
            // Only files without a header row get generated default names, so names from headers
            // are never rewritten.
            if (!connectionString.HasHeaders)
            {
                // bidings exist
                if (countColumnsBindingSource < countColumnsPreviewtable && DefaultColumnNameRegex.IsMatch(columnName))
                {
                    // Replace is case-sensitive although the pattern check is not, so "column1"
                    // passes the check but keeps its text.
                    columnName = columnName.Replace(DefaultColumnName, localizedName);
                }
            }

            return columnName;
        }

        #endregion
    }
}
