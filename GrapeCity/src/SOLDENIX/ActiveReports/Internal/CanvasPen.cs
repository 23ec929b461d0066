/*
 * A pen whose properties are plain stored values. Clone copies each of them into a new instance,
 * and Apply pushes the color, dash style and width onto a DrawCanvas. The other properties are
 * only stored and cloned.
 */
using System.ComponentModel;
using D = System.Drawing;
using pen = GrapeCity.ActiveReports.Drawing.PenEx;

namespace GrapeCity.ActiveReports.Internal
{
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class CanvasPen : pen
	{
		public override D::Color Color
		{
			get; set;
		}

		public override float Width
		{
			get; set;
		}

		public override GrapeCity.ActiveReports.Drawing.PenStyleEx DashStyle
		{
			get; set;
		}

		public override GrapeCity.ActiveReports.Drawing.PenAlignment Alignment
		{
			get; set;
		}

		public override GrapeCity.ActiveReports.Drawing.LineCap StartCap
		{
			get; set;
		}

		public override GrapeCity.ActiveReports.Drawing.LineCap EndCap
		{
			get; set;
		}

		public override GrapeCity.ActiveReports.Drawing.DashCap DashCap
		{
			get; set;
		}

		public override GrapeCity.ActiveReports.Drawing.LineJoin LineJoin
		{
			get; set;
		}

		public override float[] DashPattern
		{
			get; set;
		}

		public override object Clone()
		{
			return new CanvasPen
			{
				Color = Color,
				Width = Width,
				DashStyle = DashStyle,
				Alignment = Alignment,
				StartCap = StartCap,
				EndCap = EndCap,
				DashCap = DashCap,
				LineJoin = LineJoin,
				DashPattern = DashPattern,
			};
		}

		public
		void Apply(GrapeCity.ActiveReports.Document.Section.DrawCanvas canvas)
		{
			canvas.ForeColor = Color;
			// The background is always set to transparent, whatever the pen holds.
			canvas.BackColor = D::Color.Transparent;
			canvas.PenStyle = Convert(DashStyle);
			// Width is divided by 10 and truncated to a short, so 25.0 gives 2 and any width under
			// 10 gives 0.
			canvas.PenWidth = (short)(Width / 10.0f);
		}

		/// <summary>
		/// Maps each of the five supported dash styles to the canvas style of the same name. Any
		/// other value throws NotSupportedException carrying the style's name, which makes Apply
		/// fail for that pen.
		/// </summary>
		private
		static GrapeCity.ActiveReports.Document.Section.PenStyles Convert(GrapeCity.ActiveReports.Drawing.PenStyleEx style)
		{
			switch (style)
			{
				case GrapeCity.ActiveReports.Drawing.PenStyleEx.Dash:
					return GrapeCity.ActiveReports.Document.Section.PenStyles.Dash;

				case GrapeCity.ActiveReports.Drawing.PenStyleEx.DashDot:
					return GrapeCity.ActiveReports.Document.Section.PenStyles.DashDot;

				case GrapeCity.ActiveReports.Drawing.PenStyleEx.DashDotDot:
					return GrapeCity.ActiveReports.Document.Section.PenStyles.DashDotDot;

				case GrapeCity.ActiveReports.Drawing.PenStyleEx.Dot:
					return GrapeCity.ActiveReports.Document.Section.PenStyles.Dot;

				case GrapeCity.ActiveReports.Drawing.PenStyleEx.Solid:
					return GrapeCity.ActiveReports.Document.Section.PenStyles.Solid;
				default:
					throw new System.NotSupportedException(style.ToString());
			}
		}
	}
}
