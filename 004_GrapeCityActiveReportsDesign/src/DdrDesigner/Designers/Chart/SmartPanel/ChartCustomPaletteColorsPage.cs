/*
 * Fills a smart-panel page with a heading label and an editor for the chart's custom palette
 * colors, bound to Chart.ChartCustomPaletteColors.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	using GrapeCity.ActiveReports.Design.Controls;
	using GrapeCity.ActiveReports.Design.Controls.Layout;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
	using GrapeCity.ActiveReports.Design.Resources;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.PageReportModel;
	using System;
	using System.Windows.Forms;

	internal partial class ChartCustomPaletteColorsPage : ChartPageBase
	{
		public ChartCustomPaletteColorsPage(ChartDesigner chart)
			: base(chart, "CustomPaletteColors_Panel")
		{
			InitializeComponent();
		}

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.ChartSPAppearanceContext;
			}
		}

		public void InitializeComponent()
		{
			_colorEditor = new CustomPaletteColorsCollectionEditor(ServiceProvider, Chart.ChartCustomPaletteColors, Chart, "ChartCustomPaletteColors");

			var headerLabel = new ChildPanelHeadingLabel(ServiceProvider)
			{
				Text = ChartAppearanceSmartPanel.ChartCustomPaletteColorsPageTitle,
				Dock = DockStyle.Top,
				TabIndex = 0
			};
			_colorEditor.Dock = DockStyle.Fill;

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear(); //just remove any previously existing controls
				Controls.Add(headerLabel);
				Controls.Add(_colorEditor);
				_colorEditor.BringToFront();
			}
		}
	}
}
