using System;
using System.Diagnostics;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel
{
    /// <summary>
    /// Represents a qualified name of a <see cref="Table"/>.
    /// </summary>
    [DebuggerDisplay("Name=[{Name,nq}], Schema=[{Schema,nq}]")]
    public sealed class DbName
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DbName"/> class.
        /// </summary>
        /// <param name="name">Name of a table.</param>
        /// <param name="schema">Schema name of a table.</param>
        /// <exception cref="System.ArgumentNullException">Is thrown when <paramref name="name"/> is null or empty.</exception>
        public DbName(string name, string schema)
        {
            // An empty name is rejected as well, with ArgumentNullException; the schema may be
            // null or empty.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            this.Name = name;
            this.Schema = schema;
        }

        /// <summary>
        /// Gets the name of a table.
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Gets the schema name of a table.
        /// </summary>
        public string Schema { get; private set; }

        /// <summary>
        /// Returns the string representation of a database qualified name.
        /// </summary>
        /// <returns>The string representation of a qualified database name.</returns>
        public override string ToString()
        {
            // Brackets each part, so schema "dbo" and name "Orders" give "[dbo].[Orders]"; without
            // a schema only "[Orders]".
            return (string.IsNullOrEmpty(this.Schema) ? "" : "[" + this.Schema + "].") + "[" + this.Name + "]";
        }

        private bool Equals(DbName other)
        {
            // Comparison ignores case, so "Orders" and "ORDERS" are equal names.
            return string.Equals(this.Name, other.Name, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(this.Schema, other.Schema, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj is DbName && this.Equals((DbName)obj);
        }

        /// <summary>
        /// Returns a value suitable for using in hashtables for the <see cref="object" />.
        /// </summary>
        /// <returns>A value suitable for using in hashtables for the <see cref="object" />.</returns>
        public override int GetHashCode()
        {
            // The hash ignores case, as Equals does, so equal names that differ in case hash
            // alike.
            return ((this.Name != null ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(this.Name) : 0) * 397) ^ (this.Schema != null ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(this.Schema) : 0);
        }
    }
}
