/*
 * Drop-down button that, on every click, asks its owning ribbon container to refresh the selected
 * plot background.
 */
using System;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
    internal class PlotBackgroundDropDownButton : DropDownButton
    {
        Controls.FlatRibbonContainerControl _ribbonContainer;
        public PlotBackgroundDropDownButton(Controls.FlatRibbonContainerControl ribbonContainer)
            : base(true, 0, 0)
        {
            // Stored once here; passing null would fail only on the first click.
            _ribbonContainer = ribbonContainer;
            Click += DropDownButton_Click;
        }

        private void DropDownButton_Click(object sender, EventArgs e)
        {
            _ribbonContainer.RefreshSelectedPlotBackground();
        }
    }
}
