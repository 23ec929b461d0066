/*
 * Adds to the shared ControlInfo a fixed button text padding of 9, which ButtonTextPadding returns
 * unchanged with no DPI scaling.
 */
using System;
using System.ComponentModel;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal sealed class ButtonInfo : ControlInfo
  {
    private const int _defaultButtonTextPadding = 9;

    public ButtonInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
      : base(serviceProvider, controlRendering)
    {
    }

    public int ButtonTextPadding => _defaultButtonTextPadding;
  }
}
