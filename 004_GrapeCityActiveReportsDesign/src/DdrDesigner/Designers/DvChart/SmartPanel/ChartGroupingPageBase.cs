/*
 * Abstract base for chart grouping list pages that tracks which grouping designer is selected and
 * announces each change through SelectedGroupingChanged. Subclasses report a new selection via
 * OnSelectedGroupingChanged. Dependent pages then read it back through SelectedGrouping or
 * GetGroupingWrapper.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Converters;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Nodes;
using Win = GrapeCity.ActiveReports.Design.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal abstract class ChartGroupingPageBase : ChartPageBase
    {
        IUserMessageProvider _userMessageProvider;
        ItemDesignerBase _selectedGroupingDesigner;

        public ChartGroupingPageBase(DvChartDesigner designer, string pageName = "")
            : base(designer, pageName)
        {
            // Resolved once from the service provider; the as-cast yields null when no
            // IUserMessageProvider is registered.
            _userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
        }
        public event EventHandler SelectedGroupingChanged;
        protected void OnSelectedGroupingChanged(ItemDesignerBase newSelection)
        {
            // The field is set before the event fires, so handlers that call GetGroupingWrapper
            // already see the new selection.
            _selectedGroupingDesigner = newSelection;
            SelectedGroupingChanged?.Invoke(this, EventArgs.Empty);
        }
        public GroupingWrapper GetGroupingWrapper()
        {
            // Returns null when nothing is selected. Otherwise each call builds a new wrapper
            // around the component from GetGroupDesigner, paired with this chart.
            return SelectedGrouping == null
                ? null
                : new GroupingWrapper(GetGroupDesigner().Component, Chart);
        }
        public void SetGroupingName(string newName)
        {
            GetGroupDesigner().Name = newName;
        }
        public IUserMessageProvider UserMessageProvider => _userMessageProvider;
        public ItemDesignerBase SelectedGrouping => _selectedGroupingDesigner;
    }
}
