/*
 * A TrackBar that takes its font from the TrackBarInfo obtained through a ControlRendering built
 * with no theme manager, and stores an indent level for layout. The cast requires ControlInfo to
 * return a TrackBarInfo for this type; otherwise setting Font throws.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    [ToolboxItem(false)]
    public sealed class TrackBarEx : TrackBar, ILayoutControl, ILayoutIndentable
    {
        private readonly TrackBarInfo _controlInfo;
        private int _indentions;
        public TrackBarEx(IServiceProvider serviceProvider)
        {
            ControlRendering controlRendering = new ControlRendering(serviceProvider, null);
            _controlInfo = controlRendering.ControlInfo(typeof(TrackBarEx)) as TrackBarInfo;
            Font = _controlInfo.Font;
        }
        public ControlInfo ControlInfo => _controlInfo;
        public int Indentions
        {
            get
            {
                return _indentions;
            }

            set
            {
                _indentions = value;
            }
        }
    }
}
