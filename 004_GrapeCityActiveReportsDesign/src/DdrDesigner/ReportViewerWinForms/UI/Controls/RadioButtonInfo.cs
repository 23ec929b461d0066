/*
 * Describes how a radio button lays out. It builds one spacing object and one associated-controls
 * object in its constructor, from the same service provider and rendering, and its overrides
 * return those same instances. Text padding and circle radius are inch constants that the
 * rendering turns into pixels on each read.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    internal sealed class RadioButtonInfo : ControlInfo
    {
        private const float _textPaddingLeft = 0.0625f; // 1/16"
        private const float _circleRadious = 0.0625f; // 1/16"

        /// <summary>
        /// Created once per instance and never replaced, so every caller of the override gets the
        /// same object and its settings.
        /// </summary>
        private readonly RadioButtonSpacingInfo _radioButtonSpacingInfo;
        private readonly RadioButtonAssociatedControlsInfo _radioButtonAssociatedControlInfo;

        #region Constructors
        public RadioButtonInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
            _radioButtonSpacingInfo = new RadioButtonSpacingInfo(serviceProvider, controlRendering);
            _radioButtonAssociatedControlInfo = new RadioButtonAssociatedControlsInfo(serviceProvider, controlRendering);
        }
        #endregion

        #region public properties

        public override ControlSpacingInfo ControlSpacingInfo
        {
            get
            {
                return _radioButtonSpacingInfo;
            }
        }

        public override AssociatedControlsInfo AssociatedControlsInfo
        {
            get
            {
                return _radioButtonAssociatedControlInfo;
            }
        }

        /// <summary>
        /// The gap before the label text, measured horizontally. It is not cached, so the
        /// conversion runs each time the property is read.
        /// </summary>
        public override int TextPadingLeft
        {
            get
            {
                return ControlRendering.InchesToPixelsX(_textPaddingLeft);
            }
        }

        /// <summary>
        /// We nned constant Circle radius that is used in <see cref="GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.RadioButtonEx"/>.
        /// Now it's 6/96"
        /// </summary>
        public int CircleRadius
        {
            get
            {
                return ControlRendering.InchesToPixelsX(_circleRadious);
            }
        }
        #endregion
    }
}
