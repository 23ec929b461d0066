/*
 * Builds a behavior-service adorner that holds one glyph per chart area, and paints a dashed
 * selection frame with corner circles around each area glyph marked as selected. AreaAdorner
 * creates the Adorner and pre-selects the glyph whose area component matches the given selection.
 * AreaGlyph maps its stored rectangle into the designer's scaled coordinates, relative to the
 * control glyph, and clips it to that glyph. The clipped rectangle is used for both hit testing
 * and painting. A click reaches GetObjectAtPoint, which updates the designer's SelectedItem and
 * invalidates the behavior service so the frame is redrawn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Views;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	internal class AreaAdorner
	{
		public Adorner Adorner { get; }

		public AreaAdorner(DvChartDesigner designer, IEnumerable<Area> areas, IComponent selected)
		{
			Adorner = new Adorner(designer.BehaviorService);

			foreach (var area in areas)
			{
				var glyph = new AreaGlyph(designer, area.Rectangle, area.Component);
				// The static object.Equals is used here, so a null area component also matches a
				// null selection, and every matching area starts out selected.
				if (Equals(area.Component, selected))
					glyph.IsSelected = true;
				Adorner.Glyphs.Add(glyph);
			}
		}
	}

	internal class AreaGlyph : Glyph
	{
		private readonly DvChartDesigner _designer;
		/// <summary>
		/// Holds the area rectangle in unscaled units, relative to the chart control's origin.
		/// Bounds offsets and scales it again on every read.
		/// </summary>
		private readonly Rectangle _bounds;
		private readonly IComponent _component;
		private bool _selected;
		/// <summary>
		/// Sets the radius of the corner handle circles. It is also how far each dashed edge stops
		/// short of a corner.
		/// </summary>
		private const int CornerCircleRadius = 3;

		internal AreaGlyph(DvChartDesigner designer, Rectangle bounds, IComponent component) : base(designer.Behavior)
		{
			_designer = designer;
			_bounds = bounds;
			_component = component;
		}

		public override Rectangle Bounds
		{
			get
			{
				// Converts the control glyph's origin back to unscaled units so it can be added to
				// the unscaled area rectangle, and the sum is then scaled once. For example, if
				// Scale doubles coordinates, a control at (100,40) gives (50,20), area
				// (10,5,30,20) becomes (60,25,30,20) and then (120,50,60,40).
				var pos = _designer.ConversionService.ReverseScale(_designer.ControlGlyph.Bounds).Location;
				var bounds = _bounds;
				bounds.Offset(pos);
                bounds = Rectangle.Round(_designer.ConversionService.Scale(bounds));
				// Clipping keeps the frame and the hit area inside the chart control. An area
				// lying wholly outside becomes an empty rectangle, which Contains never matches.
				bounds.Intersect(_designer.ControlGlyph.Bounds);
				return bounds;
			}
		}

		public IComponent AreaComponent => _component;

		/// <summary>
		/// Reports the chart's component rather than the area's. The area's own component is
		/// exposed through AreaComponent.
		/// </summary>
		public override IComponent Component => _designer.Component;

		public override Cursor GetHitTest(Point point)
		{
			if (!Bounds.Contains(point))
				return null;
			return Behavior.Cursor;
		}

		internal bool IsSelected
		{
			get { return _selected; }
			set { _selected = value; }
		}

		public override void Paint(PaintEventArgs pe)
		{
			// Only selected glyphs draw. The graphics state is saved and restored around the
			// drawing so later glyphs find the surface as it was.
			if (IsSelected)
			{
				var state = pe.Graphics.Save();
				try
				{
					DrawSelection(pe, Bounds);
				}
				finally
				{
					pe.Graphics.Restore(state);
				}
			}
		}

		public override Guid UIContext => CommandGroupIds.DvChartUIContext;

		public override Control ComponentDesigner => _designer;

		internal override object GetObjectAtPoint(Point point)
		{
			// With nothing selected yet, a click selects the chart itself and leaves this glyph
			// unmarked. Any later click selects this area's component, marks the glyph, and
			// invalidates so that Paint draws its frame.
			if (_designer.SelectedItem == null)
			{
				_designer.SelectedItem = _designer.Component;
				return _designer.Component;
			}
			IsSelected = true;
			_designer.SelectedItem = _component;
			_designer.BehaviorService.Invalidate();
			
			return _component;
		}

		/// <summary>
		/// x and y are the top-left corner of a circle centred on the rectangle's top-left corner.
		/// Each dashed edge is inset by the radius at both ends so it meets the circles instead of
		/// crossing them. If the width is under 6 (for example 4), two circles go at the top and
		/// bottom centres (x+2) instead of four corners. A short height is handled the same way,
		/// using the left and right centres.
		/// </summary>
		private static void DrawSelection(PaintEventArgs pe, RectangleF bounds)
		{
			var x = bounds.X - CornerCircleRadius;
			var y = bounds.Y - CornerCircleRadius;
			using var brush = new SolidBrush(Color.Black);
            using var pen = new Pen(brush);
            using var drawLinePen = new Pen(brush);
            drawLinePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;

            pe.Graphics.DrawLine(drawLinePen, bounds.X + CornerCircleRadius, bounds.Y, bounds.X + bounds.Width - CornerCircleRadius, bounds.Y);
            pe.Graphics.DrawLine(drawLinePen, bounds.X + CornerCircleRadius, bounds.Y + bounds.Height, bounds.X + bounds.Width - CornerCircleRadius, bounds.Y + bounds.Height);
            pe.Graphics.DrawLine(drawLinePen, bounds.X, bounds.Y + CornerCircleRadius, bounds.X, bounds.Y + bounds.Height - CornerCircleRadius);
            pe.Graphics.DrawLine(drawLinePen, bounds.X + bounds.Width, bounds.Y + CornerCircleRadius, bounds.X + bounds.Width, bounds.Y + bounds.Height - CornerCircleRadius);
            if (bounds.Width < (CornerCircleRadius * 2))
            {
                DrawCornerCircle(pe.Graphics, pen, x + (bounds.Width / 2), y);
                DrawCornerCircle(pe.Graphics, pen, x + (bounds.Width / 2), y + bounds.Height);
            }
            else if (bounds.Height < (CornerCircleRadius * 2))
            {
                DrawCornerCircle(pe.Graphics, pen, x, y + (bounds.Height / 2));
                DrawCornerCircle(pe.Graphics, pen, x + bounds.Width, y + (bounds.Height / 2));
			}
            else
            {
                DrawCornerCircle(pe.Graphics, pen, x, y);
                DrawCornerCircle(pe.Graphics, pen, x + bounds.Width, y);
                DrawCornerCircle(pe.Graphics, pen, x, y + bounds.Height);
                DrawCornerCircle(pe.Graphics, pen, x + bounds.Width, y + bounds.Height);
            }
		}

		/// <summary>
		/// Draws a circle of diameter 6 with its top-left corner at (x,y). It is filled white
		/// before being outlined so it covers the dashed line underneath.
		/// </summary>
		private static void DrawCornerCircle(Graphics graphics, Pen pen, float x, float y)
		{
			graphics.FillEllipse(Brushes.White, x, y, CornerCircleRadius * 2, CornerCircleRadius * 2);
			graphics.DrawEllipse(pen, x, y, CornerCircleRadius * 2, CornerCircleRadius * 2);
		}
	}
}
