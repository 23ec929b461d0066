/*
 * Contract for moving controls on the design surface. BeginMove receives the control views and the
 * grabbed hit points. The three methods that follow take a size change plus options, and the two
 * Move methods return a SizeF. EndMove finishes the move, and the type is IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.Views;
using GrapeCity.ActiveReports.SectionReportModel;
using SizeF = System.Drawing.SizeF;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface
{
  internal interface IDesignSurface : IDisposable
  {
    void BeginMove(IList<IControlItemView> views, HitTestPoints hitPoints);
    void EndMove();
    void PaintDecoration(SizeF change, MoveControlsOptions options);
    SizeF MoveControls(SizeF change, MoveControlsOptions options);
    SizeF MoveByStep(SizeF change, MoveControlsOptions options);
  }
}
