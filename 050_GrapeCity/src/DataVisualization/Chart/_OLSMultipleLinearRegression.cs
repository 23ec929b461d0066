/*
 * Fits linear model coefficients by ordinary least squares from the matrices that the equation
 * object builds out of the nullable x and y values. _regress transposes the X matrix, multiplies X
 * by that transpose, inverts the product with Gauss-Jordan elimination, and multiplies y through
 * to get one row of coefficients. The helpers work on lists of rows and take the column count from
 * row 0. A non-square or singular product makes _regress return null.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _OLSMultipleLinearRegression<T> : _AbstractLinearRegression<T> where T : IEquation
    {
        public _OLSMultipleLinearRegression(
            T equation,
            List<double?> xs,
            List<double?> ys) : base(equation, xs, ys) 
            { }

        /// <summary>
        /// If X is r×c, then X·Xᵀ is r×r and W is c×r, so Y, with c columns, times W gives rows of
        /// r values. For example, X of 2×5 and Y of 1×5 give 2 coefficients.
        /// </summary>
        protected override List<double> _regress(List<double?> xs, List<double?> ys)
        { 
            var matrixX = _equation.matrixX(xs);
            var matrixY = _equation.matrixY(ys);
            var matrixXT = _transpose(matrixX);    
            var matrixXXT = _multiply(matrixX, matrixXT);
            var inverseOfMatrixXXT = _inverse(matrixXXT);
            // A null inverse means the product was non-square or singular, so no coefficients
            // exist.
            if (inverseOfMatrixXXT == null)
                return null;
            var matrixW = _multiply(matrixXT, inverseOfMatrixXXT);
            // Only row 0 of the product is returned as the coefficient list.
            return ArrayExtension.get(_multiply(matrixY, matrixW),0);
        }

        /// <summary>
        /// Standard triple loop: a is n×m and b is p×s, so a 2×3 times a 3×1 gives a 2×1.
        /// </summary>
        private List<List<double>> _multiply(List<List<double>> a, List<List<double>> b)
        {
            int n = a.Count ;
            int m = ArrayExtension.get(a, 0).Count;
            int p = b.Count;
            int s = ArrayExtension.get(b, 0).Count;

            // The inner dimensions must agree; otherwise null is returned instead of throwing.
            if (m != p)
                return null;

            var result = ArrayExtension.initialize(new List<List<double>>(), n);

            for (int i = 0; i < n; ++i)
            {
                ArrayExtension.set(result, i, ArrayExtension.initialize(new List<double>(), s));
                for (int j = 0; j < s; ++j)
                {
                    // Each cell starts at zero and then accumulates a[i][k]·b[k][j] over k.
                    ArrayExtension.set(ArrayExtension.get(result, i), j, 0d);
                    for (int k = 0; k < m; ++k)
                    {
                        ArrayExtension.set(ArrayExtension.get(result, i), j, ArrayExtension.get(ArrayExtension.get(result, i), j) + ArrayExtension.get(ArrayExtension.get(a, i), k) * ArrayExtension.get(ArrayExtension.get(b, k), j));
                    }
                }
            }
            return result;

        }

        private List<List<double>> _transpose(List<List<double>> a)
        {
            if (a == null)
                return null;
            // For each column index of row 0, this builds a row from every row's value at that
            // index, so a 2×3 input becomes 3×2.
            var result = ArrayExtension.map(ArrayExtension.get(a, 0), (double value, int index) => ArrayExtension.map(a, (List<double> row) => ArrayExtension.get(row, index)));
            return result;
        }

        /// <summary>
        /// Gauss-Jordan elimination on a copy of a, applying each row operation to an identity
        /// matrix that ends up as the inverse.
        /// </summary>
        private List<List<double>> _inverse(List<List<double>> a)
        {
            if (a.Count != ArrayExtension.get(a, 0).Count)
                return null;
            var n = a.Count;
            double div = 0;
            var result = new List<List<double>>();
            // The working copy is reduced to identity, so the caller's matrix is not modified.
            var copy = new List<List<double>>();

            for (int i = 0; i < n; i++)
            {
                ArrayExtension.push(result, new List<double>());
                ArrayExtension.push(copy, new List<double>());
                for (int j = 0; j < n; j++)
                {
                    if (i != j)
                        ArrayExtension.push(ArrayExtension.get(result, i), 0d);
                    else
                        ArrayExtension.push(ArrayExtension.get(result, i), 1d);
                    ArrayExtension.push(ArrayExtension.get(copy, i), ArrayExtension.get(ArrayExtension.get(a, i), j));
                }
            }

            for (int i = 0; i < n; i++)
            {
                div = ArrayExtension.get(ArrayExtension.get(copy, i), i);
                // On an exact zero pivot, rows are swapped with the first later row that is
                // non-zero in this column. For example, [[0,1],[1,0]] swaps rows 0 and 1, and the
                // result becomes [[0,1],[1,0]].
                if (div == 0)
                {
                    for (int k = i + 1; k < n; k++)
                    {
                        if (ArrayExtension.get(ArrayExtension.get(copy, k), i) == 0)
                            continue;
                        for (int j = 0; j < n; j++)
                        {
                            // div serves here only as a swap temporary, in both copy and result.
                            div = ArrayExtension.get(ArrayExtension.get(copy, i), j);
                            ArrayExtension.set(ArrayExtension.get(copy, i), j, ArrayExtension.get(ArrayExtension.get(copy, k), j));
                            ArrayExtension.set(ArrayExtension.get(copy, k), j, div);
                            div = ArrayExtension.get(ArrayExtension.get(result, i), j);
                            ArrayExtension.set(ArrayExtension.get(result, i), j, ArrayExtension.get(ArrayExtension.get(result, k), j));
                            ArrayExtension.set(ArrayExtension.get(result, k), j, div);
                        }
                        break;
                    }
                    // The pivot is re-read after the swap. If it is still zero, no later row could
                    // supply one and the matrix is singular.
                    div = ArrayExtension.get(ArrayExtension.get(copy, i), i);
                    if (div == 0)
                        return null;
                }

                // Dividing the row by its pivot sets copy[i][i] to 1.
                for (int j = 0; j < n; j++)
                {
                    ArrayExtension.set(ArrayExtension.get(copy, i), j, ArrayExtension.get(ArrayExtension.get(copy, i), j) / div);
                    ArrayExtension.set(ArrayExtension.get(result, i), j, ArrayExtension.get(ArrayExtension.get(result, i), j) / div);
                }

                for (int l = 0; l < n; l++)
                {
                    if (l == i)
                        continue;
                    // Since row i's pivot is now 1, subtracting copy[l][i] times row i zeroes
                    // column i in every other row.
                    div = ArrayExtension.get(ArrayExtension.get(copy, l), i);
                    for (int z = 0; z < n; z++)
                    {                                           
                        ArrayExtension.set(ArrayExtension.get(copy, l), z, ArrayExtension.get(ArrayExtension.get(copy, l), z) - div * ArrayExtension.get(ArrayExtension.get(copy, i), z));
                        ArrayExtension.set(ArrayExtension.get(result, l), z, ArrayExtension.get(ArrayExtension.get(result, l), z) - div * ArrayExtension.get(ArrayExtension.get(result, i), z));
                    }
                }
            }

            return result;
        }
    }
}
