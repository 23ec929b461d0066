/*
 * Turns fixed inch measures into pixels through ControlRendering, for controls tied to a radio
 * button. The indent is about one sixth of an inch on the X axis, and the spacing is about 1/96
 * inch on the Y axis.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    internal sealed class RadioButtonAssociatedControlsInfo : AssociatedControlsInfo
    {
        private const float _controlIndent = 0.16667f;
        private const float _controlSpacing = 0.010417f;
        public RadioButtonAssociatedControlsInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
        }
        public override int ControlIndent => ControlRendering.InchesToPixelsX(_controlIndent);
        public override int ControlSpacing => ControlRendering.InchesToPixelsY(_controlSpacing);
    }
}
