/*
 * Gives radio buttons zero-inch spacing between standard controls and after a header label. Both
 * values go through the rendering's vertical inch-to-pixel conversion, so they follow the same
 * path as the spacing of other controls.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    internal sealed class RadioButtonSpacingInfo : ControlSpacingInfo
    {
        private const float _betweenStandardControls = 0f;
        private const float _betweenHeader = 0f;

        #region Constructors
        public RadioButtonSpacingInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        { }
        #endregion

        #region Properties

        public override int BetweenStandardControls
        {
            get { return ControlRendering.InchesToPixelsY(_betweenStandardControls); }
        }

        public override int BetweenHeaderLabel
        {
            get { return ControlRendering.InchesToPixelsY(_betweenHeader); }
        }
        #endregion
    }
}
