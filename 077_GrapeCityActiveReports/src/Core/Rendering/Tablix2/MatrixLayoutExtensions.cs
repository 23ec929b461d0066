/*
 * Lays out a matrix as rows of cells, using MatrixLayoutBuilder when the matrix has data cells and
 * otherwise a blank grid of its size.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2 {
    internal static class MatrixLayoutExtensions {
        public static IItemList<IItemList<ILayoutCell>> MatrixLayout(this ILayoutContext context, IMatrix matrix) {
            // Without data cells, the grid spans the width and height in twips, truncated to whole
            // numbers, and every cell is the shared BlankElement instance.
            if (matrix.DataCells.Any()) {
                var builder = new MatrixLayoutBuilder(context, matrix);
                return builder.BuildLayout();
            }
            else
                return GridFactory.Divisible<ILayoutCell>((int)matrix.Width.ToTwips(), (int)matrix.Height.ToTwips(), (a, b) => BlankElement.Instance);
        }
    }
}
