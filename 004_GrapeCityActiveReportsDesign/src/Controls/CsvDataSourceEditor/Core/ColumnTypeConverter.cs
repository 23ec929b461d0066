/*
 * Maps column types between .NET types and the CSV provider's ColumnType values, and builds
 * DataColumn and Column objects for the CSV editor. ConvertType and ConvertToSystemType are
 * inverses for the seven types they both list: bool, DateTime, float, int, long, decimal and
 * double. Any other .NET type falls to String and comes back as string. DataColumn names pass
 * through FormatDataColumnName, while the raw text is kept as the caption.
 */
using System;
using System.Data;
using GrapeCity.BI.Data.DataProviders.Csv;

namespace GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core
{
    internal static class ColumnTypeConverter
    {
        /// <summary>
        /// Convert .NET data type to CsvConnectionString.ColumnType (OleDb) data type
        /// </summary>
        /// <param name="dataType">.NET data type</param>
        /// <returns>CsvConnectionString.ColumnType (OleDb) data type</returns>
        internal static CsvConnectionString.ColumnType ConvertType(Type dataType)
        {
            // Types are checked by exact Type equality, so nullable forms such as int? and a null
            // argument fall through to String.
            if (dataType == typeof(bool))
                return CsvConnectionString.ColumnType.Bit;
            if (dataType == typeof(DateTime))
                return CsvConnectionString.ColumnType.DateTime;
            if (dataType == typeof(float))
                return CsvConnectionString.ColumnType.Float;
            if (dataType == typeof(int))
                return CsvConnectionString.ColumnType.Int;
            if (dataType == typeof(long))
                return CsvConnectionString.ColumnType.BigInt;
            if (dataType == typeof(decimal))
                return CsvConnectionString.ColumnType.Currency;
            if (dataType == typeof(double))
                return CsvConnectionString.ColumnType.Real;
            return CsvConnectionString.ColumnType.String;
        }

        /// <summary>
        /// Convert CsvConnectionString.ColumnType (OleDb) to .NET data type
        /// </summary>
        /// <param name="type">CsvConnectionString.ColumnType data</param>
        /// <returns>.NET data type</returns>
        internal static Type ConvertToSystemType(CsvConnectionString.ColumnType type)
        {
            switch (type)
            {
                case CsvConnectionString.ColumnType.String:
                    return typeof(string);
                case CsvConnectionString.ColumnType.Int:
                    return typeof(int);
                case CsvConnectionString.ColumnType.BigInt:
                    return typeof(long);
                case CsvConnectionString.ColumnType.DateTime:
                    return typeof(DateTime);
                case CsvConnectionString.ColumnType.Currency:
                    return typeof(decimal);
                case CsvConnectionString.ColumnType.Float:
                    return typeof(float);
                case CsvConnectionString.ColumnType.Real:
                    return typeof(double);
                case CsvConnectionString.ColumnType.Bit:
                    return typeof(bool);
            }
            // Reached only by a value outside the eight cases, such as an undefined number cast to
            // the enum.
            throw new ArgumentException("type");
        }

        internal static DataColumn ConvertToDataColumn(string valueColumn)
        {
            // Caption keeps the untouched text for display, while the column name is the
            // comma-free form; for a null argument the name becomes empty and the caption null.
            return new DataColumn(FormatDataColumnName(valueColumn)) { Caption = valueColumn };
        }

        internal static DataColumn ConvertToDataColumn(CsvConnectionString.Column column)
        {
            return new DataColumn(FormatDataColumnName(column.Name)) { Caption = column.Name };
        }

        internal static string FormatDataColumnName(string name)
        {
            if (name == null)
                return string.Empty;
            // Removes every comma, so "Price, USD" becomes "Price USD"; no other character is
            // changed.
            return name.Replace(",", "");
        }

        internal static CsvConnectionString.Column ConvertToCsvColumn(string valueColumn, Type columnType, ICsvCore csvCore)
        {
            // The name is stored as given, commas included; the type comes from the passed
            // ICsvCore, whose CsvCoreImplementation form delegates back to ConvertType above.
            return new CsvConnectionString.Column() { Name = valueColumn, Type = csvCore.ConvertType(columnType) };
        }
    }
}
