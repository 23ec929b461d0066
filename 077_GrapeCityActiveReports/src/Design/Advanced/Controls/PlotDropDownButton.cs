/*
 * When clicked, this drop-down button asks the ribbon container it was given to refresh the
 * background of the selected plot.
 */
using System;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    internal class PlotDropDownButton : DropDownButton
    {
        private FlatRibbonContainer _ribbonContainer;

        public PlotDropDownButton(FlatRibbonContainer a):base(true, 0, 0)  
        {
            _ribbonContainer = a;
            this.Click += DropDownButton_Click;
        }

        private void DropDownButton_Click(object a, EventArgs b)
        {
            _ribbonContainer.RefreshSelectedPlotBackground();
        }
    }
}
