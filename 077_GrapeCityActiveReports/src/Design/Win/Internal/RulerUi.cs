/*
 * Declares how selected controls are moved with snapping. BeginMove and EndMove bracket a move of
 * snap point providers, and between them MoveControls, MoveByStep and PaintDecoration act on a
 * delta.
 */
#nullable disable
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal interface IControlMover
  {
    void BeginMove(System.Collections.Generic.IList<ISnapPointsProvider> movingObjects, HitTestPoints relatedHitTestPoint);

    void EndMove();

    void PaintDecoration( SizeF delta, MoveControlsOptions options );

    // Returns an constrained delta that should be used instead of original delta
    SizeF MoveControls(SizeF delta, MoveControlsOptions options);

    /// <summary>
    /// Step moves also take the snap line type to use.
    /// </summary>
    SizeF MoveByStep(SizeF delta, MoveControlsOptions options, DdrDesigner.Behavior.SnapLines.SnapLineType type);
  }

  internal interface IItemInfoContextProvider
  {
    ControlMoveInfo GetItemInfoContext();
  }
}
