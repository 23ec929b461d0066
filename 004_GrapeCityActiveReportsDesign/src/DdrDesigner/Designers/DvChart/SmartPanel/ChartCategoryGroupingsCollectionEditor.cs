/*
 * Collection editor for a plot's category groupings that uses one child smart panel as its item
 * editor. The panel holds the grouping's child wizard pages and stays disabled until a grouping is
 * selected. Each selection change goes to the owning list page before the base editor updates. The
 * current wizard step's page supplies the user context, and validation is handed to the panel.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using System.Collections.Generic;
using System.Windows.Forms;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartCategoryGroupingsCollectionEditor : SortableCollectionEditor<CategoryGrouping, CategoryGroupingDesigner>
    {
        private readonly ChartCategoryGroupingListPage _parentPage;
        private readonly DvChartDesigner _chartDesigner;
        private SmartPanelControl _childPanel;

        public ChartCategoryGroupingsCollectionEditor(IServiceProvider serviceProvider, DesignCollection<CategoryGrouping, CategoryGroupingDesigner> collection, ChartCategoryGroupingListPage parentPage, DvChartDesigner chartDesigner)
            : base(serviceProvider, collection)
        {
            _parentPage = parentPage;
            _chartDesigner = chartDesigner;
        }

        protected override IEnumerable<Control> CreateItemEditors()
        {
            // Only one child panel is built, and it is kept in a field because selection updates,
            // validation and the user context all go through it.
            _childPanel = new SmartPanelControl(ServiceProvider);
            _childPanel.WizardGroup = DvChartSmartPanelBuilder.BuildCategoryGroupingChildSmartPanel(_parentPage, _chartDesigner);
            _childPanel.Style = SmartPanelStyle.DocumentView;
            _childPanel.Height = 650;

            _childPanel.Enabled = false;
            return new SingleControlEnumerable<Control>(_childPanel);
        }

        protected override void OnUpdateItemEditors(CategoryGroupingDesigner selectedItem)
        {
            _childPanel.Enabled = selectedItem != null;

            // The parent page is told first, so its selected grouping is current before the base
            // update runs.
            _parentPage.SetSelectedGrouping(selectedItem);

            base.OnUpdateItemEditors(selectedItem);
        }

        protected override void Dispose(bool isDisposing)
        {
            _childPanel.WizardGroup?.Dispose();
            base.Dispose(isDisposing);
        }

        /// <summary>
        /// This needs CreateItemEditors to have run and a wizard group that has a current step.
        /// </summary>
        public Guid UserContext => _childPanel.WizardGroup.CurrentStep.Page.UserContext;

        public new void Validate(CancelEventArgs cancelEventArgs)
        {
            if (_childPanel.WizardGroup != null)
            {
                _childPanel.Validate(cancelEventArgs);
            }
        }
    }
}
