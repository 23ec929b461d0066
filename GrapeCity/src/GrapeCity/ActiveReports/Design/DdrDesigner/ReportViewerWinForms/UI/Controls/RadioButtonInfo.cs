/*
 * Supplies radio-button measures in pixels. Text padding and CircleRadius are each 1/16 inch,
 * converted on the X axis. The spacing and associated-controls infos are created once in the
 * constructor and returned by their overrides. RadioButtonEx reads CircleRadius for the circle and
 * the checked dot, and TextPadingLeft for placing the text.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    internal sealed class RadioButtonInfo : ControlInfo
    {
        private const float _textPaddingLeft = 0.0625f;
        private const float _circleRadious = 0.0625f;
        private readonly RadioButtonSpacingInfo _radioButtonSpacingInfo;
        private readonly RadioButtonAssociatedControlsInfo _radioButtonAssociatedControlInfo;
        public RadioButtonInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
            _radioButtonSpacingInfo = new RadioButtonSpacingInfo(serviceProvider, controlRendering);
            _radioButtonAssociatedControlInfo = new RadioButtonAssociatedControlsInfo(serviceProvider, controlRendering);
        }
        public override ControlSpacingInfo ControlSpacingInfo => _radioButtonSpacingInfo;

        public override AssociatedControlsInfo AssociatedControlsInfo => _radioButtonAssociatedControlInfo;

        public override int TextPadingLeft => ControlRendering.InchesToPixelsX(_textPaddingLeft);

        public int CircleRadius => ControlRendering.InchesToPixelsX(_circleRadious);
    }
}
