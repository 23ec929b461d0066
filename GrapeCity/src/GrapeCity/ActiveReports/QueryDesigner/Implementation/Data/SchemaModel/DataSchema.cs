using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Expressions;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel
{
    /// <summary>
    /// Represents a data source schema.
    /// </summary>
    public sealed class DataSchema
    {
        /// <summary>
        /// A value resembling an empty schema.
        /// </summary>
        public static readonly DataSchema Empty = new DataSchema(Enumerable.Empty<Table>(), Enumerable.Empty<ForeignKey>());

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSchema"/> class.
        /// </summary>
        /// <param name="tables">Tables that constitute the schema.</param>
        /// <param name="foreighKeys">Foreign keys that constitute the schema.</param>
        /// <exception cref="System.ArgumentNullException">Is thrown when <paramref name="tables"/> is null.</exception>
        /// <exception cref="System.ArgumentNullException">Is thrown when <paramref name="foreighKeys"/> is null.</exception>
        public DataSchema(IEnumerable<Table> tables, IEnumerable<ForeignKey> foreighKeys)
        {
            // Unlike DataTable, null collections are rejected here instead of becoming empty.
            if (tables == null)
            {
                throw new ArgumentNullException("tables");
            }

            if (foreighKeys == null)
            {
                throw new ArgumentNullException("foreighKeys");
            }

            // Nothing checks that foreign keys refer only to tables in this schema.
            this.Tables = tables.ToItemCollection();
            this.ForeignKeys = foreighKeys.ToItemCollection();
        }

        /// <summary>
        /// Tables that constitute the schema.
        /// </summary>
        public IItemCollection<Table> Tables { get; private set; }

        /// <summary>
        /// Foreign keys that constitute the schema.
        /// </summary>
        public IItemCollection<ForeignKey> ForeignKeys { get; private set; }
    }
}
