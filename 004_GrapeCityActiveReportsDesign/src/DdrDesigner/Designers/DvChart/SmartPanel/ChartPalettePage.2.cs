/*
 * Builds the chart's palette page: a heading, a palette value editor bound to the chart's Palette
 * property, and a custom colors collection editor. The colors editor is visible only while Palette
 * is Custom, and layout sizes it to fill the height left below the other two controls.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	using System;
	using System.Windows.Forms;
	using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
	using GrapeCity.ActiveReports.Design.Controls;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
	using GrapeCity.ActiveReports.Design.Win.Internal;

	internal partial class ChartPalettePage : ChartPageBase
	{
		#region Constructor

		public ChartPalettePage(DvChartDesigner chart) : base(chart, "Palette_Panel")
		{
			InitializeComponent();
		}

		#endregion

		private void InitializeComponent()
		{
			_isInitialized = false;
			var componentProperty = ComponentProperty.Create(Chart, "Palette");

			_typedValuePalette = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, "", componentProperty);
			_colorEditor = new CustomPaletteColorsCollectionEditor(ServiceProvider, Chart.CustomPalette, Chart, "CustomPalette");
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				_headingLabel.Text = Design.Resources.DvChartSmartPanel.PalettePageHeading;
				_typedValuePalette.ValueChanged += new EventHandler(OnChangedPalette);
				_colorEditor.Visible = Chart.Palette == ChartPalette.Custom;
				this.Controls.Add(_headingLabel);
				this.Controls.Add(_typedValuePalette);
				this.Controls.Add(_colorEditor);
			}

			_isInitialized = true;
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);

			if (_isInitialized)
			{
				_colorEditor.Top = _typedValuePalette.Bottom;
				// Worked example: a client height of 300, an editor height of 24 and a heading
				// height of 20 leave 256 for the colors editor.
				_colorEditor.Height = ClientSize.Height - _typedValuePalette.Height - _headingLabel.Height;
			}
		}

		private void OnChangedPalette(object sender, EventArgs e)
		{
			// The visibility is read from Chart.Palette, not from the event arguments.
			_colorEditor.Visible = Chart.Palette == ChartPalette.Custom;
		}

		public override Guid UserContext => SmartPanelContexts.DvChartPaletteContext;
	}
}
