using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
    /// <summary>
    /// Default implementation of <see cref="AssociatedControlsInfo"/>.
    /// </summary>
    internal sealed class DefaultAssociatedControlsInfo : AssociatedControlsInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultAssociatedControlsInfo"/> class.
        /// </summary>
        /// <param name="serviceProvider">Service provider.</param>
        /// <param name="controlRendering">Rendering service.</param>
        public DefaultAssociatedControlsInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
        }
    }
}
