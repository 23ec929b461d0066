using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System.Diagnostics;

namespace GrapeCity.ActiveReports.Extensibility.Data.SchemaModel
{
    /// <summary>
    /// Provides information about foreign key constraint between the two tables.
    /// </summary>
    [DebuggerDisplay("{Source} -> {Destination}")]
    public sealed class ForeignKey
    {
        /// <summary>
        /// All four arguments are required. Column lists are matched by position, and their lengths
        /// are not compared here.
        /// </summary>
        public ForeignKey(Table source, Table destination, IEnumerable<Column> sourceColumns, IEnumerable<Column> destinationColumns)
        {
            if (null == source)
                throw new System.ArgumentNullException("source");

            if (null == destination)
                throw new System.ArgumentNullException("destination");

            if (sourceColumns == null)
                throw new System.ArgumentNullException("sourceColumns");

            if (destinationColumns == null)
                throw new System.ArgumentNullException("destinationColumns");

            this.Source = source;
            this.Destination = destination;
            this.SourceColumns = sourceColumns.ToItemCollection();
            this.DestinationColumns = destinationColumns.ToItemCollection();
        }

        /// <summary>
        /// Gets source table.
        /// </summary>
        public Table Source { get; private set; }

        /// <summary>
        /// Gets destination table.
        /// </summary>
        public Table Destination { get; private set; }

        /// <summary>
        /// Gets collection of columns from the source table.
        /// </summary>
        public IItemCollection<Column> SourceColumns { get; private set; }

        /// <summary>
        /// Gets collection of columns from the destination table.
        /// </summary>
        public IItemCollection<Column> DestinationColumns { get; private set; }
    }
}
