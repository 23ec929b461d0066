/*
 * Draws a straight snap line between two view points, in a colour that depends on the line's type.
 * For lines with no type-specific colour, it finds the section under the start point and contrasts
 * with that section's back colour. UpdateScreenArea reports the box spanned by the two points so
 * the line is repainted.
 */
using System;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
    /// <summary>
    /// Represents a line on the design surface with one of the following colors:
    /// 1. <see cref="Defaults.DecorationColor"/> for <see cref="SnapLineType.Control"/>
    /// 2. <see cref="Defaults.BaseLineColor"/> for <see cref="SnapLineType.Baseline"/>
    /// 3. <see cref="Defaults.SizeBorderColor"/> for <see cref="SnapLineType.SizeBorder"/>
    /// 4. the bounds snap line color, contrasted with the section back color, for other types
    /// </summary>
    internal sealed class SnapLine : DecorationItem
    {
        public SnapLine(SnapLineType type, Point start, Point end,DesignSurfaceView designSurfaceView)
        {
            _type = type;
            _start = start;
            _end = end;
            _designSurfaceView = designSurfaceView;
        }

        #region IDecorationItem Members

        public override void PaintImpl(Graphics graphics)
        {
            using (Pen pen = CreateSnapLinePen(_type))
                graphics.DrawLine(pen, _start, _end);
        }

        public override void UpdateScreenArea(IInvalidAreaContainer container)
        {
            Point topLeftCorner = _start;
            // Positive differences mean the end lies left of or above the start; the corner is
            // moved back by that amount, so start (10,5) and end (4,5) give corner (4,5) and size
            // (6,0).
            int widthOfLine = _start.X - _end.X;
            int heightOfLine = _start.Y - _end.Y;

            if (widthOfLine > 0)
            {
                topLeftCorner.X -= widthOfLine;
            }
            if (heightOfLine > 0)
            {
                topLeftCorner.Y -= heightOfLine;
            }

            container.AddRectangle(new Rectangle(
                topLeftCorner,
                new Size(Math.Abs(widthOfLine), Math.Abs(heightOfLine))
            ));
        }

        #endregion

        /// <summary>
        /// A new pen is made on each paint and disposed by the caller's using block; only Control
        /// lines use the wider decoration pen width.
        /// </summary>
        private Pen CreateSnapLinePen(SnapLineType type)
        {
            switch (type)
            {
                case SnapLineType.Control:
                    return new Pen(Defaults.DecorationColor, Defaults.DecorationPenWidth);

                case SnapLineType.Baseline:
                    return new Pen(Defaults.BaseLineColor);

                case SnapLineType.SizeBorder:
                    return new Pen(Defaults.SizeBorderColor);

                default:
                    // With no section found, Color.Empty is passed, which keeps the plain bounds
                    // colour without any contrast check.
                    SectionSurface section = LocateSection(_designSurfaceView);
                    return new Pen(Defaults.GetBoundsSnapLineColor(section != null ? section.Section.BackColor : Color.Empty));
            }
        }

        private SectionSurface LocateSection(DesignSurfaceView designSurfaceView)
        {
            if (designSurfaceView == null)
                return null;
            // Section bounds are grown by 2 on each side so a line starting on a section edge
            // still matches; when several sections match, the first in the item list wins.
            return designSurfaceView.Items.OfType<SectionSurface>()
                .Select(b => new {surfaceItem = b, bounds = Rectangle.Inflate(b.Bounds, 2, 2)})
                .Where(c => c.bounds.Contains(_start))
                .Select(d=>d.surfaceItem)
                .FirstOrDefault();
        }

        private readonly SnapLineType _type;
        private readonly Point _start;
        private readonly Point _end;
        private readonly DesignSurfaceView _designSurfaceView;
    }
}
