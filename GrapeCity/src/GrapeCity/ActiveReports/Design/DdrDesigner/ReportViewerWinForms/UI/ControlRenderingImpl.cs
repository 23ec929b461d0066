using System;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
    /// <summary>
    /// Provides implementation for rendering the report area and individual controls.
    /// </summary>
    internal sealed class ControlRenderingImpl : BaseControlRenderingImpl
    {
        /// <summary>
        /// Adds nothing to the base class; it is the unthemed variant and serves as a separate
        /// service key.
        /// </summary>
        public ControlRenderingImpl(IServiceProvider serviceProvider) :
            base(serviceProvider)
        {
        }
    }
}
