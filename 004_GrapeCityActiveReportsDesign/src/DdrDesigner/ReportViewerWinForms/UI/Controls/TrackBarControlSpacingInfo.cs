/*
 * Holds the trackbar's spacing values as inch constants and converts each one to pixels on every
 * read through the shared rendering. The gutter beside the value label is converted vertically and
 * the caption gap horizontally. The standard-control gap overrides the base with a zero-inch
 * value.
 */
using System;
using System.ComponentModel;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    /// <summary>
    /// Specifies the spacing between controls of different types.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class TrackBarControlSpacingInfo : ControlSpacingInfo
    {
        private const float _betweenCaption = 0.010417f; // 1/96"
        private const float _valueLabelGutter = 0.020833f; // 2/96"
        private const float _betweenStandardControls = 0f;

        #region Constructors
        public TrackBarControlSpacingInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
        }
        #endregion

        #region public properties

        /// <summary>
        /// This property is not declared by the base class. TrackBarInfo returns this object
        /// through the base ControlSpacingInfo type, so callers must cast to reach this property or
        /// BetweenCaption.
        /// </summary>
        public int ValueLabelGutter
        {
            get
            {
                return ControlRendering.InchesToPixelsY(_valueLabelGutter);
            }
        }

        public int BetweenCaption
        {
            get
            {
                return ControlRendering.InchesToPixelsX(_betweenCaption);
            }
        }
        #endregion

        #region Overrides
        public override int BetweenStandardControls
        {
            get { return ControlRendering.InchesToPixelsX(_betweenStandardControls); }
        }
        #endregion
    }
}
