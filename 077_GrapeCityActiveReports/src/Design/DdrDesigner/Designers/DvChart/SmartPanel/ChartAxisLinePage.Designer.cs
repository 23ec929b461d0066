using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using static GrapeCity.ActiveReports.PageReportModel.Chart;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartAxisLinePage : ChartPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private ControlGroupHeadingLabel _appearanceGroupLabel;

		private TypedValueEditor _axisLineColor;
		private TypedValueEditor _axisLineWeight;
		private TypedValueEditor _axisLineStyle;
		private TypedValueEditor _axisLineVisible;

		public ChartAxisLinePage(DvChartDesigner designer)
			: base(designer, "AxisLine_Panel")
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			var axis = ChartDesigner.SelectedItem as AxisDesigner;

			_headingLabel = new (ServiceProvider);

			_appearanceGroupLabel = new (ServiceProvider)
			{
				Text = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.AppearanceGroupLabel,
			};

			var axisLineColorProperty = ComponentProperty.Create(axis.LineStyle, nameof(Line.Color));
			_axisLineColor = new (ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.ColorLabel, axisLineColorProperty);

			var axisLineWidthProperty = ComponentProperty.Create(axis.LineStyle, nameof(Line.Width));
			_axisLineWeight = new (ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.WidthLabel, axisLineWidthProperty);

			var axisLineStyleProperty = ComponentProperty.Create(axis.LineStyle, nameof(Line.Style));
			_axisLineStyle = new (ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.StyleLabel, axisLineStyleProperty);

			var axisLineVisibleProperty = ComponentProperty.Create(axis, nameof(Axis.AxisLine));
			_axisLineVisible = new (ServiceProvider, LayoutStyle.NoLabel, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.ShowLineCheckLabel, axisLineVisibleProperty);

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				_headingLabel.Text = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.LinePageHeading;
				Controls.Add(_headingLabel);
				Controls.Add(_axisLineVisible);
				Controls.Add(_appearanceGroupLabel);
				Controls.Add(_axisLineColor);
				Controls.Add(_axisLineWeight);
				Controls.Add(_axisLineStyle);
			}
		}

		public override Guid UserContext => ChartUserContexts.DvChartAxisLineContext;
	}
}
