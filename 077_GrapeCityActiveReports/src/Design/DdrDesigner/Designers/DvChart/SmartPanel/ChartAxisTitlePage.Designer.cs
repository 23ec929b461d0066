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
using static GrapeCity.ActiveReports.PageReportModel.Chart;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartAxisTitlePage : ChartPageBase
	{

		private ChildPanelHeadingLabel _headingLabel;

		private TypedValueEditor _axisTitle;
		private StyleFontEditor _styleFontEditor;

		private ControlGroupHeadingLabel _paddingEditorLabel;
		private PaddingEditControl _paddingEditor;

		public ChartAxisTitlePage(DvChartDesigner designer)
			: base(designer, false, "AxisTitle_Panel")
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			var axis = ChartDesigner.SelectedItem as AxisDesigner;

			var axisTitleProperty = ComponentProperty.Create(axis, nameof(Axis.Title));
			_axisTitle = new (ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.TitleTextLabel, axisTitleProperty);

			_styleFontEditor = new (ServiceProvider, axis.TitleStyle, Chart, true, true, true);

			_paddingEditorLabel = new (ServiceProvider)
			{
				Text = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.PaddingGroupLabel,
			};
			_paddingEditor = new (ServiceProvider, axis.TitleStyle.Padding);

			_headingLabel = new (ServiceProvider)
			{
				Text = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.TitlePageHeading,
			};

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				Controls.Add(Stack(
					grouped: true,
					_headingLabel,
					_axisTitle,
					_styleFontEditor,
					_paddingEditorLabel,
					_paddingEditor
				));

				AutoScroll = true;
			}
		}

		public override Guid UserContext => ChartUserContexts.DvChartAxisTitleContext;
	}
}
