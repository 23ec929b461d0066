/*
 * Exposes the matrix body cells as a grid addressed by row leaf and column leaf. Each cell object
 * is built on request from the leaf members, the body layout and the data scope where the row and
 * column meet.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Matrix;
using Matrix = GrapeCity.ActiveReports.Rendering.Components.Matrix.Matrix;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class MatrixCellCollection : GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix.IMatrixCellCollection
    {
        private readonly Matrix _matrix;

        internal MatrixCellCollection(Matrix matrix)
        {
            if (matrix == null)
            {
                throw new ArgumentNullException(nameof(matrix));
            }
            _matrix = matrix;
        }

        public int RowCount => _matrix.CellRows;

        public int ColumnCount => _matrix.CellColumns;

        /// <summary>
        /// For example, 3 row leaves and 4 column leaves give a Count of 12.
        /// </summary>
        public int Count => RowCount * ColumnCount;

        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix.IMatrixCell this[int row, int column]
        {
            get
            {
                // row is used as a DataMemberId key into RowLeafs, while column is a position in
                // ColumnLeafs; a missing key throws KeyNotFoundException.
                MatrixMember rowMember = _matrix.RowLeafs[row];
                MatrixMember columnMember = _matrix.ColumnLeafs[column];
                // The DefIndex of each leaf's data member selects the body row and column. The
                // cell definition is taken from that row's MatrixCells at the column's DefIndex.
                GrapeCity.ActiveReports.PageReportModel.MatrixRow matrixRow = _matrix.Body.Rows[rowMember.DataMember.DefIndex];
                MatrixBody.Column matrixColumn = _matrix.Body.Columns[columnMember.DataMember.DefIndex];
                MatrixCell cellDefinition = matrixRow.MatrixCells[columnMember.DataMember.DefIndex];
                IDataScopeInternal dataScope = _matrix.Data.GetCell(rowMember.DataMember, columnMember.DataMember);
                // A new cell object is created on every access, with its width from the body
                // column and its height from the body row.
                return new RenderedMatrixCell(_matrix, cellDefinition, dataScope, matrixColumn.Width, matrixRow.Height);
            }
        }

        public IEnumerator<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix.IMatrixCell> GetEnumerator()
        {
            // Walks the cells row by row: (0,0), (0,1) and so on until the last column, then the
            // next row.
            for (int row = 0; row < RowCount; row++)
            {
                for (int column = 0; column < ColumnCount; column++)
                {
                    yield return this[row, column];
                }
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
