using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    /// <summary>
    /// Defines the information of the <see cref="NumericUpDownEx"/> control.
    /// </summary>
    internal sealed class NumericUpDownInfo : ControlInfo
    {
        #region Constructors

        public NumericUpDownInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
        }

        #endregion
    }
}
