using System;
using System.Collections.Generic;
using System.Diagnostics;
using GrapeCity.ActiveReports.QueryDesigner.Expressions;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel
{
    /// <summary>
    /// Represents a table of a <see cref="DataSchema"/>.
    /// </summary>
    [DebuggerDisplay("{Name}, TableType={TableType}, Columns={Columns.Count}")]
    public sealed class Table : IEquatable<Table>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Table"/> class.
        /// </summary>
        /// <param name="name">Name of the table.</param>
        /// <param name="tableType">Type of the table.</param>
        /// <param name="columns">Columns of the table.</param>
        public Table(DbName name, TableType tableType, IEnumerable<Column> columns)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }

            this.Name = name;
            this.TableType = tableType;
            this.Columns = columns.ToItemCollection();
        }

        /// <summary>
        /// Gets the qualified name of the table.
        /// </summary>
        public DbName Name { get; private set; }
        /// <summary>
        /// Gets the type of the table.
        /// </summary>
        public TableType TableType { get; private set; }
        /// <summary>
        /// Gets the columns of the table.
        /// </summary>
        public IItemCollection<Column> Columns { get; private set; }

        /// <summary>
        /// Returns the string representation of the table.
        /// </summary>
        /// <returns>The string representation of the table.</returns>
        public override string ToString()
        {
            return this.Name.ToString();
        }

        /// <summary>
        /// Determines whether the specified <see cref="Table" /> is equal to this instance.
        /// </summary>
        /// <param name="anotherTable">The <see cref="Table"/> to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="Table"/> is equal to this instance; otherwise, <c>false</c>.</returns>
        public bool Equals(Table anotherTable)
        {
            // Name parts are compared with ordinal, case-sensitive ==, unlike DbName.Equals, which
            // ignores case.
            return null != anotherTable 
                && Name.Name == anotherTable.Name.Name
                && Name.Schema == anotherTable.Name.Schema 
                && TableType == anotherTable.TableType;
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as Table);
        }

        /// <summary>
        /// Returns a value suitable for using in hashtables for the <see cref="Table" />.
        /// </summary>
        /// <returns>A value suitable for using in hashtables for the <see cref="Table" />.</returns>
        public override int GetHashCode()
        {
            // XOR of the parts: swapping the schema and name gives the same hash, which only
            // causes collisions, never a wrong result.
            int result = this.TableType.GetHashCode();

            if (Name.Schema != null)
            {
                result ^= Name.Schema.GetHashCode();
            }

            if (Name.Name != null)
            {
                result ^= Name.Name.GetHashCode();
            }

            return result;
        }

        /// <summary>
        /// Determines whether two specified instances are equal.
        /// </summary>
        /// <param name="firstTable">The first one.</param>
        /// <param name="secondTable">The second one.</param>
        /// <returns><result>true</result> if tables are equal; otherwise, false.</returns>
        public static bool operator ==(Table firstTable, Table secondTable)
        {
            // Also catches two null references, which are equal.
            if (ReferenceEquals(firstTable, secondTable))
            {
                return true;
            }

            bool firstTableIsNull = ReferenceEquals(firstTable, null);
            bool secondTableIsNull = ReferenceEquals(secondTable, null);

            // Exactly one side is null at this point, so the tables differ.
            if (firstTableIsNull || secondTableIsNull)
            {
                return false;
            }

            return firstTable.Equals(secondTable);
        }

        /// <summary>
        /// Determines whether two specified instances are equal.
        /// </summary>
        /// <param name="firstTable">The first one.</param>
        /// <param name="secondTable">The second one.</param>
        /// <returns><result>false</result> if tables are equal; otherwise, true.</returns>
        public static bool operator !=(Table firstTable, Table secondTable)
        {
            return !(firstTable == secondTable);
        }
    }
}
