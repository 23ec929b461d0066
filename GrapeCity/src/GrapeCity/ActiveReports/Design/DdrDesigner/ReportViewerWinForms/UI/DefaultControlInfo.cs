using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
    /// <summary>
    /// Default implementation of <see cref="ControlInfo"/>.
    /// </summary>
    internal sealed class DefaultControlInfo : ControlInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultControlInfo"/> class.
        /// </summary>
        /// <param name="serviceProvider">Service provider.</param>
        /// <param name="controlRendering">Rendering service.</param>
        public DefaultControlInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
        }
    }
}
