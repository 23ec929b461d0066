/*
 * Moves selected controls with snapping. BeginMove takes the ControlView items and the same
 * HitTestPoints type that ControlView.GetMovingPoints uses. MoveControls and MoveByStep each
 * return a SizeF, PaintDecoration draws for a given delta, and EndMove ends the move.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface SnapSurface
    {
        void BeginMove(IList<ControlView> selectedItems, HitTestPoints pointMasks);
        void EndMove();
        void PaintDecoration(SizeF constrainedDelta, MoveControlsOptions moveOptions);
        SizeF MoveControls(SizeF constrainedDelta, MoveControlsOptions moveOptions);
        SizeF MoveByStep(SizeF step, MoveControlsOptions moveOptions, SnapLineType type);
    }
}
