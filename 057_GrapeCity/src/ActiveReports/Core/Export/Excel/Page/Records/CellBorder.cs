/*
 * An immutable pair of color and spreadsheet line style that serves as a comparable, hashable
 * border value. Because the BorderSpec constructor converts through BorderHelper, two specs whose
 * styles resolve to the same style compare equal.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Export.Excel.DDR.Common;
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	using BorderLineStyle = GrapeCity.SharpCells.BorderLineStyle;
	internal readonly struct CellBorder : FormatBase
	{
		private readonly Color color;
		private readonly BorderLineStyle lineStyle;

		/// <summary>
		/// The default stands for no border: a transparent color with style None.
		/// </summary>
		public CellBorder() : this(new BorderSpec(Color.Transparent, GrapeCity.ActiveReports.Export.Excel.DDR.Common.LineStyle.Transparent, 0))
		{
		}

		public CellBorder(BorderSpec border)
		{
			color = border.Color;
			lineStyle = BorderHelper.ToBorderLineStyle(border.LineStyle, border.LineWeight);
		}

		public Color Color => color;

		public BorderLineStyle LineStyle => lineStyle;

		public override bool Equals(object obj)
		{
			if (obj is CellBorder other)
			{
				return Equals(other);
			}

			return false;
		}

		private bool Equals(FormatBase b)
		{
			// Compares any FormatBase through its Color and LineStyle, but the public Equals only
			// reaches this for another CellBorder.
			return Color.Equals(b.Color) && LineStyle == b.LineStyle;
		}

		public override int GetHashCode()
		{
			// Multiplying the color hash by 397 before the XOR keeps the color and style bits from
			// overlapping directly.
			return (color.GetHashCode() * 397) ^ ((int) lineStyle);
		}
	}
}
