/*
 * Supplies layout information for the ListBoxEx control and overrides only its height. The height
 * is a fixed physical size in inches that the shared control rendering converts to pixels.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    /// <summary>
    /// Defines the information of the <see cref="ListBoxEx"/> control.
    /// </summary>
    internal sealed class ListBoxInfo : ControlInfo
    {
        #region Members

        /// <summary>
        /// The height in inches
        /// </summary>
        private const float _listBoxHeight = 0.666667F;

        #endregion

        #region Constructors

        public ListBoxInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
        }

        #endregion

        #region Properties

        public override int Height
        {
            get
            {
                // The conversion uses the rendering's Y axis, so the result depends on its
                // vertical resolution rather than a fixed pixel count.
                return ControlRendering.InchesToPixelsY(_listBoxHeight);
            }
        }

        #endregion
    }
}
