/*
 * Holds two drawing helpers. One builds a closed rectangle outline with any chosen corners
 * rounded; the other applies an action to a control and every control nested under it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal static class GraphicsHelpers
  {
    /// <summary>
    /// Traces the outline clockwise from the top-left. At each rounded corner it adds a quarter arc
    /// of an ellipse 2w wide and 2h high, and the next edge starts w or h in from that corner. At a
    /// square corner the edges meet at the rectangle's corner point. Example: r = (0,0,100,50), w =
    /// h = 10, all corners rounded gives an arc in box (0,0,20,20) from 180°, a top edge from
    /// (10,0) to (90,0), an arc in box (80,0,20,20) from 270°, then a right edge from (100,10) to
    /// (100,40).
    /// </summary>
    internal static GraphicsPath MakeRoundedRect(
      RectangleF r,
      float w,
      float h,
      bool r_tl,
      bool r_tr,
      bool r_br,
      bool r_bl)
    {
      GraphicsPath graphicsPath = new GraphicsPath();
      PointF pointF1;
      if (r_tl)
      {
        RectangleF rect = new RectangleF(r.X, r.Y, 2f * w, 2f * h);
        graphicsPath.AddArc(rect, 180f, 90f);
        pointF1 = new PointF(r.X + w, r.Y);
      }
      else
        pointF1 = new PointF(r.X, r.Y);
      PointF pointF2 = r_tr ? new PointF(r.Right - w, r.Y) : new PointF(r.Right, r.Y);
      graphicsPath.AddLine(pointF1, pointF2);
      if (r_tr)
      {
        RectangleF rect = new RectangleF(r.Right - 2f * w, r.Y, 2f * w, 2f * h);
        graphicsPath.AddArc(rect, 270f, 90f);
        pointF1 = new PointF(r.Right, r.Y + h);
      }
      else
        pointF1 = new PointF(r.Right, r.Y);
      PointF pointF3 = r_br ? new PointF(r.Right, r.Bottom - h) : new PointF(r.Right, r.Bottom);
      graphicsPath.AddLine(pointF1, pointF3);
      if (r_br)
      {
        RectangleF rect = new RectangleF(r.Right - 2f * w, r.Bottom - 2f * h, 2f * w, 2f * h);
        graphicsPath.AddArc(rect, 0.0f, 90f);
        pointF1 = new PointF(r.Right - w, r.Bottom);
      }
      else
        pointF1 = new PointF(r.Right, r.Bottom);
      PointF pointF4 = r_bl ? new PointF(r.X + w, r.Bottom) : new PointF(r.X, r.Bottom);
      graphicsPath.AddLine(pointF1, pointF4);
      if (r_bl)
      {
        RectangleF rect = new RectangleF(r.X, r.Bottom - 2f * h, 2f * w, 2f * h);
        graphicsPath.AddArc(rect, 90f, 90f);
        pointF1 = new PointF(r.X, r.Bottom - h);
      }
      else
        pointF1 = new PointF(r.X, r.Bottom);
      PointF pointF5 = r_tl ? new PointF(r.X, r.Y + h) : new PointF(r.X, r.Y);
      graphicsPath.AddLine(pointF1, pointF5);
      graphicsPath.CloseFigure();
      return graphicsPath;
    }

    /// <summary>
    /// Walks depth-first, running the action on a parent before its children; a null control does
    /// nothing.
    /// </summary>
    public static void VisitAllControls(this Control control, Action<Control> action)
    {
      if (control == null)
        return;
      action(control);
      foreach (Control control1 in control.Controls)
        GraphicsHelpers.VisitAllControls(control1, action);
    }
  }
}
