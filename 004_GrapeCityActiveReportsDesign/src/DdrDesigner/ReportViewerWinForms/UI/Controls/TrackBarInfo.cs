/*
 * Describes trackbar layout. It creates one TrackBarControlSpacingInfo in its constructor and
 * returns it as its spacing info. It measures height by creating a TrackBarEx the first time
 * Height is read, and that control takes its font from rendering-provided info when it is
 * constructed.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    internal sealed class TrackBarInfo : ServicedControlInfo
    {
        private readonly TrackBarControlSpacingInfo _controlSpacingInfo;
        private int _trackBarHeight = -1;

        #region Constructors

        public TrackBarInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
            _controlSpacingInfo = new TrackBarControlSpacingInfo(serviceProvider, controlRendering);
        }

        #endregion

        #region public properties

        public override ControlSpacingInfo ControlSpacingInfo
        {
            get { return _controlSpacingInfo; }
        }

        public override int Height
        {
            get
            {
                // -1 means not yet measured. The first read builds a TrackBarEx and keeps its
                // Height, so later reads create no control.
                if (_trackBarHeight == -1)
                {
                    TrackBarEx textBox = new TrackBarEx(ServiceProvider);
                    _trackBarHeight = textBox.Height;
                }
                return _trackBarHeight;
            }
        }
        #endregion
    }
}
