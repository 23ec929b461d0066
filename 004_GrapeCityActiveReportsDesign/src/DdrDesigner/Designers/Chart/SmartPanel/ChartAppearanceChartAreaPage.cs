using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel.Chart;
using GrapeCity.ActiveReports.PageReportModel.Chart.ChartTypes;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Services.Html;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	using GrapeCity.ActiveReports.Design.Win.Internal;

	/// <summary>
	/// Represents the ChartArea panel of the Chart Appearance smart panel.
	/// </summary>
	internal partial class ChartAppearanceChartAreaPage : ChartPageBase
	{
		/// <summary>
		/// Both editors act on the chart through ChartDesigner.StyleDesigner; this page only hosts
		/// them under a heading.
		/// </summary>
		private StyleBorderEditor _styleBorderEditor;
		private StyleBackgroundFillEditor _styleFillEditor;
		private ChildPanelHeadingLabel _headingLabel;

		/// <summary>
		/// Initializes a new instance of the <see cref="ChartAppearanceChartAreaPage" /> class.
		/// </summary>
		/// <param name="chartDesigner">The <see cref="ChartDesigner"/></param>
		public ChartAppearanceChartAreaPage(ChartDesigner chartDesigner) : base(chartDesigner, "Area_Panel")
		{
			// No initialization guard is needed because this page wires no handlers of its own.
			this.InitializeComponent();
		}

		/// <summary>
		/// Initializes the component element.
		/// </summary>
		private void InitializeComponent()
		{
			_styleBorderEditor = new StyleBorderEditor(ServiceProvider, ChartDesigner.StyleDesigner, Chart);
			_styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, ChartDesigner.StyleDesigner, Chart);

			_headingLabel = new ChildPanelHeadingLabel(this.ServiceProvider);

			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				_headingLabel.Text = ChartAppearance.AppearanceChartAreaTitle;
				this.Controls.Add(_headingLabel);
				this.Controls.Add(_styleBorderEditor);
				this.Controls.Add(_styleFillEditor);
			}
		}

		/// <summary>
		/// Gets the user context.
		/// </summary>
		/// <value>The user context.</value>
		public override Guid UserContext
			=> SmartPanelContexts.ChartAppearanceSPChartAreaContext;
	}
}
