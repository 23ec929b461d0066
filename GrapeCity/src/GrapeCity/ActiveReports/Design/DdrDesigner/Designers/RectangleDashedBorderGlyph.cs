/*
 * Draws a black dashed outline that follows the rounded rectangle while a corner handle is being
 * dragged. It takes the in-progress roundings from each `RoundingChanging` notification and
 * requests a repaint.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
  internal sealed class RectangleDashedBorderGlyph : BorderGlyph
  {
    public RectangleDashedBorderGlyph(SmartPanelBehaviorService behaviorService, RectangleRoundingsController roundingsController)
      : base(behaviorService, roundingsController)
    {
      roundingsController.RoundingChanging += RoundingChanging;
    }

    /// <summary>
    /// The repaint is requested even when no event data arrives.
    /// </summary>
    private void RoundingChanging(RoundingChangedEventArgs e)
    {
      if (e != null)
        this.SetRoundings(e.RectangleRoundings);
      this.BehaviorService.Invalidate();
    }

    public override void Paint(PaintEventArgs e)
    {
      GraphicsPath borderPath = CreateBorderPath();
      using (var dashedLinePen = new Pen(Color.Black))
      {
        dashedLinePen.DashStyle = DashStyle.Dash;
        // The dash pattern is five units drawn, then five units of gap.
        dashedLinePen.DashPattern = new float[] {5, 5};
        e.Graphics.DrawPath(dashedLinePen, borderPath);
      }
    }
  }
}
