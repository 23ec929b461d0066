/*
 * Smart-panel page for choosing a chart palette. It holds a typed-value editor bound to the
 * chart's "Palette" property and an editor for the chart's custom palette colors. The colors
 * editor is visible only while the chart's current palette has type Custom, and that is checked
 * both at build time and after each palette change.
 */
#region using

using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

#endregion

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	/// <summary>
	/// Summary description for ChartAppearancePalettePage.
	/// </summary>
	internal partial class ChartAppearancePalettePage : ChartPageBase
	{
		#region ** constructors

		public ChartAppearancePalettePage(ChartDesigner chartdesigner)
			: base(chartdesigner, "Palette_Panel")
		{
			this.InitializeComponent();
		}
		#endregion

		#region ** Methods (private)


		/// <summary>
		/// _isInitialized stays false while the controls are created, so OnLayout skips positioning
		/// until all three exist.
		/// </summary>
		private void InitializeComponent()
		{
			_isInitialized = false;

			_typedValuePalette = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, Resources.ChartAppearanceSmartPanel.ChartPaletteLabel,
				this.Chart, "Palette");

			this._headingLabel = new ChildPanelHeadingLabel(this.ServiceProvider);
			ComponentProperty _propertyChartCustomPaletteColors = ComponentProperty.Create(this.Chart, "ChartCustomPaletteColors");
			//initialize the direct editors
			_colorEditor = new CustomPaletteColorsCollectionEditor(this.ServiceProvider, this.Chart.ChartCustomPaletteColors, this.Chart, "ChartCustomPaletteColors");

			using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				this._headingLabel.Text = Resources.ChartAppearanceSmartPanel.AppearancePaletteTitle;
				this._typedValuePalette.ValueChanged += new EventHandler(OnChangedPalette);
				var palette = ChartPaletteHelper.GetAvailablePalettes().FirstOrDefault(a => a.Key == this.Chart.ChartPalette);
				this._colorEditor.Visible = palette.Type == ChartPaletteType.Custom;
				this.Controls.Add(this._headingLabel);
				this.Controls.Add(_typedValuePalette);
				this.Controls.Add(this._colorEditor);
			}
			_isInitialized = true;
		}

		#endregion
		/// <summary>
		/// Puts the colors editor under the palette editor and gives it the remaining height. For
		/// example, a 400-pixel client area with a 50-pixel palette editor and a 24-pixel heading
		/// leaves 326.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			if (this._isInitialized)
			{
				this._colorEditor.Top = _typedValuePalette.Bottom;
				this._colorEditor.Height = this.ClientSize.Height - _typedValuePalette.Height - this._headingLabel.Height;
			}
		}
		/// <summary>
		/// Reads the chart's ChartPalette rather than the editor's value, so it reflects whatever
		/// the editor has written to the chart.
		/// </summary>
		private void OnChangedPalette(object sender, EventArgs e)
		{
			var palette = ChartPaletteHelper.GetAvailablePalettes().FirstOrDefault(d => d.Key == this.Chart.ChartPalette);
			this._colorEditor.Visible = palette.Type == ChartPaletteType.Custom;
		}
		#region ** Infrastructure

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.ChartAppearanceSPPaletteContext;
			}
		}
		#endregion
	}
}
