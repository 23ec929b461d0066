// Written from its caller, the Editor attribute of Backdrop.Pattern: the property grid lists the HatchStyle
// values through the enum converter, and this editor paints each hatch beside them (the chart's HatchStyle has
// the names and values of GDI+'s, so it is cast for drawing as the GDI canvas does).
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Win.Editors
{
	/// <summary>
	/// Paints a pattern as a hatch sample in the property grid.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class PatternEditor : UITypeEditor
	{
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override void PaintValue(PaintValueEventArgs e)
		{
			if (!(e.Value is GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle))
				return;
			// The backdrop's colours are used when the grid edits a Backdrop: Color draws the hatch over Color2.
			Color foreColor = Color.Black;
			Color backColor = Color.White;
			Backdrop backdrop = e.Context != null ? e.Context.Instance as Backdrop : null;
			if (backdrop != null)
			{
				foreColor = backdrop.Color;
				backColor = backdrop.Color2;
			}
			using (Brush brush = new HatchBrush((HatchStyle)(GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle)e.Value, foreColor, backColor))
				e.Graphics.FillRectangle(brush, e.Bounds);
		}
	}
}
