/*
 * Contract the designer uses for snapping during moves and resizes. Begin and End capture calls
 * bracket a gesture, while ConstrainedDelta and IsSnappingToLine expose the result of the latest
 * snapped step.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface DesignSurfaceConstraintsService
    {
        GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Behavior SizeMoveBehaviour { get; }
        SizeF ConstrainedDelta { get; }
        bool IsSnappingToLine { get; }
        SnapResult2 MoveResult {get;}
        void BeginResizeCapture(MouseButtons button, Point location);
        void EndResizeCapture(MouseButtons button, Point location);
        void BeginMoveCapture(MouseButtons button, Point location);
        void EndMoveCapture(MouseButtons button, Point location);
    }
}
