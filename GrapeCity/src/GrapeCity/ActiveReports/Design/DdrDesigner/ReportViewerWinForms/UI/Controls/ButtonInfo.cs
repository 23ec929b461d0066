/*
 * Supplies button layout metrics on top of ControlInfo; ButtonTextPadding returns the constant 9
 * whatever service provider or rendering object was passed in.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    using System;

    public sealed class ButtonInfo : ControlInfo
    {
        private const int _defaultButtonTextPadding = 9;

        public ButtonInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        { }

        public int ButtonTextPadding
        {
            get { return _defaultButtonTextPadding; }
        }
    }
}
