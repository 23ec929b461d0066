/*
 * Describes a database schema as objects that are fixed once built: a name with an optional
 * schema, tables or views with their columns, and foreign keys that link a source table's columns
 * to a destination table's columns. Constructors reject null arguments and wrap column sequences
 * as item collections, and every property has a private setter. Names compare case-insensitively,
 * while tables compare name, schema and type with ordinal string equality. Both types override
 * hashing, so both can serve as dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using GrapeCity.ActiveReports.QueryDesigner.Joins;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel
{
    [DebuggerDisplay("Name=[{Name,nq}], Schema=[{Schema,nq}]")]
    public sealed class DbName
    {
        /// <summary>
        /// Name must be non-empty, but schema may be null or empty; Equals treats a null schema and
        /// an empty one as different, yet both print without a prefix.
        /// </summary>
        public DbName(string name, string schema)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            Name = name;
            Schema = schema;
        }

        public string Name { get; private set; }

        public string Schema { get; private set; }

        /// <summary>
        /// For example, name Orders with schema dbo gives [dbo].[Orders], and Orders with no schema
        /// gives [Orders].
        /// </summary>
        public override string ToString()
        {
            return (string.IsNullOrEmpty(Schema) ? string.Empty : "[" + Schema + "].") +
                "[" + Name + "]";
        }

        /// <summary>
        /// Reached only after the public Equals has checked the type, so other is never null here;
        /// ignoring invariant case makes [dbo].[Orders] equal [DBO].[ORDERS].
        /// </summary>
        private bool Equals(DbName other)
        {
            return
                string.Equals(Name, other.Name, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(Schema, other.Schema, StringComparison.InvariantCultureIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (null == obj)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            return obj is DbName && Equals((DbName)obj);
        }

        /// <summary>
        /// Uses the same ignore-case comparer as Equals, so equal names also hash equally.
        /// Multiplying by 397 spreads the name hash before the XOR with the schema hash, and
        /// unchecked lets the product wrap on overflow.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return
                    ((Name != null ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(Name) : 0) * 397) ^
                    (Schema != null ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(Schema) : 0);
            }
        }
    }

    [DebuggerDisplay("{" + nameof(Source) + "} -> {" + nameof(Destination) + "}")]
    public sealed class ForeignKey
    {
        /// <summary>
        /// All four arguments must be non-null; the two column sequences are stored as given, with
        /// no check that their lengths match.
        /// </summary>
        public ForeignKey(
            Table source, Table destination,
            IEnumerable<Column> sourceColumns, IEnumerable<Column> destinationColumns)
        {
            if (null == source) throw new ArgumentNullException(nameof(source));
            if (null == destination) throw new ArgumentNullException(nameof(destination));
            if (sourceColumns == null) throw new ArgumentNullException(nameof(sourceColumns));
            if (destinationColumns == null) throw new ArgumentNullException(nameof(destinationColumns));

            Source = source;
            Destination = destination;
            SourceColumns = ItemCollections.ToItemCollection(sourceColumns);
            DestinationColumns = ItemCollections.ToItemCollection(destinationColumns);
        }

        public Table Source { get; private set; }

        public Table Destination { get; private set; }

        public IItemCollection<Column> SourceColumns { get; private set; }

        public IItemCollection<Column> DestinationColumns { get; private set; }
    }

    public enum TableType
    {
        Table,
        View
    }

    [DebuggerDisplay("{" + nameof(Name) + "}, " + nameof(TableType) + "={" + nameof(TableType) + "}, " + nameof(Columns) + "={" + nameof(Columns) + ".Count" + "}")]
    public sealed class Table : IEquatable<Table>
    {
        public Table(DbName name, TableType tableType, IEnumerable<Column> columns)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            if (columns == null) throw new ArgumentNullException(nameof(columns));

            Name = name;
            TableType = tableType;
            Columns = ItemCollections.ToItemCollection(columns);
        }

        public DbName Name { get; private set; }

        public TableType TableType { get; private set; }

        public IItemCollection<Column> Columns { get; private set; }

        public override string ToString()
        {
            return Name.ToString();
        }

        /// <summary>
        /// Columns play no part. Name parts use ordinal, case-sensitive ==, so table [dbo].[Orders]
        /// is equal neither to table [DBO].[Orders] nor to view [dbo].[Orders].
        /// </summary>
        public bool Equals(Table anotherTable)
        {
            if (null == anotherTable)
                return false;

            if ((Name.Name == anotherTable.Name.Name)
                 && (Name.Schema == anotherTable.Name.Schema)
                     && (TableType == anotherTable.TableType))
                return true;

            return false;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Table);
        }

        /// <summary>
        /// XORs the type, schema and name hashes and skips a null schema, so tables that are equal
        /// under Equals always hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = TableType.GetHashCode();
            if (Name.Schema != null)
            {
                hashCode = hashCode ^ Name.Schema.GetHashCode();
            }

            if (Name.Name != null)
            {
                hashCode = hashCode ^ Name.Name.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// The reference check covers two nulls. Casting to object before the null test keeps this
        /// operator from calling itself recursively.
        /// </summary>
        public static bool operator ==(Table firstTable, Table secondTable)
        {
            if (ReferenceEquals(firstTable, secondTable))
                return true;

            if ((null == (object)firstTable) || ((null == (object)secondTable)))
                return false;

            return firstTable.Equals(secondTable);
        }

        public static bool operator !=(Table firstTable, Table secondTable)
        {
            return !(firstTable == secondTable);
        }
    }
}
