/*
 * A selectable overlay for one chart area inside the chart body. Its rectangle is kept relative to
 * the chart in unscaled units and converted to display coordinates on every Bounds read. A click
 * first selects the whole chart, and a later click selects this area. When selected, Paint draws a
 * dashed outline with corner handles.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Commanding;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Helpers.ChartHelper;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal partial class AreaGlyph : Glyph
    {
        /// <summary>
        /// bounds is relative to the chart's top-left corner and is in unscaled units.
        /// </summary>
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
                // Offsets the area by the chart's unscaled location, scales the result to display
                // coordinates, and clips it to the chart glyph so the area never extends outside
                // the chart body.
                var start = _designer.ConversionService.ReverseScale(_designer.ControlGlyph.Bounds).Location;
                var r = _bounds;
                r.Offset(start);
                r = Rectangle.Round(_designer.ConversionService.Scale(r));
                r.Intersect(_designer.ControlGlyph.Bounds);
                return r;
            }
        }

        public IComponent AreaComponent => _component;

        public override IComponent Component => _designer.Component;

        /// <summary>
        /// Returns null outside the area so the point can be tested against other glyphs.
        /// </summary>
        public override Cursor? GetHitTest(Point point)
        {
            if (!Bounds.Contains(point))
                return null;
            return Behavior.Cursor;
        }

        internal bool IsSelected
        {
            get => _selected;
            set => _selected = value;
        }

        public override void Paint(PaintEventArgs pe)
        {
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

        public override Guid UIContext => DesignUIContexts.DvChartUIContext;

        public override Control ComponentDesigner => _designer;

        /// <summary>
        /// If nothing is selected yet, the click selects the whole chart. Otherwise this area is
        /// marked selected, becomes the designer's selected item, and the adorners are repainted.
        /// </summary>
        internal override object? GetObjectAtPoint(Point p)
        {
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
        /// The dashed edges stop 3 units short of each corner to leave room for the 6×6 handles.
        /// lftx and topy are offset by 3 so each handle is centered on its point.
        /// </summary>
        private static void DrawSelection(PaintEventArgs e, RectangleF r)
        {
            var lftx = r.X - 3;
            var topy = r.Y - 3;
            using var brush = new SolidBrush(Color.Black);
            using var pen = new Pen(brush);
            using var pen2 = new Pen(brush)
            {
                DashStyle = DashStyle.Dash
            };
            e.Graphics.DrawLine(pen2, r.X + 3, r.Y, r.X + r.Width - 3, r.Y);
            e.Graphics.DrawLine(pen2, r.X + 3, r.Y + r.Height, r.X + r.Width - 3, r.Y + r.Height);
            e.Graphics.DrawLine(pen2, r.X, r.Y + 3, r.X, r.Y + r.Height - 3);
            e.Graphics.DrawLine(pen2, r.X + r.Width, r.Y + 3, r.X + r.Width, r.Y + r.Height - 3);
            // When the area is narrower or flatter than one handle, only two handles are drawn, at
            // the middle of the long sides, because four would overlap.
            if (r.Width < 6)
            {
                DrawCornerCircle(e.Graphics, pen, lftx + r.Width / 2, topy);
                DrawCornerCircle(e.Graphics, pen, lftx + r.Width / 2, topy + r.Height);
            }
            else if (r.Height < 6)
            {
                DrawCornerCircle(e.Graphics, pen, lftx, topy + r.Height / 2);
                DrawCornerCircle(e.Graphics, pen, lftx + r.Width, topy + r.Height / 2);
            }
            else
            {
                DrawCornerCircle(e.Graphics, pen, lftx, topy);
                DrawCornerCircle(e.Graphics, pen, lftx + r.Width, topy);
                DrawCornerCircle(e.Graphics, pen, lftx, topy + r.Height);
                DrawCornerCircle(e.Graphics, pen, lftx + r.Width, topy + r.Height);
            }
        }

        /// <summary>
        /// The white fill keeps the chart from showing through the handle before the outline is
        /// drawn.
        /// </summary>
        private static void DrawCornerCircle(Graphics g, Pen pen, float x, float y)
        {
            g.FillEllipse(Brushes.White, x, y, 6, 6);
            g.DrawEllipse(pen, x, y, 6, 6);
        }
    }
}
