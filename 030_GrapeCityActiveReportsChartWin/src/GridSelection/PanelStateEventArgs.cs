/*
 * Event data for a YaPanel state change; PanelState reads the panel's live state each time it is
 * accessed rather than a stored copy.
 */
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using System;

namespace GrapeCity.ActiveReports.Chart.Win.GridSelection
{
    using System;
    class PanelStateEventArgs : EventArgs
    {
        YaPanel panel;
        public PanelStateEventArgs(YaPanel sender)
        {
            this.panel = sender;
        }

        public YaPanel Panel
        {
            get { return panel; }
        }
        public PanelState PanelState
        {
            get { return panel.PanelState; }
        }
    }
}
