/*
 * Event data for PanelStateChanged. State is read from the panel each time it is accessed, so it
 * shows the panel's current state.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;

namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
    internal class PanelStateEventArgs : EventArgs
    {
        private readonly YaPanel panel;

        public PanelStateEventArgs(YaPanel panel)
        {
            this.panel = panel;
        }

        public YaPanel Panel
        {
            get { return panel; }
        }

        public PanelState State
        {
            get { return panel.PanelState; }
        }
    }
}
