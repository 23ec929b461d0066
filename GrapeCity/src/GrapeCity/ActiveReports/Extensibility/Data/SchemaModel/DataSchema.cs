using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System.Collections.Generic;
using System.Linq;

using System;

namespace GrapeCity.ActiveReports.Extensibility.Data.SchemaModel
{
    /// <summary>
    /// Provides information about database structure.
    /// </summary>
    public sealed class DataSchema
    {
        /// <summary>
        /// Shared instance with no tables and no keys; it is immutable, so sharing it is fine.
        /// </summary>
        public static readonly DataSchema Empty = new DataSchema(Enumerable.Empty<Table>(), Enumerable.Empty<ForeignKey>());

        /// <summary>
        /// Constructs an instance of database schema information. Never returns null.
        /// </summary>
        public DataSchema(IEnumerable<Table> tables, IEnumerable<ForeignKey> foreighKeys)
        {
            // Both sequences are required, though either may be empty.
            if (tables == null)
                throw new ArgumentNullException("tables");

            if (foreighKeys == null)
                throw new ArgumentNullException("foreighKeys");

            // Both sequences are read here once, so later changes to the sources are not seen.
            this.Tables = tables.ToItemCollection();
            this.ForeignKeys = foreighKeys.ToItemCollection();
        }

        /// <summary>
        /// Gets a collection of tables from database schema. Never returns null.
        /// </summary>
        public IItemCollection<Table> Tables { get; private set; }

        /// <summary>
        /// Gets a collection of foreign key constraints from database schema. Never returns null.
        /// </summary>
        public IItemCollection<ForeignKey> ForeignKeys { get; private set; }
    }
}
