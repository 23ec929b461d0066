/*
 * Builds the page that edits the selected axis's label font and padding through its LabelStyle,
 * and rebuilds that page whenever the axis raises TypeChanged.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DR = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartAxisLabelsAppearancePage : ChartPageBase
	{
		public ChartAxisLabelsAppearancePage(DvChartDesigner designer)
			: base(designer, false, "AxisLabelsAppearance_Panel")
		{
			InitializeComponent();
		}

		void InitializeComponent()
		{
			AxisDesigner ad = ChartDesigner.SelectedItem as AxisDesigner;
			ad.TypeChanged -= new EventHandler<EventArgs>(Axis_TypeChanged);
			ad.TypeChanged += new EventHandler<EventArgs>(Axis_TypeChanged);
			_styleFontEditor = new StyleFontEditor(ServiceProvider, ad.LabelStyle, Chart, true, true, true);
			_paddingEditorLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = DR.PaddingGroupLabel };
			_paddingEditor = new PaddingEditControl(ServiceProvider, ad.LabelStyle.Padding);
			using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(Stack(true, new Control[] {
	_styleFontEditor,
	_paddingEditorLabel,
	_paddingEditor}));
				this.AutoScroll = true;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The axis is read again from the chart's current selection; when that is not an axis
			// designer the cast gives null and nothing is detached.
			AxisDesigner ad = ChartDesigner.SelectedItem as AxisDesigner;
			if (ad != null)
			{
				ad.TypeChanged -= new EventHandler<EventArgs>(Axis_TypeChanged);
			}
			base.Dispose(disposing);
		}

		private void Axis_TypeChanged(object sender, EventArgs args)
		{
			InitializeComponent();
		}

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.DvChartPlotLabelsGeneralContext;
			}
		}
	}
}
