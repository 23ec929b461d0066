/*
 * Supplies NumericUpDownEx metrics without overriding anything, so its height and font come
 * entirely from ControlInfo.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    internal sealed class NumericUpDownInfo : ControlInfo
    {
        public NumericUpDownInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
        }
    }
}
