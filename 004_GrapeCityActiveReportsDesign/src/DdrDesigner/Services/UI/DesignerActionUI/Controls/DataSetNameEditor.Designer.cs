using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal partial class DataSetNameEditor : DesignerActionContainer
    {
        #region Controls

        private LabelEx lblDataSetName;
        private ComboBoxEx cbDataSetName;
        private AssociatedControlGroup controlGroup;
        private System.ComponentModel.Container components;

        #endregion

        #region Class Specific Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.cbDataSetName = new ComboBoxEx(_serviceProvider, null);
            this.lblDataSetName = new LabelEx(_serviceProvider, null);
            this.SuspendLayout();
            // 
            // cbDataSetName
            // 
            this.cbDataSetName.Name = "cbDataSetName";
            this.cbDataSetName.TabIndex = 0;
            this.cbDataSetName.Validated += this.cbDataSetName_Validated;
            this.cbDataSetName.SelectedIndexChanged += this.cbDataSetName_SelectedIndexChanged;
            // 
            // lblDataSetName
            // 
            this.lblDataSetName.AutoSize = true;
            this.lblDataSetName.Location = new System.Drawing.Point(0, 0);
            this.lblDataSetName.Name = "lblDataSetName";
            this.lblDataSetName.Size = new System.Drawing.Size(78, 16);
            this.lblDataSetName.TabIndex = 1;
            this.lblDataSetName.Text = GrapeCity.ActiveReports.Design.Resources.SmartPanels.DataSet.DataSetNameLabelText;
            // 
            // controlGroup
            // 
            this.controlGroup = new AssociatedControlGroup(lblDataSetName, cbDataSetName, this.ServiceProvider);
            this.Controls.Add(this.controlGroup);

            // 
            // DataSetNameEditor
            // 
            this.Size = new System.Drawing.Size(320, 49);
            this.ResumeLayout(false);
        }
        #endregion

        private void InitializeDataSetsCombo()
        {
            string dataSetName = PropertyItemProvider.Create(ReportItem)["DataSetName"] as String;

            PageReport page = GetCurrentReport();

            using (SuspendLayoutTransaction.Create(cbDataSetName))
            {
                if (page?.Report?.DataSets != null)
                {
                    for (int n = 0; n < page.Report.DataSets.Count; ++n)
                    {
                        var ds = page.Report.DataSets[n];
                        cbDataSetName.Items.Add(ds.Name);
                    }
                }
                cbDataSetName.Text = dataSetName ?? String.Empty;
            }
        }

        private void cbDataSetName_Validated(object sender, EventArgs e)
        {
            SetDataSetNameOnChart();
        }

        private void cbDataSetName_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetDataSetNameOnChart();
        }

        private void SetDataSetNameOnChart()
        {
            if (!(this.ServiceProvider.GetService(typeof(DesignerActionService)) is DesignerActionService))
                return;

            PropertyItemProvider.Create(ReportItem)["DataSetName"] = cbDataSetName.Text;
        }

        #endregion
    }
}
