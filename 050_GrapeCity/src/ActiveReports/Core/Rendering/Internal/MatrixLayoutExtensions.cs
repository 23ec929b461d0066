/*
 * Lays out a matrix as nested element grids, using a builder when data cells exist and otherwise a
 * fallback grid.
 */
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class MatrixLayoutExtensions
	{
		public static ElementGrid<ElementGrid<ILayoutItem>> MatrixLayout(this LayoutContext2 context, IMatrix matrix)
		{
			if (matrix.DataCells.Any())
			{
				MatrixLayoutBuilder matrix2 = new MatrixLayoutBuilder(context, matrix);
				return matrix2.BuildLayout();
			}
			// Without data cells, the matrix's width and height in twips shape a grid whose every
			// entry is the shared empty item.
			return LayoutHelpers.Divisible<ILayoutItem>((int)matrix.Width.ToTwips(), (int)matrix.Height.ToTwips(), (int a, int b) => EmptyItem.Instance);
		}
	}
}
