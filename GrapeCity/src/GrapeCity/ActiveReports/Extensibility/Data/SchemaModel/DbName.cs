using System;
using System.Diagnostics;

namespace GrapeCity.ActiveReports.Extensibility.Data.SchemaModel
{
    /// <summary>
    /// Class represents a database object name. Object has database (or owner) name and name.
    /// </summary>
    [DebuggerDisplay("Name=[{Name,nq}], Schema=[{Schema,nq}]")]
    public sealed class DbName
    {
        /// <summary>
        /// Creates a new instance of database object name.
        /// </summary>
        /// <param name="name">Name of database object. Can't be null or empty.</param>
        /// <param name="schema">Database schema name (owner).</param>
        public DbName(string name, string schema)
        {
            // Null and empty names both throw ArgumentNullException. Schema may be null or empty.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            this.Name = name;
            this.Schema = schema;
        }

        /// <summary>
        /// Gets database object name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets database owner name.
        /// </summary>
        public string Schema { get; private set; }

        /// <summary>
        /// Example: Name "Orders" with Schema "dbo" gives "[dbo].[Orders]"; with no schema it gives
        /// "[Orders]".
        /// </summary>
        public override string ToString()
        { 
            return (string.IsNullOrEmpty(Schema) ? "" : "[" + Schema + "].") + "[" + Name + "]"; 
        }

        /// <summary>
        /// Matching ignores case on both parts, so "DBO.orders" equals "dbo.Orders".
        /// </summary>
        private bool Equals(DbName a)
        {
            return string.Equals(Name, a.Name, StringComparison.InvariantCultureIgnoreCase) &&
                   string.Equals(Schema, a.Schema, StringComparison.InvariantCultureIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is DbName && Equals((DbName) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The hash uses case-insensitive string hashes, matching Equals.
                return ((Name != null ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(Name) : 0)*397) ^ ((Schema != null) ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(Schema) : 0);
            }
        }
    }
}
