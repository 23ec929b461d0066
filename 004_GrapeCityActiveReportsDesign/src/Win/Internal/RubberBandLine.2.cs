/*
 * Draws a dotted line between two points as a decoration item and reports the area it covers so
 * that area can be repainted.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal sealed class RubberBandLine : IDecorationItem
{
    private readonly Point _start;
    private readonly Point _end;
    public RubberBandLine(Point start, Point end)
    {
        // With Shift held, the line snaps to its longer axis. For example, start (10,10) and end
        // (30,15) give xdif 20 and ydif 5, so the end becomes (30,10). A tie makes the line
        // vertical.
        if (BehaviorService.IsShiftPressed)
        {
            int xdif = Math.Abs(end.X - start.X);
            int ydif = Math.Abs(end.Y - start.Y);
            if (xdif > ydif)
                end.Y = start.Y;
            else
                end.X = start.X;
        }
        _start = start;
        _end = end;
    }

    public void PaintImpl(Graphics graphics)
    {
        Pen dotted = DecorationStyles.RubberPen;
        graphics.DrawLine(dotted, _start, _end);
    }

    public void UpdateScreenArea(IInvalidAreaContainer path)
    {
        Point pt = new Point(Math.Min(_start.X, _end.X), Math.Min(_start.Y, _end.Y));
        // Adding 1 keeps a horizontal, vertical or zero-length line inside a rectangle at least
        // one pixel wide and high.
        Rectangle rect = new Rectangle(pt, new Size(Math.Abs(_start.X - _end.X) + 1, Math.Abs(_start.Y - _end.Y) + 1));
        path.AddRectangle(rect);
    }
}
