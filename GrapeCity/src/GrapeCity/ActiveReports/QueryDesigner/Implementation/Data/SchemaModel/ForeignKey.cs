using System;
using System.Collections.Generic;
using System.Diagnostics;
using GrapeCity.ActiveReports.QueryDesigner.Expressions;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel
{
    /// <summary>
    /// Represents a foreign key constraint between tables.
    /// </summary>
    [DebuggerDisplay("{Source} -> {Destination}")]
    public sealed class ForeignKey
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ForeignKey"/> class.
        /// </summary>
        /// <param name="source">The master table of a relationship.</param>
        /// <param name="destination">The detail table of a relationship.</param>
        /// <param name="sourceColumns">The columns of the master table that comprise a foreign key to the detail table.</param>
        /// <param name="destinationColumns">The primary key columns or unique index columns of the detail table.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Is thrown when <paramref name="sourceColumns"/> is null OR 
        /// <paramref name="destinationColumns"/> is null
        /// </exception>
        public ForeignKey(
            Table source, Table destination,
            IEnumerable<Column> sourceColumns, IEnumerable<Column> destinationColumns)
        {
            // All four arguments are required; the column collections may still be empty.
            if (null == source)
            {
                throw new ArgumentNullException("source");
            }

            if (null == destination)
            {
                throw new ArgumentNullException("destination");
            }
            
            if (sourceColumns == null)
            {
                throw new ArgumentNullException("sourceColumns");
            }

            if (destinationColumns == null)
            {
                throw new ArgumentNullException("destinationColumns");
            }
            
            this.Source = source;
            this.Destination = destination;

            // Columns pair up by position: the n-th source column matches the n-th destination
            // column; counts are not checked.
            this.SourceColumns = sourceColumns.ToItemCollection();
            this.DestinationColumns = destinationColumns.ToItemCollection();
        }

        /// <summary>
        /// Gets the master table of a relationship.
        /// </summary>
        public Table Source { get; private set; }
        /// <summary>
        /// Gets the detail table of a relationship.
        /// </summary>
        public Table Destination { get; private set; }

        /// <summary>
        /// Gets the columns of the master table that comprise a foreign key to the detail table.
        /// </summary>
        public IItemCollection<Column> SourceColumns { get; private set; }
        /// <summary>
        /// Gets the primary key columns or unique index columns of the detail table.
        /// </summary>
        public IItemCollection<Column> DestinationColumns { get; private set; }
    }
}
