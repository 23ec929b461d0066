/*
 * Fits a linear regression by ordinary least squares. The equation object turns the x and y values
 * into matrices, stored as lists of rows of doubles. The coefficients then come from the normal
 * equations, solved with private helpers for matrix product, transpose and Gauss-Jordan inversion.
 * The helpers return null instead of throwing when shapes don't fit or no pivot can be found, and
 * _regress returns null when inversion fails. The two nested classes carry the state that the map
 * callbacks inside Transpose need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Only the regression step is overridden; the constructor hands the equation and raw points
    /// straight to the base class.
    /// </summary>
    public class _OLSMultipleLinearRegression<T> : _AbstractLinearRegression<T>
        where T : IEquation
    {
        public _OLSMultipleLinearRegression(T equation, List<double?> xs, List<double?> ys) : base(equation, xs, ys)
        {
        }

        /// <summary>
        /// Computes Y · Xᵀ · (X · Xᵀ)⁻¹. If matrixX is k×n (one row per term, one column per point)
        /// and matrixY is 1×n, then X·Xᵀ is k×k, Xᵀ·inverse is n×k, and the final product is 1×k.
        /// Its row 0 is one coefficient per term.
        /// </summary>
        protected override List<double> _regress(List<double?> xs, List<double?> ys)
        {
            List<List<double>> matrixX, matrixY, transposedX, inverse;
            {
                matrixX = this._equation.matrixX(xs);
                matrixY = this._equation.matrixY(ys);
                transposedX = this.Transpose(matrixX);
                inverse = this.Invert(this.Multiply(matrixX, transposedX));
                // A null inverse means some column had no nonzero pivot, so no coefficients are
                // produced.
                if (inverse == null)
                {
                    return null;
                }

                // Grouping as Y·(Xᵀ·inverse) gives the same product as (Y·Xᵀ)·inverse.
                return this.Multiply(matrixY, this.Multiply(transposedX, inverse)).get(0);
            }
        }

        /// <summary>
        /// Row-by-column product that returns null when left's column count differs from right's
        /// row count. Both column counts are read from row 0 only. Example: a 2×3 times a 3×1 gives
        /// a 2×1, each cell the sum of three products.
        /// </summary>
        private List<List<double>> Multiply(List<List<double>> left, List<List<double>> right)
        {
            List<List<double>> result;
            int leftRows, leftColumns, rightRows, rightColumns, row, column, k;
            {
                {
                    leftRows = left.Count;
                    leftColumns = left.get(0).Count;
                    rightRows = right.Count;
                    rightColumns = right.get(0).Count;
                    if (leftColumns == rightRows)
                    {
                        result = ArrayExtension.initialize(new List<List<double>>(), leftRows);
                        {
                            row = 0;
                            while (row < leftRows)
                            {
                                result.set(row, ArrayExtension.initialize(new List<double>(), rightColumns));
                                {
                                    column = 0;
                                    while (column < rightColumns)
                                    {
                                        // Each cell starts at zero and accumulates the dot product
                                        // of left's row and right's column over k.
                                        result.get(row).set(column, 0d);
                                        k = 0;
                                        while (k < leftColumns)
                                        {
                                            result.get(row).set(column, result.get(row).get(column) + left.get(row).get(k) * right.get(k).get(column));
                                            k++;
                                        }

                                        column++;
                                    }
                                }

                                row++;
                            }
                        }

                        return result;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Output row c lists matrix[r][c] for every row r, so the result has one row per entry of
        /// row 0. Example: [[1,2,3],[4,5,6]] becomes [[1,4],[2,5],[3,6]].
        /// </summary>
        private List<List<double>> Transpose(List<List<double>> matrix)
        {
            TransposeHelper helper;
            {
                if (matrix == null)
                {
                    return null;
                }

                helper = new TransposeHelper();
                helper.Matrix = matrix;
                // Mapping over row 0 is used only for its indices; ExtractColumn ignores the
                // element value.
                return helper.Matrix.get(0).map<List<double>, double>(helper.ExtractColumn);
            }
        }

        /// <summary>
        /// Gauss-Jordan inversion. A working copy of the input and an identity matrix receive the
        /// same row operations, so once the copy is reduced to identity the second matrix holds the
        /// inverse. Returns null for a non-square input or when a column has no nonzero pivot at or
        /// below the diagonal.
        /// </summary>
        private List<List<double>> Invert(List<List<double>> matrix)
        {
            int size, row, column, pivot, swapRow, swapColumn, target, k;
            double factor = default(double);
            List<List<double>> identity, work;
            {
                if (matrix.Count != matrix.get(0).Count)
                {
                    return null;
                }

                size = matrix.Count;
                factor = 0;
                identity = new List<List<double>>();
                // Row operations run on this copy, so the caller's matrix is left unchanged.
                work = new List<List<double>>();
                row = 0;
                while (row < size)
                {
                    identity.push(new List<double>());
                    work.push(new List<double>());
                    {
                        column = 0;
                        while (column < size)
                        {
                            identity.get(row).push(row == column ? 1d : 0d);
                            work.get(row).push(matrix.get(row).get(column));
                            column++;
                        }
                    }

                    row++;
                }

                pivot = 0;
                while (pivot < size)
                {
                    factor = work.get(pivot).get(pivot);
                    // A zero pivot is swapped with the first lower row that has a nonzero entry in
                    // this column. Whole rows of both matrices are exchanged so they stay in step,
                    // with factor reused as the swap temporary.
                    if (factor == 0)
                    {
                        swapRow = pivot + 1;
                        while (swapRow < size)
                        {
                            if (work.get(swapRow).get(pivot) != 0)
                            {
                                swapColumn = 0;
                                while (swapColumn < size)
                                {
                                    factor = work.get(pivot).get(swapColumn);
                                    work.get(pivot).set(swapColumn, work.get(swapRow).get(swapColumn));
                                    work.get(swapRow).set(swapColumn, factor);
                                    factor = identity.get(pivot).get(swapColumn);
                                    identity.get(pivot).set(swapColumn, identity.get(swapRow).get(swapColumn));
                                    identity.get(swapRow).set(swapColumn, factor);
                                    swapColumn++;
                                }

                                break;
                            }

                            swapRow++;
                        }

                        factor = work.get(pivot).get(pivot);
                        // Still zero means every lower row was zero in this column, so the matrix
                        // cannot be inverted.
                        if (factor == 0)
                        {
                            return null;
                        }
                    }

                    {
                        // Dividing the pivot row by its pivot makes the diagonal entry 1; for
                        // example, [2,4] becomes [1,2].
                        column = 0;
                        while (column < size)
                        {
                            work.get(pivot).set(column, work.get(pivot).get(column) / factor);
                            identity.get(pivot).set(column, identity.get(pivot).get(column) / factor);
                            column++;
                        }
                    }

                    {
                        // Subtracting factor times the pivot row clears this column in every other
                        // row, above as well as below, so no back-substitution is needed. Example:
                        // row [3,5] against pivot row [1,2] gives factor 3 and [0,-1].
                        target = 0;
                        while (target < size)
                        {
                            if (target != pivot)
                            {
                                factor = work.get(target).get(pivot);
                                k = 0;
                                while (k < size)
                                {
                                    work.get(target).set(k, work.get(target).get(k) - factor * work.get(pivot).get(k));
                                    identity.get(target).set(k, identity.get(target).get(k) - factor * identity.get(pivot).get(k));
                                    k++;
                                }
                            }

                            target++;
                        }
                    }

                    pivot++;
                }

                return identity;
            }
        }

        /// <summary>
        /// Lets the column-building callback reach the whole matrix while map only supplies an
        /// index.
        /// </summary>
        private sealed class TransposeHelper
        {
            public TransposeHelper()
            {
            }

            public List<List<double>> Matrix;
            /// <summary>
            /// Builds the column at columnIndex by taking that element from every row of Matrix.
            /// </summary>
            internal List<double> ExtractColumn(double value, int columnIndex)
            {
                ElementSelector selector;
                {
                    selector = new ElementSelector();
                    selector.Index = columnIndex;
                    return this.Matrix.map<double, List<double>>(selector.SelectElement);
                }
            }
        }

        /// <summary>
        /// Holds the column index for the per-row callback used by ExtractColumn.
        /// </summary>
        private sealed class ElementSelector
        {
            public ElementSelector()
            {
            }

            public int Index;
            internal double SelectElement(List<double> row)
            {
                {
                    return row.get(this.Index);
                }
            }
        }
    }
}
