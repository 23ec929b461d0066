/*
 * Tracks a mouse-driven move or resize. Begin and End calls bracket each gesture, and between them
 * the behavior, constrained delta, snap-line flag and snap result describe its state.
 */
#nullable disable
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal interface IMoveResizeCapture
  {
    GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Behavior SizeMoveBehaviour
    {
      get;
    }
    SizeF ConstrainedDelta
    {
      get;
    }
    bool IsSnappingToLine
    {
      get;
    }

    SnapResult MoveResult
    {
      get;
    }

    void BeginResizeCapture(MouseButtons buttons, Point p);

    void EndResizeCapture(MouseButtons buttons, Point p);

    void BeginMoveCapture(MouseButtons buttons, Point p);

    void EndMoveCapture(MouseButtons buttons, Point p);
  }
}
