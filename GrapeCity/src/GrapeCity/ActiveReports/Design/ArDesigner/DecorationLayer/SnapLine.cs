/*
 * Draws one snap line between two screen points with a pen chosen by its type. Control lines use
 * the decoration color at width 2, and baseline and size-border lines use fixed colors. Every
 * other type uses the bounds color, adjusted for contrast against the back color of the section
 * surface under the line's start point.
 */
using System;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
	internal sealed class SnapLine : DecorationItem
	{
		private readonly Point _start;

		private readonly Point _end;

		private readonly SnapLineType _type;

		private readonly DesignSurfaceView _designSurfaceView;

		public SnapLine(SnapLineType type, Point start, Point end, DesignSurfaceView designSurfaceView)
		{
			this._type = type;
			this._start = start;
			this._end = end;
			this._designSurfaceView = designSurfaceView;
		}

		public override void PaintImpl(Graphics graphic)
		{
			using (Pen pen = this.CreateSnapLinePen(this._type))
			{
				graphic.DrawLine(pen, this._start, this._end);
			}
		}

		/// <summary>
		/// Builds the rectangle spanned by the two points, using the smaller X and Y as its corner:
		/// (50,10) to (20,10) gives corner (20,10) and size 30×0.
		/// </summary>
		public override void UpdateScreenArea(IInvalidAreaContainer container)
		{
			Point point = this._start;
			int deltaX = this._start.X - this._end.X;
			int deltaY = this._start.Y - this._end.Y;
			if (deltaX > 0)
			{
				point.X -= deltaX;
			}
			if (deltaY > 0)
			{
				point.Y -= deltaY;
			}
			container.AddRectangle(new Rectangle(point, new Size(Math.Abs(deltaX), Math.Abs(deltaY))));
		}

		private Pen CreateSnapLinePen(SnapLineType snapLineType)
		{
			Color penColor;
			switch (snapLineType)
			{
			case SnapLineType.Control:
				// Control lines return here with a 2-pixel pen; the other types get a
				// default-width pen in the chosen color.
				return new Pen(Defaults.DecorationColor, 2f);
			case SnapLineType.Baseline:
				penColor = Defaults.BaseLineColor;
				break;
			case SnapLineType.SizeBorder:
				penColor = Defaults.SizeBorderColor;
				break;
			default:
			{
				SectionSurface section = this.LocateSection(this._designSurfaceView);
				penColor = Defaults.GetBoundsSnapLineColor((section != null) ? section.Section.BackColor : Color.Empty);
				break;
			}
			}
			return new Pen(penColor);
		}

		private SectionSurface LocateSection(DesignSurfaceView designView)
		{
			if (designView == null)
			{
				return null;
			}
			// Each section's bounds are inflated by 2 pixels on every side, so a start point on a
			// section border still matches. The first match is used, and null is returned when
			// none contains the point.
			return designView.Items.OfType<SectionSurface>().Select((SectionSurface surfaceItem) => new
			{
				surfaceItem,
				bounds = Rectangle.Inflate(surfaceItem.Bounds, 2, 2)
			}).Where(v => v.bounds.Contains(this._start)).Select(v => v.surfaceItem).FirstOrDefault<SectionSurface>();
		}
	}
}
