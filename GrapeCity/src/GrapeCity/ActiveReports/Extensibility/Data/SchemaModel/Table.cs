/*
 * Describes a database table or other object by its DbName, TableType and columns. Equality and
 * hashing consider only name, schema and table type, so two tables with different columns compare
 * equal.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections;

namespace GrapeCity.ActiveReports.Extensibility.Data.SchemaModel
{
    /// <summary>
    /// Class represents a database table structure.
    /// </summary>
    [DebuggerDisplay("{Name}, TableType={TableType}, Columns={Columns.Count}")]
    public sealed class Table : IEquatable<Table>
    {
        public Table(DbName name, TableType tableType, IEnumerable<Column> columns)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            if (columns == null)
                throw new ArgumentNullException("columns");

            Name = name;
            TableType = tableType;
            Columns = columns.ToItemCollection();
        }

        /// <summary>
        /// Gets the name and the schema of a database object.
        /// </summary>
        public DbName Name { get; private set; }

        /// <summary>
        /// Gets the type of database object.
        /// </summary>
        public TableType TableType { get; private set;}

        /// <summary>
        /// Gets the columns of this database object. Never returns null.
        /// </summary>
        public IItemCollection<Column> Columns { get; private set; }

        public override string ToString()
        {
            // Gives, for example, [dbo].[Orders], or just [Orders] when the schema is null or
            // empty.
            return Name.ToString();
        }
        
        /// <summary>
        /// Names are compared ordinally and case-sensitively, unlike DbName.Equals, which ignores
        /// case; so [dbo].[Orders] and [DBO].[orders] are different tables here although their
        /// DbNames are equal.
        /// </summary>
        public bool Equals(Table anotherTable)
        {
            if (null == anotherTable)
                return false;
            
            // Name is never null after construction, so only anotherTable needs the null check
            // above.
            if (Name.Name != anotherTable.Name.Name) return false;
            if (Name.Schema != anotherTable.Name.Schema) return false;
            if (TableType != anotherTable.TableType) return false;
            
            return true;
        }
        
        public override bool Equals(object obj)
        {
            return Equals(obj as Table);
        }

        public override int GetHashCode()
        {
            // Hashes the same three fields that Equals compares, so equal tables hash alike; XOR
            // is symmetric, so name A with schema B and name B with schema A get the same hash
            // while being unequal.
            int result = TableType.GetHashCode();
            // A null schema contributes nothing to the hash.
            if (Name.Schema != null) result ^= Name.Schema.GetHashCode();
            if (Name.Name != null) result ^= Name.Name.GetHashCode();
            return result;
        }   
        
        public static bool operator == (Table firstTable, Table secondTable)
        {
            // Also returns true when both operands are null.
            if (ReferenceEquals(firstTable, secondTable))
                return true;
            
            // Casting to object keeps this null check from calling this operator again.
            if (((object)firstTable == null) || ((object)secondTable == null))
                return false;
            
            return firstTable.Equals(secondTable);
        }
        
        public static bool operator != (Table firstTable, Table secondTable)
        {
            return !(firstTable == secondTable);
        }
    }
}
