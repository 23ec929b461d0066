using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Expressions;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.Data
{
    /// <summary>
    /// Represents instance of a table with data.
    /// </summary>
    public sealed class DataTable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataTable" /> class.
        /// </summary>
        /// <param name="columns">Columns collection.</param>
        /// <param name="rows">Rows collection.</param>
        public DataTable(IEnumerable<DataColumn> columns, IEnumerable<DataRow> rows)
        {
            // A null argument gives an empty collection, so Columns and Rows are never null.
            this.Columns = (columns ?? Enumerable.Empty<DataColumn>()).ToItemCollection();
            // Rows are materialized with ToList first so the source is enumerated once and later
            // changes to it are not seen.
            this.Rows = (rows ?? Enumerable.Empty<DataRow>()).ToList().ToItemCollection();
        }
        
        /// <summary>
        /// Gets the columns collection.
        /// </summary>
        public IItemCollection<DataColumn> Columns
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets rows collection.
        /// </summary>
        public IItemCollection<DataRow> Rows
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Represents instance of a column.
    /// </summary>
    public struct DataColumn
    {
        /// <summary>
        /// Has a name of the column.
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// Has the type name of data in the column.
        /// </summary>
        public readonly string DataType;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataColumn" /> structure.
        /// </summary>
        /// <param name="name">A name of column.</param>
        /// <param name="dataType">A type name of data in the column.</param>
        public DataColumn(string name, string dataType)
        {
            this.Name = name;
            this.DataType = dataType;
        }
    }

    /// <summary>
    /// Represents an instance of a row of a table.
    /// </summary>
    public sealed class DataRow
    {
        /// <summary>
        /// Has values for the row.
        /// </summary>
        public readonly object[] Values;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataRow" /> class.
        /// </summary>
        /// <param name="values">Values for the row.</param>
        /// <exception cref="System.ArgumentNullException">Is thrown when <paramref name="values"/> is null.</exception>
        public DataRow(object[] values)
        {
            // Only the array is checked; its elements may be null.
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            this.Values = values;
        }
    }
}
