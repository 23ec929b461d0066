/*
 * Presents a matrix's body cells as a two-dimensional collection sized by its leaf row and leaf
 * column counts. Nothing is cached: each indexer read builds a new RenderedMatrixCell from the
 * matrix's current leaves, body definitions and data. Enumeration walks row by row through that
 * indexer, so it reflects the same state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    internal sealed class MatrixCellCollection : IMatrixCellCollection {
        private readonly Matrix matrix;

        internal MatrixCellCollection(Matrix matrix) {
            if (matrix == null)
                throw new ArgumentNullException("matrix");
            this.matrix = matrix;
        }

        public int RowCount {
            get {
                return matrix.CellRows;
            }
        }

        public int ColumnCount {
            get {
                return matrix.CellColumns;
            }
        }

        public int Count {
            get {
                // Derived from the leaf counts on each read, so a matrix with 2 leaf rows and 3
                // leaf columns reports 6.
                return RowCount * ColumnCount;
            }
        }

        /// <summary>
        /// With 2 row leaves and 3 column leaves, [1, 2] takes RowLeafs[1] and ColumnLeafs[2]. Each
        /// leaf's DefIndex picks the body row, body column and the cell within that row. Leaves
        /// that share a definition therefore get the same cell definition, paired with the data
        /// scope at their own intersection. Indices go straight to the leaf lists without any range
        /// check.
        /// </summary>
        public IMatrixCell this[int row, int column] {
            get {
                MatrixMember2 rowMember = matrix.RowLeafs[row];
                MatrixMember2 columnMember = matrix.ColumnLeafs[column];
                PageReportModel.MatrixRow matrixRow = matrix.Body.Rows[rowMember.DataMember.DefIndex];
                MatrixLayout.Column matrixColumn = matrix.Body.Columns[columnMember.DataMember.DefIndex];
                PageReportModel.MatrixCell cell = matrixRow.MatrixCells[columnMember.DataMember.DefIndex];
                IDataScopeInternal dataScope = matrix.Data.GetCell(rowMember.DataMember, columnMember.DataMember);
                return new RenderedMatrixCell(matrix, cell, dataScope, matrixColumn.Width, matrixRow.Height);
            }
        }

        public IEnumerator<IMatrixCell> GetEnumerator() {
            int rowIndex = 0;
            while (rowIndex < RowCount) {
                int columnIndex = 0;
                while (columnIndex < ColumnCount) {
                    yield return this[rowIndex, columnIndex];

                    columnIndex++;
                }
                rowIndex++;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }
}
