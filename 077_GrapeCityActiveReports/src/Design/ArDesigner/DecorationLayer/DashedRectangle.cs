/*
 * Shows a rectangular selection region as a dashed outline of grey round-capped dashes with 1.5
 * width, drawn at the bounds given once at construction; the same bounds are reported for
 * invalidation.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
	/// <summary>
	/// Provides visual indication of the selected region, i.e. rectangular selection of controls.
	/// </summary>
	internal sealed class DashedRectangle : DecorationItem
	{
		private readonly Rectangle _bounds;
		private readonly Color _color = SystemColors.ControlDark;

		public DashedRectangle(Rectangle bounds)
		{
			_bounds = bounds;
		}

		#region IDecorationItem Members
		public override void PaintImpl(Graphics graphics)
		{
			// The pen is created on each paint and disposed right after the rectangle is drawn.
			using (Pen pen = new Pen(_color, 1.5f))
			{
				pen.DashStyle = DashStyle.Dash;
				pen.DashCap = DashCap.Round;
				graphics.DrawRectangle(pen, _bounds);
			}
		}

		public override void UpdateScreenArea(IInvalidAreaContainer container)
		{
			container.AddRectangle(_bounds);
		}
		#endregion
	}
}
