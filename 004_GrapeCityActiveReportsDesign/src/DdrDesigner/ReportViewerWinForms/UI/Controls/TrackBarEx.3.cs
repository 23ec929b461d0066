/*
 * A TrackBar that takes its font and layout info from a ControlRendering lookup keyed by its own
 * type, and exposes that info and an indention count to layout code.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    [ToolboxItem(false)]
    public sealed partial class TrackBarEx : TrackBar, ILayoutControl, ILayoutIndentable
    {
        public TrackBarEx(IServiceProvider serviceProvider)
        {
            var controlRendering = new ControlRendering(serviceProvider, null);
            // The lookup uses the runtime type, and the ControlInfo property later returns this
            // same object.
            _controlInfo = controlRendering.ControlInfo(this.GetType()) as TrackBarInfo;
            this.Font = _controlInfo.Font;
        }

        public ControlInfo ControlInfo
        {
            get
            {
                return _controlInfo;
            }
        }

        public int Indentions
        {
            get
            {
                return _indentions;
            }
            set
            {
                // The value is stored as given, with no range check.
                _indentions = value;
            }
        }
    }
}
