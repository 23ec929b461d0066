/*
 * Builds the palette page, with a palette selector bound to the chart's Palette property and a
 * custom colors editor. That editor is shown only while the palette is Custom and is toggled again
 * on every palette edit.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPalettePage : ChartPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private TypedValueEditor _typedValuePalette;
		private CustomPaletteColorsCollectionEditor _colorEditor;
		/// <summary>
		/// Stays false during InitializeComponent so OnLayout does not place controls before they
		/// exist.
		/// </summary>
		private bool _isInitialized;
		public ChartPalettePage(DvChartDesigner chartDesigner)
			: base(chartDesigner, "Palette_Panel")
		{
			InitializeComponent();
		}
		private void InitializeComponent()
		{
			_isInitialized = false;
			ComponentProperty property = ComponentProperty.Create(Chart, "Palette");
			_typedValuePalette = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, "", property);
			_colorEditor = new CustomPaletteColorsCollectionEditor(ServiceProvider, Chart.CustomPalette, Chart, "CustomPalette");
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			using (new SuspendLayoutTransaction(this))
			{
				base.Controls.Clear();
				_headingLabel.Text = SmartPanels.DvChart.PalettePageHeading;
				_typedValuePalette.ValueChanged += OnChangedPalette;
				_colorEditor.Visible = Chart.Palette == ChartPalette.Custom;
				base.Controls.Add(_headingLabel);
				base.Controls.Add(_typedValuePalette);
				base.Controls.Add(_colorEditor);
			}
			_isInitialized = true;
		}
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			if (_isInitialized)
			{
				_colorEditor.Top = _typedValuePalette.Bottom;
				// The colors editor gets whatever client height the selector and heading leave;
				// for example 400 - 24 - 30 = 346 pixels.
				_colorEditor.Height = base.ClientSize.Height - _typedValuePalette.Height - _headingLabel.Height;
			}
		}
		private void OnChangedPalette(object sender, EventArgs e)
		{
			_colorEditor.Visible = Chart.Palette == ChartPalette.Custom;
		}
		public override Guid UserContext => SmartPanelContexts.DvChartPaletteContext;
	}
}
