// Written from its caller, the Editor attribute of Backdrop.Gradient: the property grid lists the GradientType
// values through the enum converter, and this editor paints a preview of each gradient direction beside them.
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Win.Editors
{
	/// <summary>
	/// Paints a gradient type as a sample fill in the property grid.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class GradientEditor : UITypeEditor
	{
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override void PaintValue(PaintValueEventArgs e)
		{
			if (!(e.Value is GradientType) || e.Bounds.Width <= 0 || e.Bounds.Height <= 0)
				return;
			// The backdrop's own colours are shown when the grid edits a Backdrop; otherwise a neutral pair.
			Color color1 = Color.DarkBlue;
			Color color2 = Color.White;
			Backdrop backdrop = e.Context != null ? e.Context.Instance as Backdrop : null;
			if (backdrop != null)
			{
				color1 = backdrop.Color;
				color2 = backdrop.Color2;
			}
			using (Brush brush = CreateBrush((GradientType)e.Value, e.Bounds, color1, color2))
				e.Graphics.FillRectangle(brush, e.Bounds);
		}

		private static Brush CreateBrush(GradientType type, Rectangle bounds, Color color1, Color color2)
		{
			switch (type)
			{
				case GradientType.Horizontal:
					return new LinearGradientBrush(bounds, color1, color2, LinearGradientMode.Horizontal);
				case GradientType.DiagonalDown:
					return new LinearGradientBrush(bounds, color1, color2, LinearGradientMode.ForwardDiagonal);
				case GradientType.DiagonalUp:
					return new LinearGradientBrush(bounds, color1, color2, LinearGradientMode.BackwardDiagonal);
				case GradientType.FromCenter:
				case GradientType.FromCorner:
					{
						GraphicsPath path = new GraphicsPath();
						path.AddRectangle(bounds);
						PathGradientBrush brush = new PathGradientBrush(path);
						brush.CenterPoint = type == GradientType.FromCenter
							? new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f)
							: new PointF(bounds.X, bounds.Y);
						brush.CenterColor = color1;
						brush.SurroundColors = new[] { color2 };
						return brush;
					}
				default:
					return new LinearGradientBrush(bounds, color1, color2, LinearGradientMode.Vertical);
			}
		}
	}
}
