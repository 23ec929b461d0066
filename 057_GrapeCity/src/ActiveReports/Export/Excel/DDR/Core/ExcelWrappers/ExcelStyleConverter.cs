/*
 * Converts report border settings to SharpCells border styles and back, and works out how many
 * pixels a border takes from a cell's inner area. The style depends on the line weight, converted
 * from points to pixels at 96 pixels per inch. SetBorder and GetInnerBorderWidthInPixels both go
 * through GetSharpCellsLineStyle, so the style written to a cell matches the width used for
 * layout. The class holds no state.
 */
namespace GrapeCity.ActiveReports.Export.Excel.DDR.Core.ExcelWrappers
{
	using System;
	using Spread = GrapeCity.SharpCells;
	using System.ComponentModel;
	using GrapeCity.ActiveReports.Export.Excel.DDR.Common;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class ExcelStyleConverter
	{
		private const int POINTSPERINCH = 72;

		#region SetBorder
		internal static void SetBorder(Spread.Range range, BorderIndex index, RdlBorder border)
		{
			Spread.BorderLineStyle lineStyle = GetSharpCellsLineStyle(border.LineStyle, border.LineWeight);
			Spread.Border excelBorder = range.Borders[GetSharpCellsBorderIndex(index)];
			excelBorder.LineStyle = lineStyle;
			excelBorder.Color = border.Color;
		}

		internal static Spread.BordersIndex GetSharpCellsBorderIndex(BorderIndex index)
		{
			switch (index)
			{
				case BorderIndex.Top:
					return Spread.BordersIndex.EdgeTop;
				case BorderIndex.Bottom:
					return Spread.BordersIndex.EdgeBottom;
				case BorderIndex.Left:
					return Spread.BordersIndex.EdgeLeft;
				case BorderIndex.Right:
					return Spread.BordersIndex.EdgeRight;
				default:
					// Any side other than the four edges falls back to the top edge.
					return Spread.BordersIndex.EdgeTop;
			}
		}
		#endregion

		/// <summary>
		/// This mapping loses weight: Thin, Medium and Thick all become Solid, and MediumDashed
		/// becomes Dashed, so a round trip may not give back the original Excel style.
		/// </summary>
		internal static LineStyle ConvertToCommonLineStyle(this Spread.BorderLineStyle borderLineStyle)
		{
			switch (borderLineStyle)
			{
				case Spread.BorderLineStyle.Dashed:
					return LineStyle.Dashed;
				case Spread.BorderLineStyle.MediumDashed:
					return LineStyle.Dashed;
				case Spread.BorderLineStyle.Dotted:
					return LineStyle.Dotted;
				case Spread.BorderLineStyle.Double:
					return LineStyle.Double;
				case Spread.BorderLineStyle.Thin:
					return LineStyle.Solid;
				case Spread.BorderLineStyle.Medium:
					return LineStyle.Solid;
				case Spread.BorderLineStyle.Thick:
					return LineStyle.Solid;
				case Spread.BorderLineStyle.DashDot:
					return LineStyle.DashDot;
				case Spread.BorderLineStyle.DashDotDot:
					return LineStyle.DashDotDot;
				case Spread.BorderLineStyle.None:
					return LineStyle.Transparent;
				default:
					return LineStyle.Transparent;
			}
		}

		#region LineStyle Converter
		internal static Spread.BorderLineStyle GetSharpCellsLineStyle(LineStyle lineStyle, double lineWeightInPoints)
		{
			switch (lineStyle)
			{
				// Example: 1pt is 1.33px, which rounds to 1 and gives Dashed; 1.5pt is exactly 2px
				// and gives MediumDashed.
				case LineStyle.Dashed:
					return PointsToPixels(lineWeightInPoints) > 1
						? Spread.BorderLineStyle.MediumDashed
						: Spread.BorderLineStyle.Dashed;
				case LineStyle.Dotted:
					return Spread.BorderLineStyle.Dotted;
				case LineStyle.Double:
					return Spread.BorderLineStyle.Double;
				case LineStyle.Solid:
					{
						// Thresholds: 0.75pt is 1px (Thin), 1.5pt is 2px (Medium), and 2.25pt or
						// more rounds to 3px (Thick); zero or negative weights give Thin.
						var pixels = PointsToPixels(lineWeightInPoints);
						if (pixels <= 1) return Spread.BorderLineStyle.Thin;
						if (pixels <= 2) return Spread.BorderLineStyle.Medium;
						return Spread.BorderLineStyle.Thick;
					}
				case LineStyle.DashDot:
					return Spread.BorderLineStyle.DashDot;
				case LineStyle.DashDotDot:
					return Spread.BorderLineStyle.DashDotDot;
				case LineStyle.Transparent:
					return Spread.BorderLineStyle.None;
				default:
					return Spread.BorderLineStyle.None;
			}
		}

		private static int PointsToPixels(double points)
		{
			// Math.Round rounds halves to even by default, so 0.375pt (0.5px) gives 0 and 1.125pt
			// (1.5px) gives 2.
			return (int)Math.Round(points / POINTSPERINCH * 96d);
		}
		#endregion

		internal static int GetInnerBorderWidthInPixels(BorderIndex borderIndex, LineStyle lineStyle, double lineWeightInPoints)
		{
			var sharpCellsLineStyle = GetSharpCellsLineStyle(lineStyle, lineWeightInPoints);
			var borderWidthInPixels = GetBorderWidthInPixels(sharpCellsLineStyle);
			// Left and top sides take 1px, or 2px for a 3px border. Right and bottom sides take
			// 1px for borders wider than 1px, else 0. Example: Thick on left gives 2, Medium on
			// bottom gives 1, Thin on right gives 0.
			if (borderIndex == BorderIndex.Left || borderIndex == BorderIndex.Top)
			{
				return borderWidthInPixels < 3 ? 1 : 2;
			}
			return borderWidthInPixels > 1 ? 1 : 0;
		}

		/// <summary>
		/// Widths are nominal pixel sizes per style; any style not listed, including None, counts
		/// as 1.
		/// </summary>
		private static int GetBorderWidthInPixels(Spread.BorderLineStyle style)
		{
			switch (style)
			{
				case Spread.BorderLineStyle.Thick:
				case Spread.BorderLineStyle.Double:
					return 3;
				case Spread.BorderLineStyle.Medium:
				case Spread.BorderLineStyle.MediumDashed:
				case Spread.BorderLineStyle.MediumDashDot:
				case Spread.BorderLineStyle.MediumDashDotDot:
				case Spread.BorderLineStyle.SlantedDashDot:
					return 2;
				default:
					return 1;
			}
		}
	}
}
