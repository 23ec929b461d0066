/*
 * Constrains resizing and moving on the design surface. Callers open and close each resize or move
 * capture with a Begin and End call that takes the mouse button and location. While a capture
 * runs, the service exposes the constrained move delta, whether the item is snapping to a line,
 * and the SnapResult of the move. SizeMoveBehaviour gives the behavior that drives sizing and
 * moving.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Behavior.SizeMove
{
    using SnapResult = GrapeCity.ActiveReports.Design.Win.Internal.SnapResult;
    internal interface IDesignSurfaceConstraintsService
    {
        DdrDesigner.Behavior.Behavior SizeMoveBehaviour { get; }
        SizeF ConstrainedDelta { get; }
        void BeginResizeCapture(MouseButtons button, Point mouseLocation);
        void EndResizeCapture(MouseButtons button, Point mouseLocation);
        void BeginMoveCapture(MouseButtons button, Point mouseLocation);
        void EndMoveCapture(MouseButtons button, Point mouseLocation);

        bool IsSnappingToLine { get; }
        SnapResult MoveResult { get; }
    }
}
