/*
 * Smart-panel editor that edits a report item's DataSetName property with a label and a combo box.
 * On construction the combo is filled with the names of the data sets in the report that is the
 * designer host's root component, and its text is set to the item's current value. Both a
 * selection change and validation write the combo text back to the property, and each write
 * happens only when a DesignerActionService is available from the service provider.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using SuspendLayoutTransaction = GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal class DataSetNameEditor : DesignerActionContainer
    {
        private LabelEx lblDataSetName;
        private ComboBoxEx cbDataSetName;
        private GrapeCity.ActiveReports.Design.Controls.AssociatedControlGroup controlGroup;
        private System.ComponentModel.Container components;
        private readonly IServiceProvider _serviceProvider;
        private readonly ReportItem _reportItem;

        public DataSetNameEditor(IServiceProvider serviceProvider, ReportItem item)
            : base(serviceProvider)
        {
            // Both arguments are required because every later step reads the service provider and
            // the report item.
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");
            if (item == null)
                throw new ArgumentNullException("reportItem");
            _serviceProvider = serviceProvider;
            _reportItem = item;

            InitializeComponent();
            InitializeDataSetsCombo();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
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

        private void InitializeComponent()
        {
            this.cbDataSetName = new ComboBoxEx(_serviceProvider);
            this.lblDataSetName = new LabelEx(_serviceProvider);
            this.SuspendLayout();
            // 
            // cbDataSetName
            // 
            this.cbDataSetName.Name = "cbDataSetName";
            this.cbDataSetName.TabIndex = 0;
            this.cbDataSetName.Validated += new System.EventHandler(this.cbDataSetName_Validated);

            this.cbDataSetName.SelectedIndexChanged += new EventHandler(this.cbDataSetName_SelectedIndexChanged);
            // 
            // lblDataSetName
            // 
            this.lblDataSetName.AutoSize = true;
            this.lblDataSetName.Location = new System.Drawing.Point(0, 0);
            this.lblDataSetName.Name = "lblDataSetName";
            this.lblDataSetName.Size = new System.Drawing.Size(78, 16);
            this.lblDataSetName.TabIndex = 1;
            this.lblDataSetName.Text = GrapeCity.ActiveReports.Design.Resources.DataSetSmartPanel.DataSetNameLabelText;
            // 
            // DataSetNameEditor
            //
            this.controlGroup = new GrapeCity.ActiveReports.Design.Controls.AssociatedControlGroup(lblDataSetName, cbDataSetName, this.ServiceProvider);
            this.Controls.Add(this.controlGroup);
            this.Size = new System.Drawing.Size(320, 49);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Initialize the combo with names of all datasets in dataset collection.
        /// </summary>
        private void InitializeDataSetsCombo()
        {
            // Read before the combo is filled so the current value can be shown even if it matches
            // no listed data set.
            var dataSetName = PropertyItemProvider.Create(ReportItem)["DataSetName"];

            var activeReport = GetCurrentReport();

            using (SuspendLayoutTransaction.Create(cbDataSetName))
            {
                // With no designer host, a root that is not a PageReport, or no data sets, the
                // combo gets no items but still shows the current name.
                if (activeReport != null && activeReport.Report != null && activeReport.Report.DataSets != null)
                {
                    for (var i = 0; i < activeReport.Report.DataSets.Count; i++)
                    {
                        var dataSet = activeReport.Report.DataSets[i];
                        // Names are added in collection order without checks, so duplicate names
                        // would appear twice.
                        cbDataSetName.Items.Add(dataSet.Name);
                    }
                }
                // A property value that is null or not a string shows as empty text.
                cbDataSetName.Text = dataSetName as string ?? string.Empty;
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

        /// <summary>
        /// Writes the raw combo text, so typed text that names no data set is stored as it is.
        /// </summary>
        private void SetDataSetNameOnChart()
        {
             var service = ServiceProvider.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService));
             // Without a DesignerActionService in the provider the property is not changed.
             if (!(service is GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService))
                 return;

             PropertyItemProvider.Create(ReportItem)["DataSetName"] = cbDataSetName.Text;
        }

        private ReportItem ReportItem
        {
            get { return _reportItem; }
        }

        private IServiceProvider ServiceProvider
        {
            get { return _serviceProvider; }
        }

        /// <summary>
        /// Returns null when no IDesignerHost is registered or when its root component is not a
        /// PageReport.
        /// </summary>
        private PageReport GetCurrentReport()
        {
            var host = ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host == null)
                return null;

            var page = host.RootComponent as PageReport;
            if (page == null)
                return null;

            return (PageReport)page;
        }
    }

}
