/*
 * Gives radio buttons spacing values converted on the Y axis from zero inches, for both
 * BetweenStandardControls and BetweenHeaderLabel.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    internal sealed class RadioButtonSpacingInfo : ControlSpacingInfo
    {
        private const float _betweenStandardControls = 0.00f;
        private const float _betweenHeader = 0f;
        public RadioButtonSpacingInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
        }
        public override int BetweenStandardControls => ControlRendering.InchesToPixelsY(_betweenStandardControls);
        public override int BetweenHeaderLabel => ControlRendering.InchesToPixelsY(_betweenHeader);
    }
}
