/*
 * Builds the general legend page of the chart smart panel from five property editors bound to the
 * chart legend's Visible, UseSmartSettings, Layout, Position and InsidePlotArea properties, each
 * reporting changes through the chart's Legend descriptor. The two checkbox editors feed
 * OnCheckedValueChanged, which reruns UpdateUI once construction is finished. Layout, position and
 * the inside-plot-area option are enabled only while the legend is shown and smart settings are
 * off.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Wizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Wizard.Panels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.PropertyControls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal partial class ChartLegendGeneralPage : ChartPageBase
	{
        internal ChartLegendGeneralPage(ChartDesigner chartDesigner)
			: base(chartDesigner, "General_Panel")
		{
			InitializeComponent();
			UpdateUI();
		}

        private void InitializeComponent()
		{
			_isInitialized = false;

			ComponentProperty prop01 = ComponentProperty.Create(Chart.Legend, "Visible");
			prop01.AddComponentUpdateNotification(Chart, LegendDescriptor);
			_typedValueShowChartLegend = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ChartLegendSmartPanel.ChartLegendShowLegendLabel, prop01);

			ComponentProperty prop02 = ComponentProperty.Create(Chart.Legend, "UseSmartSettings");
			prop02.AddComponentUpdateNotification(Chart, LegendDescriptor);
			_typedValueUseSmartSettings = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ChartLegendSmartPanel.ChartLegendUseSmartSettingsLabel, prop02);

			ComponentProperty prop03 = ComponentProperty.Create(Chart.Legend, "Layout");
			prop03.AddComponentUpdateNotification(Chart, LegendDescriptor);
			_typedValueLayout = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartLegendSmartPanel.ChartLegendLayoutLabel, prop03);

			ComponentProperty prop04 = ComponentProperty.Create(Chart.Legend, "Position");
			prop04.AddComponentUpdateNotification(Chart, LegendDescriptor);
			_typedValuePosition = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartLegendSmartPanel.ChartLegendPositionLabel, prop04);

			ComponentProperty prop05 = ComponentProperty.Create(Chart.Legend, "InsidePlotArea");
			prop05.AddComponentUpdateNotification(Chart, LegendDescriptor);
			_typedValueDisplayInsidePlotArea = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ChartLegendSmartPanel.ChartLegendShowLegendInPlotAreaLabel, prop05);

			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				_headingLabel.Text = ChartLegendSmartPanel.LegendGeneralTitle;

				_typedValueShowChartLegend.ValueChanged += OnCheckedValueChanged;
				_typedValueUseSmartSettings.ValueChanged += OnCheckedValueChanged;

				Controls.Add(_headingLabel);
				Controls.Add(_typedValueShowChartLegend);
				Controls.Add(_typedValueUseSmartSettings);
				Controls.Add(_typedValueLayout);
				Controls.Add(_typedValuePosition);
				Controls.Add(_typedValueDisplayInsidePlotArea);
			}
			_isInitialized = true;
		}

        private void OnCheckedValueChanged(object sender, EventArgs e)
		{
			// _isInitialized is false until all editors are created and added, so value changes
			// raised during InitializeComponent do not run UpdateUI on a half-built page.
			if (_isInitialized)
				UpdateUI();
		}

        private void UpdateUI()
		{
			bool value = (bool)_typedValueShowChartLegend.Value;
			_typedValueUseSmartSettings.Enabled = value;

			bool useSmartSettings = (bool)_typedValueUseSmartSettings.Value;
			// Example: Visible true and UseSmartSettings true give false here, so the three layout
			// editors are disabled while the smart-settings checkbox itself stays enabled.
			value = value && !useSmartSettings;
			_typedValueLayout.Enabled = value;
			_typedValuePosition.Enabled = value;
			_typedValueDisplayInsidePlotArea.Enabled = value;
		}

		public override Guid UserContext
		{
			get { return SmartPanelContexts.ChartLegendSPGeneralContext; }
		}
	}
}
