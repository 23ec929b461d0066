/*
 * Supplies the CSV editor's helpers that don't involve the UI: a resource provider for finding and
 * opening data files, column type conversion, names for unnamed columns, and localization of
 * default column names when a file has no headers. GenerateColumnNames keeps each non-empty name
 * and fills each empty one with the default base name plus a counter, through GenerateColumnName,
 * skipping any name already taken. The settings view model uses the preview limits and the
 * default-name pattern declared here when it builds its preview table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core
{
    internal sealed class CsvCoreImplementation : ICsvCore
    {
        /// <summary>
        /// Upper bounds for the preview table: at most 500 columns and 20 data rows are read from
        /// the file.
        /// </summary>
        internal const int MaxPreviewColCount = 500;
        internal const int MaxPreviewRowCount = 20;
        internal const string DefaultColumnName = "Column";
        /// <summary>
        /// Matches names such as Column7 in any letter case; LocalizeDefaultColumnName uses it to
        /// recognise default-style names.
        /// </summary>
        internal static readonly Regex DefaultColumnNameRegex = new Regex("^Column\\d+$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public CsvCoreImplementation(ResourceLocator resourceLocator)
        {
            // A null locator falls back to a DefaultResourceLocator, so the provider always has a
            // locator to try first.
            ResourceProvider = resourceLocator != null
                                   ? new CsvFileResourceProvider(resourceLocator)
                                   : new CsvFileResourceProvider(new DefaultResourceLocator());
        }


        public ICsvResourceProvider ResourceProvider { get; set; }

        public CsvConnectionString.ColumnType ConvertType(Type type)
        {
            return ColumnTypeConverter.ConvertType(type);
        }

        public IEnumerable<string> GenerateColumnNames(string defaultColumnName, string[] rawColumnNames)
        {
            // All slots start null, and a null rawColumnNames throws on Length. Non-empty names
            // are collected first so that every generated name can avoid them.
            var generatedNames = new string[rawColumnNames.Length];
            var notEmptyColumns = new HashSet<string>();
            var emptyColumnIndices = new HashSet<int>();

            for (int i = 0; i < generatedNames.Length; i++) {
                if (!string.IsNullOrEmpty(generatedNames[i])) {
                    continue;
                }

                // for empty header we generate column name
                bool sourceNamesContainsThisColumnName = rawColumnNames.Length > i;
                var columnName = sourceNamesContainsThisColumnName ? rawColumnNames[i] : string.Empty;

                if (!string.IsNullOrEmpty(columnName)) {
                    generatedNames[i] = columnName;
                    // Duplicate non-empty names are kept as they are; the set only records them as
                    // taken.
                    notEmptyColumns.Add(columnName);
                }
                else {
                    emptyColumnIndices.Add(i);
                }
            }

            // Holds, per base name, the last counter issued, so successive empty columns keep
            // counting instead of restarting. Example with default Column and raw names Id, empty,
            // Column1, empty: the first generated name tries Column1, finds it taken, and takes
            // Column2; the other empty slot then gets Column3.
            var generationDictionary = new Dictionary<string, int>();

            foreach (var emptyColumnIndex in emptyColumnIndices) {
                var baseName = rawColumnNames.Length > emptyColumnIndex ? rawColumnNames[emptyColumnIndex] : string.Empty;
                var generatedName = GenerateColumnName(string.IsNullOrEmpty(baseName) ? defaultColumnName : baseName, notEmptyColumns, generationDictionary);
                generatedNames[emptyColumnIndex] = generatedName;
                // Recorded so later candidates also treat it as taken.
                notEmptyColumns.Add(generatedName);
            }

            return generatedNames;
        }

        static string GenerateColumnName(string baseName, HashSet<string> notEmptyColumns, Dictionary<string, int> generationDictionary)
        {
            // Resumes after the last number issued for this base name; candidates are the base
            // name followed by the next number, starting at 1.
            var k = generationDictionary.ContainsKey(baseName) ? generationDictionary[baseName] : 0;
            string result;
            while (true) {
                result = baseName + ++k;
                if (!notEmptyColumns.Contains(result)) {
                    break;
                }
            }
            generationDictionary[baseName] = k;
            return result;
        }

        public string LocalizeDefaultColumnName(string input, CsvConnectionString source, int previewColumnCount, int currentColumnCount)
        {
            string defaultColumnName = CommonResources.CsvColumnDefaultName;
            // When the localized default is the plain English name, there is nothing to replace.
            if (defaultColumnName == DefaultColumnName) {
                return input;
            }

            if (!source.HasHeaders) {
                // Renames only for files without headers, only names of the form Column followed
                // by digits, and only while the column list holds fewer entries than the previous
                // preview had columns. Example with a localized default of Col: Column3 becomes
                // Col3.
                if (currentColumnCount < previewColumnCount && DefaultColumnNameRegex.IsMatch(input)) {
                    input = input.Replace(DefaultColumnName, defaultColumnName);
                }
            }
            return input;
        }
    }
}
