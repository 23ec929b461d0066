/*
 * Supplies check-box indent and spacing as inch constants converted to pixels on every read: about
 * one sixth of an inch horizontally for the indent, and zero vertical spacing.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
  internal sealed class CheckBoxAssociatedControlsInfo : AssociatedControlsInfo
  {
    private const float _controlIndent = 0.16667f;
    private const float _controlSpacing = 0f;

    public CheckBoxAssociatedControlsInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
      : base(serviceProvider, controlRendering)
    {
    }

    public override int ControlIndent => ControlRendering.InchesToPixelsX(_controlIndent);
    public override int ControlSpacing => ControlRendering.InchesToPixelsY(_controlSpacing);
  }
}
