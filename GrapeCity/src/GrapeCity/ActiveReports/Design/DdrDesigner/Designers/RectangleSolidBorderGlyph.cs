/*
 * Draws the committed rounded outline with a solid black pen. It refreshes the outline only from
 * `RoundingChanged`, which is raised when a drag is released, and not from the in-progress
 * notifications.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
  internal sealed class RectangleSolidBorderGlyph : BorderGlyph
  {
    public RectangleSolidBorderGlyph(SmartPanelBehaviorService behaviorService, RectangleRoundingsController roundingsController)
      : base(behaviorService, roundingsController)
    {
      roundingsController.RoundingChanged += RoundingChanged;
    }

    /// <summary>
    /// The repaint is requested even when no event data arrives.
    /// </summary>
    private void RoundingChanged(RoundingChangedEventArgs e)
    {
      if (e != null)
        this.SetRoundings(e.RectangleRoundings);
      this.BehaviorService.Invalidate();
    }

    public override void Paint(PaintEventArgs e)
    {
      var borderPath = CreateBorderPath();
      using (Pen solidLinePen = new Pen(Color.Black))
      {
        e.Graphics.DrawPath(solidLinePen, borderPath);
      }
    }
  }
}
