/*
 * Lays out a matrix for rendering: a matrix with data cells goes through MatrixLayoutBuilder, and
 * one without gets a placeholder layout sized from the matrix.
 */
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.Extensibility.Rendering.SPI;

namespace GrapeCity.ActiveReports.Core.Rendering.Barcodes
{
	internal static class MatrixLayoutExtensions
	{
		public static LayoutList<LayoutList<LayoutItem>> MatrixLayout(
			this RenderContext context, IMatrix matrix)
		{
			if (matrix.DataCells.Any())
				return new MatrixLayoutBuilder(context, matrix).BuildLayout();
			// Width and height are truncated to whole twips, and the lambda ignores its arguments
			// and returns the shared empty item.
			return LayoutDivider.Divisible<LayoutItem>((int)matrix.Width.ToTwips(), (int)matrix.Height.ToTwips(), (_, __) => EmptyLayoutItem.Instance);
		}
	}
}
