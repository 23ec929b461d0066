/*
 * Contract for mouse-driven move and resize capture in the designer. It exposes the sizing
 * behavior, the constrained delta, whether snapping to a line is active and the move's snap
 * result, with separate begin and end calls that each take the mouse button and location.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IMoveResizeCapture
	{
		Behavior SizeMoveBehaviour { get; }
		SizeF ConstrainedDelta { get; }
		bool IsSnappingToLine { get; }
		SnapResult MoveResult { get; }

		void BeginResizeCapture(MouseButtons button, Point mouseLocation);
		void EndResizeCapture(MouseButtons button, Point mouseLocation);

		void BeginMoveCapture(MouseButtons button, Point mouseLocation);
		void EndMoveCapture(MouseButtons button, Point mouseLocation);
	}
}
