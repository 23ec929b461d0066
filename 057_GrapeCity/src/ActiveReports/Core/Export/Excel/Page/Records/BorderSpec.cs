using System.Drawing;
using GrapeCity.ActiveReports.Export.Excel.DDR.Common;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (CellBorder, BorderHelper.ApplyBorder, CellRange2.SetBorders): one side's border as the
	/// page export hands it to a cell, a colour, a line style and a line weight in points.
	/// </summary>
	internal readonly struct BorderSpec
	{
		public BorderSpec(Color color, LineStyle lineStyle, double lineWeight)
		{
			Color = color;
			LineStyle = lineStyle;
			LineWeight = lineWeight;
		}

		public Color Color { get; }

		public LineStyle LineStyle { get; }

		public double LineWeight { get; }
	}
}
