/*
 * Supplies the indent and vertical spacing, in pixels, for controls associated with a radio
 * button. It converts fixed inch constants through the shared control rendering, so the pixel
 * values follow that rendering's scale.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    internal sealed class RadioButtonAssociatedControlsInfo : AssociatedControlsInfo
    {
        /// <summary>
        /// These are inch values that every property converts again on each read: the indent uses
        /// the horizontal conversion and the spacing uses the vertical one.
        /// </summary>
        private const float _controlIndent = 0.16667f;
        private const float _controlSpacing = 0.010417f; // 1/96"

        #region Constructors
        public RadioButtonAssociatedControlsInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
        }
        #endregion

        #region public properties

        public override int ControlIndent
        {
            get
            {
                return ControlRendering.InchesToPixelsX(_controlIndent);
            }
        }

        public override int ControlSpacing
        {
            get
            {
                return ControlRendering.InchesToPixelsY(_controlSpacing);
            }
        }
        #endregion
    }
}
