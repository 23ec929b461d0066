using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	/// <summary>
	/// User Interface for current area.
	/// </summary>
	internal class AreaGlyph : Glyph
	{
		private readonly DvChartDesigner _designer;
		private readonly Rectangle _bounds;
		private readonly IComponent _component;
		private bool _selected;

		/// <summary>
		/// The radius of the small circle that draws at the corners of the control.
		/// </summary>
		private const int CornerCircleRadius = 3;

		internal AreaGlyph(DvChartDesigner designer, Rectangle rect, IComponent component) : base(designer.Behavior)
		{
			_designer = designer;
			_bounds = rect;
			_component = component;
		}

		/// <summary>
		/// Gets the location and size of the component.
		/// </summary>
		public override Rectangle Bounds
		{
			get
			{
				// Areas are stored relative to the chart in unscaled units; the control origin is
				// unscaled, added, and the sum scaled back to screen space.
				var location = _designer.ConversionService.ReverseScale(_designer.ControlGlyph.Bounds).Location;
				var rect = _bounds;
				(rect.X, rect.Y) = (rect.X + location.X, rect.Y + location.Y);
				
				rect = Rectangle.Round(_designer.ConversionService.Scale(rect));
				// Clipped to the control, so an area reaching past the chart never paints or
				// hit-tests outside it.
				rect.Intersect(_designer.ControlGlyph.Bounds);

				return rect;
			}
		}

		/// <summary>
		/// Gets associated area.
		/// </summary>
		public IComponent AreaComponent => _component;
		
		/// <inheritdoc />
		public override IComponent Component => _designer.Component;

		/// <inheritdoc />
		public override Cursor GetHitTest(Point p)
		{
			return !Bounds.Contains(p) ? null : Behavior.Cursor;
		}

		/// <summary>
		/// Gets or sets value indicating whether this control is selected or not.
		/// </summary>
		internal bool IsSelected
		{
			get { return _selected; }
			set
			{
				// Clear every other area first, so at most one glyph is selected at a time.
				if (value)
				{
					// selection is unique
					_designer.ResetAreaSelection();
				}
				_selected = value;
			}
		}

		/// <inheritdoc />
		public override void Paint(PaintEventArgs e)
		{
			// Only the selected area is outlined; others draw nothing.
			if (!IsSelected) return;
			
			// Graphics state is saved and restored so pens and transforms used here never leak
			// into later glyph painting.
			var state = e.Graphics.Save();
			try
			{
				DrawSelection(e, Bounds);
			}
			finally
			{
				e.Graphics.Restore(state);
			}
		}

		/// <inheritdoc />
		public override System.Guid UIContext => GrapeCity.ActiveReports.Design.Win.Internal.UIContexts.DvChartUIContext;

		/// <inheritdoc />
		public override Control ComponentDesigner => _designer;

		internal override object GetObjectAtPoint(Point pt)
		{
			// hit on this
			if (_designer.SelectedItem == null)
			{
				_designer.SelectedItem = _designer.Component;
				return _designer.Component;
			}

			IsSelected = true;

			// update support service
			_designer.SelectedItem = _component;
			// Redraws so the old selection outline is erased and the new one drawn.
			_designer.BehaviorService.Invalidate();

			return _component;
		}

		/// <summary>
		/// Draws a selection around the edges of a <see cref="Rectangle"/>.
		/// </summary>
		private static void DrawSelection(PaintEventArgs pevent, RectangleF r)
		{
			// Circles are drawn from their top-left, so shifting by the radius centres them on the
			// corner.
			var x = r.X - CornerCircleRadius;
			var y = r.Y - CornerCircleRadius;

			using var brush = new SolidBrush(Color.Black);
			using var circlePen = new Pen(brush);
			using var dotPen = new Pen(brush)
			{
				DashStyle = DashStyle.Dash
			};

			// Have to protect for the range of x and y to avoid overplay.
			pevent.Graphics.DrawLine(dotPen, r.X + CornerCircleRadius, r.Y, r.X + r.Width - CornerCircleRadius, r.Y);
			pevent.Graphics.DrawLine(dotPen, r.X + CornerCircleRadius, r.Y + r.Height, r.X + r.Width - CornerCircleRadius, r.Y + r.Height);
			pevent.Graphics.DrawLine(dotPen, r.X, r.Y + CornerCircleRadius, r.X, r.Y + r.Height - CornerCircleRadius);
			pevent.Graphics.DrawLine(dotPen, r.X + r.Width, r.Y + CornerCircleRadius, r.X + r.Width, r.Y + r.Height - CornerCircleRadius);

			// Narrower than one circle (6 px): four corner circles would overlap, so one circle is
			// drawn at the top and bottom centres.
			if (r.Width < 2 * CornerCircleRadius)
			{
				DrawCornerCircle(pevent.Graphics, circlePen, x + r.Width / 2, y);
				DrawCornerCircle(pevent.Graphics, circlePen, x + r.Width / 2, y + r.Height);
				return;
			}
			// Same for a flat area, with circles at the left and right middles.
			if (r.Height < 2 * CornerCircleRadius)
			{
				DrawCornerCircle(pevent.Graphics, circlePen, x, y + r.Height / 2);
				DrawCornerCircle(pevent.Graphics, circlePen, x + r.Width, y + r.Height / 2);
				return;
			}
			DrawCornerCircle(pevent.Graphics, circlePen, x, y);
			DrawCornerCircle(pevent.Graphics, circlePen, x + r.Width, y);
			DrawCornerCircle(pevent.Graphics, circlePen, x, y + r.Height);
			DrawCornerCircle(pevent.Graphics, circlePen, x + r.Width, y + r.Height);
		}

		/// <summary>
		/// Draws a circle inside a rectangular area.
		/// </summary>
		private static void DrawCornerCircle(Graphics graphics, Pen pen, float x, float y)
		{
			graphics.FillEllipse(Brushes.White, x, y, 2 * CornerCircleRadius, 2 * CornerCircleRadius);
			graphics.DrawEllipse(pen, x, y, 2 * CornerCircleRadius, 2 * CornerCircleRadius);
		}
	}
}
