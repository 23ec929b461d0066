using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix
{
    /// <summary>
    /// Represent cells collection.
    /// </summary>
    public interface IMatrixCellCollection : IEnumerable<IMatrixCell>
    {
        /// <summary>
        /// Number of rows in this collection.
        /// </summary>
        int RowCount { get; }

        /// <summary>
        /// Number of columns in this collection.
        /// </summary>
        int ColumnCount { get; }

        /// <summary>
        /// Count.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Get IMatrixCell by row and column.
        /// </summary>
        /// <param name="row">Row number.</param>
        /// <param name="column">Column number.</param>
        /// <returns>IMatrixCell.</returns>
        IMatrixCell this[int row, int column] { get; }
    }
}
