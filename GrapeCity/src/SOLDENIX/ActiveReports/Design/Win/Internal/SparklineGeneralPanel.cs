/*
 * Sparkline designer general page that stacks a name editor, a tooltip editor and a nested dataset
 * picker. The picker fills a combo box with the dataset names of the report found as the designer
 * host's root component and shows the item's current dataset name. It writes the combo text back
 * to the item's custom data whenever the selection changes or the combo passes validation, so both
 * picked and typed names are stored.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SparklineGeneralPanel : SparklinePanelBase
	{
		public SparklineGeneralPanel(SparklineChartDesigner designer) : base(designer, "General_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			var name = CreateReportItemNameEditor(Designer.ReportItem);
			var toolTipControl = new PropertyEditor(ServiceProvider, Resources.SparklineSmartPanelTooltipLabel, Designer.ReportItem, nameof(ReportItem.ToolTip));

			var dataContainer = new DataSetNamePanel(ServiceProvider, Designer.ReportItem);
			using (new LayoutSuspender(this, true))
			{
				Controls.Add(Stack(true, name, toolTipControl, dataContainer));
			}
		}

		private sealed class DataSetNamePanel : VerticalStackPanel
		{
			private LabelEx lblDataSetName;
			private ComboBoxEx cbDataSetName;
			private readonly IServiceProvider _serviceProvider;
			private readonly CustomReportItem _reportItem;

			public DataSetNamePanel(IServiceProvider serviceProvider, CustomReportItem reportItem)
			{
				_serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
				_reportItem = reportItem ?? throw new ArgumentNullException(nameof(reportItem));
				InitializeComponent();
				// Must follow InitializeComponent, which creates the combo box this fills.
				InitializeDataSetsCombo();
			}

			private void InitializeComponent()
			{
				using (new LayoutSuspender(this))
				{
					lblDataSetName = new LabelEx(_serviceProvider, null)
					{
						Margin = Padding.Empty,
						Dock = DockStyle.Top
					};
					lblDataSetName.Text = Resources.SparklineSmartPanelDatasetNameLabel;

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
				var name = _reportItem.CustomData.DataSetName;
				var report = GetCurrentReport();
				using (new LayoutSuspender(cbDataSetName))
				{
					// With no designer host, no page report root or no datasets, the list stays
					// empty, yet the current name is still shown so it can be kept or typed.
					if (report != null && report.Report != null && report.Report.DataSets != null)
					{
						for (int i = 0; i < report.Report.DataSets.Count; i++)
						{
							IDataSet item = report.Report.DataSets[i];
							cbDataSetName.Items.Add(item.Name);
						}
					}

					// A null dataset name shows as empty text.
					cbDataSetName.Text = name ?? string.Empty;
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
				// Stores the raw text, so an empty box stores an empty name and a typed name
				// missing from the list is stored as typed.
				_reportItem.CustomData.DataSetName = cbDataSetName.Text;
			}

			private GrapeCity.ActiveReports.PageReport GetCurrentReport()
			{
				// Returns null when the provider offers no IDesignerHost or its root component is
				// not a page report.
				if (!(_serviceProvider.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) is System.ComponentModel.Design.IDesignerHost designerHost))
				{
					return null;
				}

				if (!(designerHost.RootComponent is GrapeCity.ActiveReports.PageReport report))
				{
					return null;
				}

				return report;
			}
		}
	}
}
