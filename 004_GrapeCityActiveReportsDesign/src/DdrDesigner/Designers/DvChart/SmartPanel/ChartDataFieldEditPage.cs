/*
 * Edits the aggregate and type of the data field selected in an owning
 * ChartPlotDataFieldsListPage. The page listens to the list's SelectedDataFieldChanged event and
 * keeps its two editors matched to the current field. With no selection it stays empty, and
 * _isInitialized records whether the editors are currently on the page.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    class ChartDataFieldEditPage : ChartPageBase
    {
        public ChartDataFieldEditPage(DvChartDesigner chart, ChartPlotDataFieldsListPage ownerList)
            : base(chart, "DataFieldEdit_Panel")
        {
            this._ownerList = ownerList;
            // Subscribing before reading the selection lets later selection changes reach this
            // page.
            this._ownerList.SelectedDataFieldChanged += OnSelectedDataFieldChanged;
            this._currentDataField = ownerList.SelectedDataField;
            // With nothing selected, the page starts empty and waits for the first selection
            // event.
            if (this._currentDataField != null)
                this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this._fieldAggregate = new TypedValueEditor(
                this.ServiceProvider,
                LayoutStyle.LabelAbove,
                DvChartSmartPanel.AggregateLabel,
                this._currentDataField,
                aggregatePropertyName);

            this._fieldType = new TypedValueEditor(
                this.ServiceProvider,
                LayoutStyle.LabelAbove,
                DvChartSmartPanel.DataFieldTypeLabel,
                this._currentDataField,
                typePropertyName);

            using (new Controls.SuspendLayoutTransaction(this, true))
            {
                this.Controls.Clear();

                this.Controls.Add(this._fieldAggregate);
                this.Controls.Add(this._fieldType);
            }

            this._isInitialized = true;
        }

        /// <summary>
        /// Initialization/Clean-up when the selection of the list is changed.
        /// </summary>
        private void OnSelectedDataFieldChanged(object sender, EventArgs e)
        {
            this._currentDataField = this._ownerList.SelectedDataField;

            // Four cases: a newly selected field builds the editors, a cleared selection removes
            // them, and a change between two fields rebinds them. No selection while empty does
            // nothing.
            if (this._currentDataField != null && !this._isInitialized)
                this.InitializeComponent();
            else if (this._currentDataField == null && this._isInitialized)
            {
                using (new Controls.SuspendLayoutTransaction(this, true))
                {
                    this.Controls.Clear();
                }
                this._isInitialized = false;
            }
            else if (this._currentDataField != null && this._isInitialized)
            {
                // Rebinding keeps the existing editor controls and points them at the newly
                // selected field, avoiding a rebuild of the layout.
                this._fieldAggregate.ComponentProperty = ComponentProperty.Create(this._currentDataField, aggregatePropertyName);
                this._fieldType.ComponentProperty = ComponentProperty.Create(this._currentDataField, typePropertyName);
            }
        }

        public override Guid UserContext
        {
            get { return SmartPanelContexts.DvChartDataFieldEditPageContext; }
        }
    }
}
