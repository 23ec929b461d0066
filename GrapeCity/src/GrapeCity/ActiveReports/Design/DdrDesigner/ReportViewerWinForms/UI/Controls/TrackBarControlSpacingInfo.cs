/*
 * Converts track-bar spacings from inches to pixels. The value-label gutter is 1/48 inch on the Y
 * axis, the caption gap is 1/96 inch on the X axis, and the gap between standard controls is zero,
 * also on the X axis.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    public sealed class TrackBarControlSpacingInfo : ControlSpacingInfo
    {
        private const float _betweenCaption = 0.010417f;
        private const float _valueLabelGutter = 0.020833f;
        private const float _betweenStandardControls = 0.00f;
        public TrackBarControlSpacingInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
        }
        public int ValueLabelGutter => ControlRendering.InchesToPixelsY(_valueLabelGutter);

        public int BetweenCaption => ControlRendering.InchesToPixelsX(_betweenCaption);

        public override int BetweenStandardControls => ControlRendering.InchesToPixelsX(_betweenStandardControls);
    }
}
