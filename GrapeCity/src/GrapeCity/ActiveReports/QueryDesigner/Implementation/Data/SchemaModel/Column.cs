using System;
using System.Diagnostics;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel
{
    /// <summary>
    /// Represents a column of a <see cref="Table"/>.
    /// </summary>
    [DebuggerDisplay("{Name}, DataType={DataType}{IsPrimaryKey ? \", IsPrimaryKey\" : \"\",nq}")]
    public sealed class Column
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Column"/> class.
        /// </summary>
        /// <param name="name">Name of a column.</param>
        /// <param name="dataType">Type of data stored in the column.</param>
        /// <param name="isPrimaryKey">A value indicating whether the column is primary key of a table.</param>
        public Column(string name, Type dataType, bool isPrimaryKey)
        {
            // Both name and type are required; the name may still be empty.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (dataType == null)
            {
                throw new ArgumentNullException("dataType");
            }

            this.DataType = dataType;
            this.Name = name;
            // The primary-key flag is fixed at construction, as all properties have private
            // setters.
            this.IsPrimaryKey = isPrimaryKey;
        }

        /// <summary>
        /// Gets the name of a column.
        /// </summary>
        public string Name { get; private set; }        
        
        /// <summary>
        /// Gets the type of data stored in a column.
        /// </summary>
        public Type DataType { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this column is a primary key.
        /// </summary>
        public bool IsPrimaryKey { get; private set; }
    }
}
