using System;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
    /// <summary>
    /// Provides common state required by all control info classes.
    /// </summary>
    internal abstract class ServicedControlInfo : ControlInfo
    {
        /// <summary>
        /// Held for subclasses that resolve designer services after construction.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// Creates an instance of the <see cref="ServicedControlInfo"/> class.
        /// </summary>
        /// <param name="serviceProvider">The context in which the control is rendered.</param>
        /// <param name="controlRendering">
        /// ControlRenderin to be communicated with.  May not be <see langword="null"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="serviceProvider"/> is <see langword="null"/>.
        /// </exception>
        protected ServicedControlInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
            // The check runs after the base constructor, which has already received the provider.
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");

            // Never null once construction succeeds.
            this._serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Gets the service provider.
        /// </summary>
        /// <value>The service provider.</value>
        protected IServiceProvider ServiceProvider
        {
            get { return this._serviceProvider; }
        }
    }
}
