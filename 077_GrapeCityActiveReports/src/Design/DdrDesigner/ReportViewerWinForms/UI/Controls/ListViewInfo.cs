/*
 * Supplies layout information for ListViewEx and overrides only its height. The height is stored
 * in inches and converted to pixels when read.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    /// <summary>
    /// Defines the information of the <see cref="ListViewEx"/> control.
    /// </summary>
    internal class ListViewInfo : ControlInfo
    {
        #region Members

        private const float _listViewHeight = 1.14583F;

        #endregion

        #region Constructors

        public ListViewInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
        }

        #endregion

        #region Properties

        public override int Height
        {
            get
            {
                // ListViewEx copies this value into its Height once at construction, so the pixel
                // size is fixed at that point.
                return ControlRendering.InchesToPixelsY(_listViewHeight);
            }
        }

        #endregion
    }
}
