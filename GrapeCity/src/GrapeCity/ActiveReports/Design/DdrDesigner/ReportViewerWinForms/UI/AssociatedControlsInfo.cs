using System;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
    /// <summary>
    /// Contains information about spacing between controls.
    /// </summary>
    public abstract class AssociatedControlsInfo : UIInfoBase
    {
        /// <summary>
        /// Default vertical spacing between controls.
        /// </summary>
        private const float _defaultControlSpacing = 0.010417f;

        /// <summary>
        /// Default horizontal spacing between controls.
        /// </summary>
        private const float _defaultControlIndent = 0f;

        /// <summary>
        /// Initializes an instance of the <see cref="AssociatedControlsInfo"/> class.
        /// </summary>
        /// <param name="serviceProvider">A service provider.</param>
        /// <param name="controlRendering">
        /// A reference to the <see cref="ControlRendering"/> instance used to render
        /// all parent controls.
        /// </param>
        protected AssociatedControlsInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(controlRendering)
        {
        }

        /// <summary>
        /// Gets the vertical spacing in pixels between associated controls.
        /// </summary>
        public virtual int ControlSpacing
        {
            // The spacing is kept in inches and converted on every read, so the result follows the
            // renderer's current DPI; at 96 DPI 0.010417 inches is about 1 pixel.
            get { return this.ControlRendering.InchesToPixelsY(_defaultControlSpacing); }
        }

        /// <summary>
        /// Gets the horizontal spacing in pixels between the parent control and associated controls.
        /// </summary>
        public virtual int ControlIndent
        {
            // With an indent of zero inches this is 0 pixels at any DPI unless a subclass
            // overrides it.
            get { return this.ControlRendering.InchesToPixelsX(_defaultControlIndent); }
        }
    }
}
