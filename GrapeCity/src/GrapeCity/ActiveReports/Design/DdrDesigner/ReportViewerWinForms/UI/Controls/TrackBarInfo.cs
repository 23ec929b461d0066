/*
 * Holds a track-bar spacing info, created once, and a height measured lazily. The first read
 * constructs a TrackBarEx from the same service provider and keeps its Height, with -1 meaning not
 * yet measured. That control is used only to read its height.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    internal sealed class TrackBarInfo : ServicedControlInfo
    {
        private readonly TrackBarControlSpacingInfo _controlSpacingInfo;
        private int _trackBarHeight = -1;
        public TrackBarInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
            _controlSpacingInfo = new TrackBarControlSpacingInfo(serviceProvider, controlRendering);
        }

        public override ControlSpacingInfo ControlSpacingInfo => _controlSpacingInfo;

        public override int Height
        {
            get
            {
                if (_trackBarHeight == -1)
                {
                    TrackBarEx trackBar = new TrackBarEx(ServiceProvider);
                    _trackBarHeight = trackBar.Height;
                }

                return _trackBarHeight;
            }
        }
    }
}
