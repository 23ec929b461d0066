/*
 * Lets the designer action panel edit a report item's DataSetName. On construction the combo lists
 * the names of the data sets in the report being designed and shows the item's current value.
 * Picking an entry or leaving typed text writes the combo text back through PropertyItemProvider.
 * The write is skipped when no DesignerActionService is available.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using DrawSize = System.Drawing.Size;
using DrawPt = System.Drawing.Point;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	/// <summary>
	/// This class represents the UI for data set name presented in the ActionPanel when ReportItem is selected.
	/// </summary>
	internal partial class DataSetNameEditor : DesignerActionContainer
	{
		public DataSetNameEditor(IServiceProvider serviceProvider, ReportItem reportItem)
		: base(serviceProvider)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");

			if (reportItem == null)
				throw new ArgumentNullException("reportItem");

			_serviceProvider = serviceProvider;
			_reportItem = reportItem;

			// Must run before InitializeDataSetsCombo, because it creates the cbDataSetName
			// control that the next call fills.
			InitializeComponent();
			InitializeDataSetsCombo();
		}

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

		private void InitializeDataSetsCombo()
		{
			string currentDataSet = PropertyItemProvider.Create(ReportItem)["DataSetName"] as string;
			PageReport report = GetCurrentReport();
			// Combo layout stays suspended while items are added and resumes when the transaction
			// is disposed.
			using (SuspendLayoutTransaction.Create(cbDataSetName))
			{
				// With no report or no data sets, the list stays empty but the current name is
				// still shown.
				if (report != null && report.Report != null && report.Report.DataSets != null)
				{
					for (int i = 0; i < report.Report.DataSets.Count; i++)
					{
						IDataSet ds = report.Report.DataSets[i];
						cbDataSetName.Items.Add(ds.Name);
					}
				}
				// A null or non-string property value shows as empty text.
				cbDataSetName.Text = currentDataSet ?? string.Empty;
			}
		}

		/// <summary>
		/// Commits a typed name that is not in the list once focus leaves the combo.
		/// </summary>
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
			var service = (DesignerActionService)ServiceProvider.GetService(typeof(DesignerActionService));
			// The service is only checked for presence; it is never called.
			if (service == null)
				return;

			PropertyItemProvider itemProvider = PropertyItemProvider.Create(ReportItem);
			itemProvider["DataSetName"] = cbDataSetName.Text;
		}

		private ReportItem ReportItem
		{
			get
			{
				return _reportItem;
			}
		}

		private IServiceProvider ServiceProvider
		{
			get
			{
				return _serviceProvider;
			}
		}

		private PageReport GetCurrentReport()
		{
			var designer = ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (designer == null)
				return null;

			// A root component that is not a PageReport yields null, and the combo list stays
			// empty.
			var report = designer.RootComponent as PageReport;
			if (report == null)
				return null;

			return report;
		}
	}
}
