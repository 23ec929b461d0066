/*
 * Defines vertical check-box spacing in inches, converted to pixels on each read through
 * ControlRendering.InchesToPixelsY. BetweenHeaderLabel is about one twelfth of an inch,
 * BetweenAssociatedControlGroups is one sixteenth, and BetweenStandardControls is zero.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
  internal sealed class CheckBoxControlSpacingInfo : ControlSpacingInfo
  {
    private const float _betweenHeaderLabel = 0.083333f;
    private const float _betweenStandardControls = 0f;
    private const float _betweenAssociatedControls = 1.0f / 16.0f;

    public CheckBoxControlSpacingInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
      : base(serviceProvider, controlRendering)
    {
    }

    public override int BetweenHeaderLabel => ControlRendering.InchesToPixelsY(_betweenHeaderLabel);
    public override int BetweenAssociatedControlGroups => ControlRendering.InchesToPixelsY(_betweenAssociatedControls);
    public override int BetweenStandardControls => ControlRendering.InchesToPixelsY(_betweenStandardControls);
  }
}
