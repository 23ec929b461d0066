/*
 * Translates report border settings (line style, thickness in points, color) into spreadsheet
 * border styles and back, and estimates how many pixels a border adds to a cell edge. ApplyBorder
 * converts the style with ToBorderLineStyle and writes style and color onto the edge chosen by
 * MapBorderIndex. Dashed and solid lines get a weight variant from ResolveDashed or ResolveSolid,
 * which round the thickness to pixels through ResolvePixels. GetBorderWidth runs the same
 * conversion and then buckets the resulting style into a weight from 1 to 3.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using SharpCells = GrapeCity.SharpCells;
using DDR = GrapeCity.ActiveReports.Export.Excel.DDR;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal static class BorderHelper
	{
		/// <summary>
		/// Used with 96 pixels per inch in ResolvePixels to turn a thickness in points into pixels.
		/// </summary>
		private const int POINTSPERINCH = 72;
		/// <summary>
		/// The border's LineWeight serves as the thickness, so a solid 1.5 pt border becomes Medium
		/// on the chosen edge.
		/// </summary>
		internal static void ApplyBorder(CellRange3 cell, DDR.Common.BorderIndex borderSide, BorderSpec border)
		{
			var lineStyle = ToBorderLineStyle(border.LineStyle, border.LineWeight);
			var borderImpl = cell.Borders[MapBorderIndex(borderSide)];

			borderImpl.LineStyle = lineStyle;
			borderImpl.Color = border.Color;
		}

		internal static SharpCells.BordersIndex MapBorderIndex(DDR.Common.BorderIndex border)
		{
			switch (border)
			{
				case DDR.Common.BorderIndex.Top:
					return SharpCells.BordersIndex.EdgeTop;
				case DDR.Common.BorderIndex.Bottom:
					return SharpCells.BordersIndex.EdgeBottom;
				case DDR.Common.BorderIndex.Left:
					return SharpCells.BordersIndex.EdgeLeft;
				case DDR.Common.BorderIndex.Right:
					return SharpCells.BordersIndex.EdgeRight;
				// Any side other than the four listed falls back to the top edge.
				default:
					return SharpCells.BordersIndex.EdgeTop;
			}
		}

		/// <summary>
		/// Weight is lost in this direction: Thin, Medium and Thick all become Solid, and
		/// MediumDashed becomes Dashed. None, and any style not listed such as SlantedDashDot,
		/// becomes Transparent.
		/// </summary>
		internal static DDR.Common.LineStyle ToLineStyle(this SharpCells.BorderLineStyle line)
		{
			switch (line)
			{
				case SharpCells.BorderLineStyle.Dashed:
					return DDR.Common.LineStyle.Dashed;
				case SharpCells.BorderLineStyle.MediumDashed:
					return DDR.Common.LineStyle.Dashed;
				case SharpCells.BorderLineStyle.Dotted:
					return DDR.Common.LineStyle.Dotted;
				case SharpCells.BorderLineStyle.Double:
					return DDR.Common.LineStyle.Double;
				case SharpCells.BorderLineStyle.Thin:
					return DDR.Common.LineStyle.Solid;
				case SharpCells.BorderLineStyle.Medium:
					return DDR.Common.LineStyle.Solid;
				case SharpCells.BorderLineStyle.Thick:
					return DDR.Common.LineStyle.Solid;
				case SharpCells.BorderLineStyle.DashDot:
					return DDR.Common.LineStyle.DashDot;
				case SharpCells.BorderLineStyle.DashDotDot:
					return DDR.Common.LineStyle.DashDotDot;
				case SharpCells.BorderLineStyle.None:
					return DDR.Common.LineStyle.Transparent;
				default:
					return DDR.Common.LineStyle.Transparent;
			}
		}

		/// <summary>
		/// Only Dashed and Solid depend on the thickness; Dotted, Double, DashDot and DashDotDot
		/// ignore it, and Transparent or any other value gives None.
		/// </summary>
		internal static SharpCells.BorderLineStyle ToBorderLineStyle(DDR.Common.LineStyle style, double thickness)
		{
			switch (style)
			{
				case DDR.Common.LineStyle.Dashed: return ResolveDashed(thickness);
				case DDR.Common.LineStyle.Dotted: return SharpCells.BorderLineStyle.Dotted;
				case DDR.Common.LineStyle.Double: return SharpCells.BorderLineStyle.Double;
				case DDR.Common.LineStyle.Solid: return ResolveSolid(thickness);
				case DDR.Common.LineStyle.DashDot: return SharpCells.BorderLineStyle.DashDot;
				case DDR.Common.LineStyle.DashDotDot: return SharpCells.BorderLineStyle.DashDotDot;
				case DDR.Common.LineStyle.Transparent: return SharpCells.BorderLineStyle.None;
				default: return SharpCells.BorderLineStyle.None;
			}
		}

		private static int ResolvePixels(double d)
		{
			// Math.Round rounds halves to even by default: 0.75 pt gives 1 px, 1.5 pt gives 2 px,
			// and 0.375 pt gives 0.5, which rounds to 0.
			return Convert.ToInt32(Math.Round(d / POINTSPERINCH * 96));
		}

		/// <summary>
		/// Left and top edges return 2 for weight 3 (Thick, Double) and 1 otherwise; right and
		/// bottom edges return 1 for weight 2 or 3 and 0 otherwise. Example: solid 1.5 pt gives
		/// Medium and weight 2, so 1 on every side. Transparent gives None and weight 1, so 1 on
		/// left and top and 0 on right and bottom.
		/// </summary>
		internal static int GetBorderWidth(DDR.Common.BorderIndex border, DDR.Common.LineStyle lineStyle, double thickness)
		{
			var lineWeight = BorderLineStyleToBorderLineWeight(ToBorderLineStyle(lineStyle, thickness));
			if (border == DDR.Common.BorderIndex.Left || border == DDR.Common.BorderIndex.Top)
			{
				return lineWeight >= 3 ? 2 : 1;
			}
			else
			{
				return lineWeight > 1 ? 1 : 0;
			}
		}

		private static SharpCells.BorderLineStyle ResolveDashed(double thickness)
		{
			// 1 pt rounds to 1 px and stays Dashed; 1.5 pt rounds to 2 px and becomes
			// MediumDashed.
			if (ResolvePixels(thickness) > 1)
				return SharpCells.BorderLineStyle.MediumDashed;

			return SharpCells.BorderLineStyle.Dashed;
		}

		private static SharpCells.BorderLineStyle ResolveSolid(double thickness)
		{
			// 0.75 pt gives 1 px and Thin, 1.5 pt gives 2 px and Medium, and 2.25 pt gives 3 px
			// and Thick. Zero or negative thickness gives Thin.
			var result = ResolvePixels(thickness);
			if (result <= 1)
				return SharpCells.BorderLineStyle.Thin;
			if (result <= 2)
				return SharpCells.BorderLineStyle.Medium;

			return SharpCells.BorderLineStyle.Thick;
		}

		/// <summary>
		/// Every style not named here, None included, counts as weight 1.
		/// </summary>
		private static int BorderLineStyleToBorderLineWeight(SharpCells.BorderLineStyle lineStyle)
		{
			switch (lineStyle)
			{
				case SharpCells.BorderLineStyle.Thick:
				case SharpCells.BorderLineStyle.Double:
					return 3;
				case SharpCells.BorderLineStyle.MediumDashed:
				case SharpCells.BorderLineStyle.Medium:
				case SharpCells.BorderLineStyle.SlantedDashDot:
				case SharpCells.BorderLineStyle.MediumDashDot:
				case SharpCells.BorderLineStyle.MediumDashDotDot:
					return 2;
				default:
					return 1;
			}
		}
	}
}
