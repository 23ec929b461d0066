/*
 * Builds the general page of the sparkline settings: a name editor, a tooltip editor bound to the
 * item's ToolTip property, and a nested panel for choosing the data set. The nested panel fills a
 * combo box with the data set names of the report that is the designer host's root component. It
 * shows the item's current data set name. It writes the combo text back to CustomData.DataSetName
 * whenever the selection changes or the combo is validated.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using BoundPropertyEditor = PropertyEditor;
	internal class SparklineGeneralPanel : SparklinePanelBase
	{
		public SparklineGeneralPanel(SparklineChartDesigner designer) : base(designer, "General_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			Control name = CreateReportItemNameEditor(Designer.ReportItem);
			BoundPropertyEditor toolTip = new BoundPropertyEditor(ServiceProvider, Resources.Dashboard.Resources.SparklineSmartPanelTooltipLabel, Designer.ReportItem, "ToolTip");
			DataSetNamePanel sets = new DataSetNamePanel(ServiceProvider, Designer.ReportItem);

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(Stack(true, name, toolTip, sets));
			}
		}

		/// <summary>
		/// A vertical panel with a caption label above a combo box; the combo edits the item's data
		/// set name directly, with no separate apply step.
		/// </summary>
		private sealed class DataSetNamePanel : VerticalStackPanel
		{
			private LabelEx lblDataSetName;
			private ComboBoxEx cbDataSetName;
			private readonly IServiceProvider _serviceProvider;
			private readonly CustomReportItem _reportItem;
			public DataSetNamePanel(IServiceProvider serviceProvider, CustomReportItem reportItem)
			{
				_serviceProvider = serviceProvider ?? throw new System.ArgumentNullException(nameof(serviceProvider));
				_reportItem = reportItem ?? throw new System.ArgumentNullException(nameof(reportItem));
				InitializeComponent();
				// InitializeComponent must run first, because InitializeDataSetsCombo fills
				// cbDataSetName, which is still null until InitializeComponent creates it.
				InitializeDataSetsCombo();
			}

			private void InitializeComponent()
			{
				using (new SuspendLayoutTransaction(this))
				{
					lblDataSetName = new LabelEx(_serviceProvider, null)
					{
						Text = Resources.Dashboard.Resources.SparklineSmartPanelDatasetNameLabel,
						Margin = Padding.Empty,
						Dock = DockStyle.Top
					};
					cbDataSetName = new ComboBoxEx(_serviceProvider, null)
					{
						Margin = Padding.Empty,
						Dock = DockStyle.Fill
					};

					cbDataSetName.Validated += cbDataSetName_Validated;
					cbDataSetName.SelectedIndexChanged += cbDataSetName_SelectedIndexChanged;

					Controls.Add(lblDataSetName);
					Controls.Add(cbDataSetName);
				}
			}

			private void InitializeDataSetsCombo()
			{
				string dataSetName = _reportItem.CustomData.DataSetName;
				var report = GetCurrentReport();

				using (new SuspendLayoutTransaction(cbDataSetName))
				{
					// With no designer host, no PageReport root or no data set collection, the
					// list stays empty, but the current name is still shown below.
					if (report != null && report.Report?.DataSets != null)
					{
						for (int i = 0; i < report.Report.DataSets.Count; i++)
						{
							var ds = report.Report.DataSets[i];
							cbDataSetName.Items.Add(ds.Name);
						}
					}

					// A null data set name is shown as an empty string.
					cbDataSetName.Text = dataSetName ?? "";
				}
			}

			/// <summary>
			/// Validated covers text typed into the combo, and SelectedIndexChanged covers picks
			/// from the list; both store the current text.
			/// </summary>
			private void cbDataSetName_Validated(object sender, System.EventArgs e)
			{
				SetDataSetNameOnChart();
			}

			private void cbDataSetName_SelectedIndexChanged(object sender, System.EventArgs e)
			{
				SetDataSetNameOnChart();
			}

			private void SetDataSetNameOnChart()
			{
				// The combo text is stored as is, so an empty combo sets DataSetName to an empty
				// string rather than null.
				_reportItem.CustomData.DataSetName = cbDataSetName.Text;
			}

			/// <summary>
			/// Returns null when the service provider has no IDesignerHost or when the host's root
			/// component is not a PageReport.
			/// </summary>
			private PageReport GetCurrentReport()
			{
				var host = _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (host == null)
					return null;

				var report = host.RootComponent as PageReport;
				if (report == null)
					return null;

				return report;
			}
		}
	}
}
