/*
 * Edits the chart palette. A heading sits above a palette editor bound to the chart's Palette
 * property, followed by a custom colors collection editor. The colors editor is visible only when
 * the palette matching Chart.ChartPalette has type Custom. Visibility is checked at construction
 * and again after every palette value change. Layout stretches the colors editor to fill the space
 * below the palette editor.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal class ChartAppearancePalettePage : ChartPageBase
	{
		private TypedValueEditor _typedValuePalette;
		private ChildPanelHeadingLabel _headingLabel;
		private CustomPaletteColorsCollectionEditor _colorEditor;
		/// <summary>
		/// OnLayout can run while InitializeComponent is still adding controls; this flag keeps it
		/// from sizing the editor before then.
		/// </summary>
		private bool _isInitialized;

		public ChartAppearancePalettePage(ChartDesigner designer)
			: base(designer, "Palette_Panel")
		{
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			_isInitialized = false;

			this._typedValuePalette = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, ChartAppearanceSmartPanel.ChartPaletteLabel, Chart, nameof(this.Chart.Palette));
			this._headingLabel = new ChildPanelHeadingLabel(this.ServiceProvider);

			ComponentProperty.Create(Chart, nameof(Chart.ChartCustomPaletteColors));

			this._colorEditor = new CustomPaletteColorsCollectionEditor(this.ServiceProvider,
				Chart.ChartCustomPaletteColors, Chart, nameof(Chart.ChartCustomPaletteColors));

			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();

				this._headingLabel.Text = ChartAppearanceSmartPanel.AppearancePaletteTitle;
				this._typedValuePalette.ValueChanged += this.OnChangedPalette;

				var selectedPalette = ChartPaletteHelper.GetAvailablePalettes()
					.FirstOrDefault(a => a.Key == Chart.ChartPalette);

				this._colorEditor.Visible = selectedPalette.Type == ChartPaletteType.Custom;

				this.Controls.Add(this._headingLabel);
				this.Controls.Add(this._typedValuePalette);
				this.Controls.Add(this._colorEditor);
			}

			_isInitialized = true;
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			if (_isInitialized)
			{
				_colorEditor.Top = _typedValuePalette.Bottom;
				// The colors editor takes the height left over, for example a 400 client height
				// minus a 60 palette editor minus a 30 heading gives 310.
				_colorEditor.Height = ClientSize.Height - _typedValuePalette.Height - _headingLabel.Height;
			}
		}
		
		/// <summary>
		/// Chart.ChartPalette is read again rather than the sender's value.
		/// </summary>
		private void OnChangedPalette(object sender, EventArgs e)
		{
			var selectedPalette = ChartPaletteHelper.GetAvailablePalettes()
				.FirstOrDefault(a => a.Key == Chart.ChartPalette);

			this._colorEditor.Visible = selectedPalette.Type == ChartPaletteType.Custom;
		}

		public override Guid UserContext => SmartPanelContexts.ChartAppearanceSPPaletteContext;
	}
}
