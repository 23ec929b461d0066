/*
 * Reports a fixed layout height for a data grid, turning a constant inch value into pixels through
 * the control rendering each time Height is read.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    internal sealed class DataGridInfo : ControlInfo
    {
        const float _height = 1.14583f;

        public DataGridInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
        }

        public override int Height
        {
            get { return ControlRendering.InchesToPixelsX(_height); }
        }
    }
}
