/*
 * Holds a database schema as collections of tables and foreign keys, both required to be non-null
 * at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Joins;
namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;

public sealed class DataSchema
{
    /// <summary>
    /// Shared instance with no tables and no foreign keys, created once by the static constructor.
    /// </summary>
    public readonly static DataSchema Empty;

    public DataSchema(IEnumerable<Table> tables, IEnumerable<ForeignKey> foreighKeys)
    {
        if (tables == null)
        {
            throw new ArgumentNullException("tables");
        }
        if (foreighKeys == null)
        {
            throw new ArgumentNullException("foreighKeys");
        }
        // Empty sequences are accepted; only null throws.
        Tables = ItemCollections.ToItemCollection(tables);
        ForeignKeys = ItemCollections.ToItemCollection(foreighKeys);
    }

    public IItemCollection<Table> Tables { get; private set; }

    public IItemCollection<ForeignKey> ForeignKeys { get; private set; }

    static DataSchema()
    {
        Empty = new DataSchema(Enumerable.Empty<Table>(), Enumerable.Empty<ForeignKey>());
    }
}
