/*
 * Holds tabular data as column descriptions plus rows of values, turning a null column or row
 * sequence into an empty collection.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System.Linq;

namespace GrapeCity.ActiveReports.Extensibility.Data
{
    /// <summary>
    /// Class represents basic table class with columns and rows.
    /// </summary>
    public sealed class DataTable
    {
        public DataTable(IEnumerable<DataColumn> columns, IEnumerable<DataRow> rows)
        {
            Columns = (columns ?? Enumerable.Empty<DataColumn>()).ToItemCollection();
            // The row sequence is enumerated once into a list before wrapping, so a lazy source is
            // read here rather than on later access.
            Rows = (rows ?? Enumerable.Empty<DataRow>()).ToList().ToItemCollection();
        }

        public IItemCollection<DataColumn> Columns { get; private set; }

        public IItemCollection<DataRow> Rows { get; private set; }
    }

    public struct DataColumn
    {
        public readonly string Name;

        /// <summary>
        /// The data type is kept as text, not as a System.Type.
        /// </summary>
        public readonly string DataType;

        public DataColumn(string name, string dataType)
        {
            Name = name;
            DataType = dataType;
        }
    }

    public sealed class DataRow
    {
        public readonly object[] Values;

        public DataRow(object[] values)
        {
            if (values == null)
                throw new System.ArgumentNullException("values");

            // The caller's array is stored as is, not copied, so the caller's later changes show
            // through, and its length is not checked against any column count.
            this.Values = values;
        }
    }
}
