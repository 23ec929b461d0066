/*
 * Draws and hit-tests one chart area inside the chart control's designer glyph. Bounds turns the
 * stored area rectangle, which is relative to the control, into scaled adorner coordinates clipped
 * to the control glyph. Paint draws a dashed frame with white corner circles only while IsSelected
 * is set. GetObjectAtPoint changes the designer's selection: a click with nothing selected selects
 * the chart component, and a later click selects this area's component and repaints so the frame
 * shows.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    /// <summary>
    /// Glyph for a chart area.
    /// </summary>
    internal class AreaGlyph : Glyph
    {
        /// <summary>
        /// Chart designer.
        /// </summary>
        private readonly DvChartDesigner _designer;

        /// <summary>
        /// Chart area bounds.
        /// </summary>
        private readonly Rectangle _bounds;

        /// <summary>
        /// Chart area component.
        /// </summary>
        private readonly IComponent _component;

        /// <summary>
        /// Indicates whether the glyph has been selected.
        /// </summary>
        private bool _selected;

        /// <summary>
        /// Radius of the corner handles in pixels. The dashed edges stop this far short of each
        /// corner so they meet the circles, which are 2 * 3 = 6 pixels across.
        /// </summary>
        private const int CornerCircleRadius = 3;

        internal AreaGlyph(DvChartDesigner designer, Rectangle bounds, IComponent component) : base(designer.Behavior)
        {
            _designer = designer;
            _bounds = bounds;
            _component = component;
        }

        /// <summary>
        /// Gets whether this area is selected. 
        /// </summary>
        internal bool IsSelected
        {
            get => _selected;
            set => _selected = value;
        }

        public override Rectangle Bounds
        {
            get
            {
                // Get the control's location corresponding to the (0, 0) for 
                // the given DvChartDesigner.
                Point cc = _designer.ConversionService.ReverseScale(_designer.ControlGlyph.Bounds).Location;
                // Apply the area's coordinates over the control's location.
                Rectangle bounds = _bounds;
                // The area rectangle and the control origin are both unscaled here, so the offset
                // gives an absolute unscaled rectangle: an area at (10, 5) on a control at (100,
                // 40) becomes (110, 45).
                bounds.Offset(cc);
                // Scales back to the zoomed display and rounds to whole pixels so it matches the
                // scaled control glyph bounds.
                bounds = Rectangle.Round(_designer.ConversionService.Scale(bounds));
                // Clips to the control glyph, so any part of the area outside the chart is neither
                // drawn nor hit. With no overlap the result is empty and Contains is false for
                // every point.
                bounds.Intersect(_designer.ControlGlyph.Bounds);
                return bounds;
            }
        }

        /// <summary>
        /// Gets area component.
        /// </summary>
        public IComponent AreaComponent => _component;

        /// <summary>
        /// Reports the chart's own component to the behavior system. The area's component is
        /// exposed separately through AreaComponent.
        /// </summary>
        public override IComponent Component => _designer.Component;

        /// <summary>
        /// Gets the mouse cursor for a special point.
        /// </summary>
        /// <param name="point">Mouse location.</param>
        /// <returns>Cursor displayed by mouse.</returns>
        public override Cursor GetHitTest(Point point)
        {
            // Returning null outside the bounds lets other glyphs claim the point.
            if (!Bounds.Contains(point))
            {
                return null;
            }

            return Behavior.Cursor;
        }

        public override void Paint(PaintEventArgs pe)
        {
            if (IsSelected)
            {
                // Saving and restoring the Graphics state leaves it unchanged for glyphs painted
                // afterwards, even if drawing throws.
                GraphicsState gState = pe.Graphics.Save();
                try
                {
                    DrawSelection(pe, Bounds);
                }
                finally
                {
                    pe.Graphics.Restore(gState);
                }
            }
        }

        public override Guid UIContext => UIContexts.DvChartUIContext;

        public override Control ComponentDesigner => _designer;

        internal override object GetObjectAtPoint(Point position)
        {
            // With nothing selected, the first click selects the whole chart and leaves this glyph
            // unselected. Only a later click reaches the area below.
            if (_designer.SelectedItem == null)
            {
                _designer.SelectedItem = _designer.Component;
                return _designer.Component;
            }

            IsSelected = true;
            _designer.SelectedItem = _component;
            // Repaints the adorner so the newly selected frame is drawn.
            _designer.BehaviorService.Invalidate();
            return _component;
        }

        /// <summary>
        /// x and y are offset by the radius so each circle's bounding box centres on the corner it
        /// is drawn at.
        /// </summary>
        private static void DrawSelection(PaintEventArgs pe, RectangleF rectangle)
        {
            float x = rectangle.X - CornerCircleRadius;
            float y = rectangle.Y - CornerCircleRadius;

            using var brush = new SolidBrush(Color.Black);
            using var pen = new Pen(brush);
            using var dashPen = new Pen(brush) {DashStyle = DashStyle.Dash};

            //DrawDashedRect
            pe.Graphics.DrawLine(dashPen, rectangle.X + CornerCircleRadius, rectangle.Y,
                rectangle.X + rectangle.Width - CornerCircleRadius, rectangle.Y);
            pe.Graphics.DrawLine(dashPen, rectangle.X + CornerCircleRadius, rectangle.Y + rectangle.Height,
                rectangle.X + rectangle.Width - CornerCircleRadius, rectangle.Y + rectangle.Height);
            pe.Graphics.DrawLine(dashPen, rectangle.X, rectangle.Y + CornerCircleRadius, rectangle.X,
                rectangle.Y + rectangle.Height - CornerCircleRadius);
            pe.Graphics.DrawLine(dashPen, rectangle.X + rectangle.Width, rectangle.Y + CornerCircleRadius,
                rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height - CornerCircleRadius);

            //DrawCornerCircles
            if (rectangle.Width < 6)
            {
                DrawCornerCircle(pe.Graphics, pen, x + rectangle.Width / 2, y);
                DrawCornerCircle(pe.Graphics, pen, x + rectangle.Width / 2, y + rectangle.Height);
                return;
            }

            // Under 6 pixels tall, one circle is centred on the left edge and another on the right
            // edge.
            if (rectangle.Height < 6)
            {
                DrawCornerCircle(pe.Graphics, pen, x, y + rectangle.Height / 2);
                DrawCornerCircle(pe.Graphics, pen, x + rectangle.Width, y + rectangle.Height / 2);
                return;
            }

            DrawCornerCircle(pe.Graphics, pen, x, y);
            DrawCornerCircle(pe.Graphics, pen, x + rectangle.Width, y);
            DrawCornerCircle(pe.Graphics, pen, x, y + rectangle.Height);
            DrawCornerCircle(pe.Graphics, pen, x + rectangle.Width, y + rectangle.Height);
        }

        /// <summary>
        /// Fills white before outlining, so the circle hides the frame line beneath it.
        /// </summary>
        private static void DrawCornerCircle(Graphics graph, Pen pen, float x, float y)
        {
            graph.FillEllipse(Brushes.White, x, y, 2 * CornerCircleRadius, 2 * CornerCircleRadius);
            graph.DrawEllipse(pen, x, y, 2 * CornerCircleRadius, 2 * CornerCircleRadius);
        }
    }
}
