/*
 * Builds the palette page: a picker bound to the chart's Palette property and an editor for the
 * CustomPalette colors. The color editor is shown only while Palette is Custom, and it is
 * re-checked on every picker ValueChanged.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartPalettePage : ChartPageBase
	{
		public ChartPalettePage(DvChartDesigner chartDesigner) : base(chartDesigner, "Palette_Panel")
		{
			this.InitializeComponent();
		}
		private void InitializeComponent()
		{
			this._isInitialized = false;
			ComponentProperty componentProperty = ComponentProperty.Create(this.Chart, "Palette");
			this._typedValuePalette = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, "", componentProperty);
			this._colorEditor = new CustomPaletteColorsCollectionEditor(ServiceProvider, this.Chart.CustomPalette, this.Chart, "CustomPalette");
			this._headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			using (new SuspendLayoutTransaction(this))
			{
				base.Controls.Clear();
				this._headingLabel.Text = DvChartSmartPanel.PalettePageHeading;
				this._typedValuePalette.ValueChanged += this.OnChangedPalette;
				this._colorEditor.Visible = (this.Chart.Palette == GrapeCity.ActiveReports.PageReportModel.DV.ChartPalette.Custom);
				base.Controls.Add(this._headingLabel);
				base.Controls.Add(this._typedValuePalette);
				base.Controls.Add(this._colorEditor);
			}
			this._isInitialized = true;
		}
		/// <summary>
		/// _isInitialized skips this sizing until InitializeComponent has added all controls. After
		/// that, the color editor starts at the picker's bottom and takes the remaining height. For
		/// example, a client height of 300, a 40-pixel picker and a 25-pixel heading give it 235.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			if (this._isInitialized)
			{
				this._colorEditor.Top = this._typedValuePalette.Bottom;
				this._colorEditor.Height = base.ClientSize.Height - this._typedValuePalette.Height - this._headingLabel.Height;
			}
		}
		private void OnChangedPalette(object sender, EventArgs e)
		{
			this._colorEditor.Visible = (this.Chart.Palette == GrapeCity.ActiveReports.PageReportModel.DV.ChartPalette.Custom);
		}
		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.DvChartPaletteContext;
			}
		}
	}
}
