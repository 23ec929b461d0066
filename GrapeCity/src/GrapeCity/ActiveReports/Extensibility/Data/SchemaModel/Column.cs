using System.Diagnostics;

namespace GrapeCity.ActiveReports.Extensibility.Data.SchemaModel
{
    /// <summary>
    /// Provides information about table columns in a database schema.
    /// </summary>
    [DebuggerDisplay("{Name}, DataType={DataType}{IsPrimaryKey ? \", IsPrimaryKey\" : \"\",nq}")]
    public sealed class Column
    {
        /// <summary>
        /// Name and type are required and may not be null; an empty name is still accepted.
        /// </summary>
        public Column(string name, System.Type dataType, bool isPrimaryKey)
        {
            if (name == null)
                throw new System.ArgumentNullException("name");

            if (null == dataType)
                throw new System.ArgumentNullException("dataType");

            this.DataType = dataType;
            this.Name = name;
            this.IsPrimaryKey = isPrimaryKey;
        }

        /// <summary>
        /// Gets name of the column.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets data type of the column.
        /// </summary>
        public System.Type DataType { get; private set; }

        /// <summary>
        /// Gets a flag that shows whether this is primary key column or not.
        /// </summary>
        public bool IsPrimaryKey { get; private set; }
    }
}
