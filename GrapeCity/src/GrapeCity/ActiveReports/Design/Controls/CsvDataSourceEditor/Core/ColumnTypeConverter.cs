/*
 * Converts between CLR types and the CSV provider's column types, and builds DataColumn and Column
 * objects from column names. ConvertType and ConvertToSystemType mostly invert each other: the
 * seven matched types and string round-trip, while any other type maps to String and comes back as
 * string. Both DataColumn builders pass the name through FormatDataColumnName, so the column name
 * loses its commas while the caption keeps the original text. ConvertToCsvColumn hands the type
 * mapping to the supplied core instead of calling ConvertType here.
 */
using System;
using System.Data;
using GrapeCity.BI.Data.DataProviders.Csv;

namespace GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core
{
    /// <summary>
    /// Maps CLR types to the column types the data source knows; any unlisted type becomes String.
    /// </summary>
    internal static class ColumnTypeConverter
    {
        /// <summary>
        /// Types are matched by exact equality, so a nullable such as int?, a type such as short,
        /// or a null type falls through to String.
        /// </summary>
        internal static CsvConnectionString.ColumnType ConvertType(Type type)
        {
            if (type == typeof(bool)) {
                return CsvConnectionString.ColumnType.Boolean;
            }

            if (type == typeof(DateTime)) {
                return CsvConnectionString.ColumnType.DateTime;
            }

            if (type == typeof(float)) {
                return CsvConnectionString.ColumnType.Float;
            }

            if (type == typeof(int)) {
                return CsvConnectionString.ColumnType.Integer;
            }

            if (type == typeof(long)) {
                return CsvConnectionString.ColumnType.Long;
            }

            if (type == typeof(decimal)) {
                return CsvConnectionString.ColumnType.Decimal;
            }

            if (type == typeof(double)) {
                return CsvConnectionString.ColumnType.Double;
            }

            return CsvConnectionString.ColumnType.String;
        }

        /// <summary>
        /// Reverse mapping; an enum value outside the listed cases throws.
        /// </summary>
        internal static Type ConvertToSystemType(this CsvConnectionString.ColumnType type)
        {
            switch (type) {
                case CsvConnectionString.ColumnType.String:
                    return typeof(string);
                case CsvConnectionString.ColumnType.Integer:
                    return typeof(int);
                case CsvConnectionString.ColumnType.Long:
                    return typeof(long);
                case CsvConnectionString.ColumnType.DateTime:
                    return typeof(DateTime);
                case CsvConnectionString.ColumnType.Decimal:
                    return typeof(decimal);
                case CsvConnectionString.ColumnType.Float:
                    return typeof(float);
                case CsvConnectionString.ColumnType.Double:
                    return typeof(double);
                case CsvConnectionString.ColumnType.Boolean:
                    return typeof(bool);
            }

            throw new ArgumentException("type");
        }

        internal static DataColumn ConvertToDataColumn(this string name)
        {
            // For example, the name "a,b" yields a column named "ab" with the caption "a,b".
            return new DataColumn(FormatDataColumnName(name)) { Caption = name };
        }

        internal static DataColumn ConvertToDataColumn(this CsvConnectionString.Column column)
        {
            // The column's Type is not carried over, so the DataColumn keeps the default string
            // data type.
            return new DataColumn(FormatDataColumnName(column.Name)) { Caption = column.Name };
        }

        /// <summary>
        /// Commas are removed from DataColumn names, matching the preview table; a null name gives
        /// an empty string.
        /// </summary>
        internal static string FormatDataColumnName(string name)
        {
            return name != null ? name.Replace(",", string.Empty) : string.Empty;
        }

        internal static CsvConnectionString.Column ConvertToCsvColumn(this string name, Type type, ICsvCore core)
        {
            // The name is kept as given, commas included, because only DataColumn names are
            // stripped; the resulting type depends on the core's own mapping.
            return new CsvConnectionString.Column { Name = name, Type = core.ConvertType(type) };
        }
    }
}
