/*
 * Lets the user choose a chart's data set and plot template as one wizard page. On construction it
 * gives the chart the report's first data set when none is set. It then resolves the selected
 * plot's current template from that plot and its value axes, and applies that template to the
 * designer. Changing the data set calls ClearEncoding on the context, blanks the category sort
 * field and retitles the selected plot's axes. Choosing a template applies it only when it differs
 * from the last one applied.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartWizardGeneralPage : ChartPageBase, IChartWizardPage
	{
		/// <summary>
		/// Represents the ChartWizardGeneralPage class constructor.
		/// </summary>
		/// <param name="context">The chart wizard context</param>
		public ChartWizardGeneralPage(ChartWizardContext context)
			: base(context.ChartDesigner, "ChartWizard_GeneralPanel")
		{
			_context = context;
			AutoScroll = true;
			InitializeComponent();
		}

		/// <inheritdoc/>
		public override Guid UserContext => SmartPanelContexts.ChartWizardGeneralContext;

		/// <inheritdoc/>
		public void SelectedStepChanging(DesignerActionPage nextPage, bool goingForward)
		{
		}

		/// <summary>
		/// The data set is defaulted before the editor is bound to DataSetName, so the editor shows
		/// it. The template is resolved and applied before the selector is built with it as its
		/// initial value.
		/// </summary>
		private void InitializeComponent()
		{
			_chartTypeEditorLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = Design.Resources.DvChartSmartPanel.ChartWizardChartTypeGroupLabel };

			_dataSetNameEditorLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = Design.Resources.DvChartSmartPanel.ChartWizardDataSetNameGroupLabel };

			var report = DesignerUtilities.GetReportFromServiceProvider(ServiceProvider);

			if (string.IsNullOrEmpty(Chart.DataSetName) && report.DataSets.Count > 0)
			{
				Chart.DataSetName = report.DataSets[0].Name;
			}

			_dataSetName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DataSetSmartPanel.DataSetNameLabelText, Chart, "DataSetName");
			_dataSetName.ValueChanged += DataSetName_ValueChanged;

			_currentTemplateType = ResolveCurrentTemplateType();

			ChartDesigner.SetTemplate(_currentTemplateType);

			_templateTypes = new TemplateTypeSelector(ServiceProvider, _currentTemplateType)
			{
				Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
				Width = ClientSize.Width,
				TabStop = false //the selector does not have own field editors and doesn't process tab navigation
			};

			_templateTypes.ChartPlotTemplateChanged += OnChartPlotTemplateChanged;
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_dataSetNameEditorLabel);
				Controls.Add(_dataSetName);
				Controls.Add(_chartTypeEditorLabel);
				Controls.Add(_templateTypes);
			}
		}

		private void DataSetName_ValueChanged(object sender, EventArgs e)
		{
			// Keeps the wizard context's data set name in step with the editor's value.
			_context.DataSetName = (string)_dataSetName.Value;
			_context.ClearEncoding();

			var categoryEncoding = ChartDesigner.SelectedPlot.Encodings.Category;
			if (categoryEncoding != null)
			{
				ComponentProperty.Create(categoryEncoding, "SortingField").SetValue(ExpressionInfo.EmptyString);
			}

			// Only the first axis of each type that lists the selected plot by name gets a default
			// title.
			var categoryAxis = Chart.PlotArea.Axes.FirstOrDefault(f => f.Type == AxisType.Category && f.Plots.Contains(ChartDesigner.SelectedPlot.Name));
			if (categoryAxis != null)
			{
				categoryAxis.Title = ExpressionInfo.FromString("Category");
			}

			var valueAxis = Chart.PlotArea.Axes.FirstOrDefault(g => g.Type == AxisType.Value && g.Plots.Contains(ChartDesigner.SelectedPlot.Name));
			if (valueAxis != null)
			{
				valueAxis.Title = ExpressionInfo.FromString("Value");
			}
		}

		private void OnChartPlotTemplateChanged(object sender, EventArgs e)
		{
			// Doughnut, Funnel, Pie and Pyramid are swapped for their "Stacked" enum member, e.g.
			// Pie becomes PieStacked. On this pass nothing is applied and _currentTemplateType
			// stays unchanged.
			if (_templateTypes.PlotTemplate == DvChartTemplateType.Doughnut
				|| _templateTypes.PlotTemplate == DvChartTemplateType.Funnel
				|| _templateTypes.PlotTemplate == DvChartTemplateType.Pie
				|| _templateTypes.PlotTemplate == DvChartTemplateType.Pyramid)
			{
				var templateTypeString = $"{_templateTypes.PlotTemplate}Stacked";
				if (Enum.TryParse(templateTypeString,
					out DvChartTemplateType templateType))
					_templateTypes.PlotTemplate = templateType;
				return;
			}
			else if (_currentTemplateType != _templateTypes.PlotTemplate)
			{
				// Skips reapplying when the chosen template is already the current one.
				ChartDesigner.SetTemplate(_templateTypes.PlotTemplate);
			}
			_currentTemplateType = _templateTypes.PlotTemplate;
		}

		private DvChartTemplateType ResolveCurrentTemplateType()
		{
			var plot = ChartDesigner.SelectedPlot?.Component;
			var axes = ChartDesigner.PlotArea.Axes.Where(a => a.Component.Plots.Contains(plot.Name) &&
			                                                  a.Component.Type == AxisType.Value).Select(a => a.Component);

			return TemplateManager.ResolveTemplateType(plot, axes);
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			// Layout events raised before InitializeComponent has created the controls are
			// ignored.
			if (_dataSetNameEditorLabel == null)
				return;

			DoLayout();
		}

		private void DoLayout()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				// Stacks the controls at x=0 with 6-pixel gaps: a label ending at y=20 puts the
				// editor at y=26.
				var spacing = 6;
				_dataSetNameEditorLabel.Location = new System.Drawing.Point(0, 0);
				_dataSetName.Location = new System.Drawing.Point(0, _dataSetNameEditorLabel.Bottom + spacing);
				_chartTypeEditorLabel.Location = new System.Drawing.Point(0, _dataSetName.Bottom + spacing);
				_templateTypes.Location = new System.Drawing.Point(0, _chartTypeEditorLabel.Bottom + spacing);
			}
		}
	}
}
