/*
 * Legend style page: one StyleDesigner wraps the legend's Style and is shared by the font, border
 * and fill editors, which are stacked under a heading. The editors are enabled only while the
 * legend is visible. This is checked at construction and again on each visibility change, so an
 * edit to Visible made elsewhere shows here the next time the page appears.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.PropertyControls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal partial class ChartLegendStylePage : ChartPageBase
	{
		public ChartLegendStylePage(ChartDesigner chartDesigner)
			: base(chartDesigner, "Style_Panel")
		{
			InitializeComponent();
			UpdateUI();
		}

		private void InitializeComponent()
		{
			var styleDesigner = new StyleDesigner(Chart.Legend.Style, Chart) { Site = Chart.Site };

			_styleBorderEditor = new StyleBorderEditor(ServiceProvider, styleDesigner, Chart);
			_styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, styleDesigner, Chart);
			_styleFontEditor = new StyleFontEditor(ServiceProvider, styleDesigner, Chart);

			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				_headingLabel.Text = ChartLegendSmartPanel.LegendStyleTitle;
				Controls.Add(_headingLabel);
				Controls.Add(_styleFontEditor);
				Controls.Add(_styleBorderEditor);
				Controls.Add(_styleFillEditor);
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			UpdateUI();
		}

		private void UpdateUI()
		{
			_styleFontEditor.Enabled = Chart.Legend.Visible;
			_styleBorderEditor.Enabled = Chart.Legend.Visible;
			_styleFillEditor.Enabled = Chart.Legend.Visible;
		}

		public override Guid UserContext
		{
			get { return SmartPanelContexts.ChartLegendSPStyleContext; }
		}
	}
}
