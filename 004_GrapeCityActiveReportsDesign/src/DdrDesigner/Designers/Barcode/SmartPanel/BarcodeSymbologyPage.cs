/*
 * Shows the barcode settings page of the smart panel, where the chosen symbology decides which
 * option editors appear. The constructor stacks four common editors into _layout and creates the
 * symbology-specific editors without adding them. UpdateUI then adds or removes those editors from
 * _layout to match Designer.Symbology. When the symbology editor reports a change, UpdateUI runs
 * first and UpdateLayout then resizes the stack. The _initialized flag makes UpdateLayout and the
 * Code49 grouping handler do nothing while controls are being rearranged.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed partial class BarcodeSymbologyPage : BarcodePageBase
	{
		internal BarcodeSymbologyPage(BarcodeDesigner barcodeDesigner) : base(barcodeDesigner, false, "BarcodeSettings_Panel")
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The caption grouping editor and every option editor are stored in fields rather than
		/// stacked, so the UpdateUI call at the end can decide which of them join _layout for the
		/// current symbology.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScroll = true;
			BarcodeSymbologyEditor barcodeSymbologyEditor = new BarcodeSymbologyEditor(this.ServiceProvider, this.Designer.BarcodeComponent, BarcodeSmartPanel.Symbology, "Symbology");
			barcodeSymbologyEditor.SymbologyEditor.ValueChanged += new EventHandler(this.OnSymbologyEditorValueChanged);
			BarcodeSettingsEditor barcodeSettingsEditor = new BarcodeSettingsEditor(this.ServiceProvider, this.Designer.BarcodeComponent);
			QuietZoneEditor quietZoneEditor = new QuietZoneEditor(this.ServiceProvider, this.Designer.BarcodeComponent);
			BarcodeChecksumEditor barcodeChecksumEditor = new BarcodeChecksumEditor(this.ServiceProvider, this.Designer.BarcodeComponent, BarcodeSmartPanel.ComputeChecksum, "CheckSum");
			this._captionGroupingEditor = new BarcodeCaptionGroupingEditor(this.ServiceProvider, this.Designer.BarcodeComponent, BarcodeSmartPanel.CaptionGroupingLabel, "CaptionGrouping");
			this._layout = this.Stack(barcodeSymbologyEditor, barcodeSettingsEditor, quietZoneEditor, barcodeChecksumEditor);
			using (new SuspendLayoutTransaction(this, true))
			{
				this.Controls.Add(this._layout);
			}

			this._supplementOptionsEditor = new SupplementOptionsEditor(this.ServiceProvider, this.Designer.BarcodeComponent, "SupplementValue", "SupplementCaptionLocation", false);
			this._pdf417OptionsEditor = new Pdf417OptionsEditor(this.ServiceProvider, this.Designer.BarcodeComponent, true);
			this._microPDF417OptionsEditor = new MicroPdf417OptionsEditor(this.ServiceProvider, this.Designer.BarcodeComponent, true);
			this._gs1CompositeOptionsEditor = new GS1CompositeOptionsEditor(this.ServiceProvider, this.Designer.BarcodeComponent, true);
			this._rssExpandedStackedOptionsLabel = new ControlGroupHeadingLabel(this.ServiceProvider)
			{
				Text = BarcodeSmartPanel.RssExpandedStackedOptions,
				Dock = DockStyle.Top
			};
			this._rssExpandedStackedRowCount = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.RssExpandedStackedOptionsRowCount, this.Designer.BarcodeComponent, "RssExpandedStackedRowCount")
			{
				Indentions = 1,
				Dock = DockStyle.Top
			};
			this._qrCodeOptionsEditor = new QRCodeOptionsEditor(this.ServiceProvider, this.Designer.BarcodeComponent, true);
			this._gs1QrCodeOptionsEditor = new GS1QRCodeOptionsEditor(this.ServiceProvider, this.Designer.BarcodeComponent, true);
			this._microQRCodeOptionsEditor = new MicroQRCodeOptionsEditor(this.ServiceProvider, this.Designer.BarcodeComponent, true);
			this._dataMatrixOptionsEditor = new DataMatrixOptionsEditor(this.ServiceProvider, this.Designer.BarcodeComponent, true);
			this._gs1DataMatrixOptionsEditor = new GS1DataMatrixOptionsEditor(this.ServiceProvider, this.Designer.BarcodeComponent, true);
			this._ean128Fnc1OptionsEditor = new Ean128Fnc1OptionsEditor(this.ServiceProvider, this.Designer.BarcodeComponent, true);
			this._maxiCodeOptionsEditor = new MaxiCodeOptionsEditor(this.ServiceProvider, this.Designer.BarcodeComponent, true);
			this._aztecOptionsEditor = new AztecOptionsEditor(this.ServiceProvider, this.Designer.BarcodeComponent, true);
			this._code49OptionsLabel = new ControlGroupHeadingLabel(this.ServiceProvider)
			{
				Text = BarcodeSmartPanel.Code49Options,
				Dock = DockStyle.Top
			};
			this._code49Grouping = new TypedValueEditor(this.ServiceProvider, LayoutStyle.NoLabel, BarcodeSmartPanel.Code49OptionsGrouping, this.Designer.BarcodeComponent, "Code49Grouping")
			{
				Dock = DockStyle.Top,
				Indentions = 1
			};
			this._code49Grouping.ValueChanged += new EventHandler(this.OnCode49GroupingValueChanged);
			this._code49GroupNumber = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.Code49OptionsGroupNumber, this.Designer.BarcodeComponent, "Code49GroupNumber")
			{
				Dock = DockStyle.Top,
				Indentions = 2
			};
			this.UpdateUI();
		}

		/// <summary>
		/// Clearing _initialized while this runs makes nested calls return at once, and the finally
		/// block restores the flag even if sizing throws.
		/// </summary>
		private void UpdateLayout()
		{
			// The flag is first set when UpdateCode49Options finishes inside the constructor's
			// UpdateUI call, so no resizing happens before then.
			if (!this._initialized)
			{
				return;
			}
			this._initialized = false;
			try
			{
				// Only the height is applied, so the width stays as it is; for example, hiding the
				// PDF417 editor lowers the preferred height, and the stack shrinks and repaints.
				Size preferredSize = this._layout.GetPreferredSize(this._layout.Size);
				if (preferredSize.Height != this._layout.Height)
				{
					this._layout.SetBounds(0, 0, preferredSize.Width, preferredSize.Height, BoundsSpecified.Height);
					this.Refresh();
				}
				// When the scroll range no longer matches the layout height minus one,
				// PerformLayout brings the scrollable area up to date with the new height.
				if (this.VerticalScroll.Visible && this.VerticalScroll.Maximum > 100 && this.VerticalScroll.Maximum != this._layout.Height - 1)
				{
					this.PerformLayout();
				}
			}
			finally
			{
				this._initialized = true;
			}
		}

		public override Guid UserContext => SmartPanelContexts.BarcodeSPSettingsContext;

		/// <summary>
		/// Every call recomputes each optional group from the current symbology; because adding and
		/// removing skip controls already in the target state, repeated calls cause no duplicates.
		/// </summary>
		private void UpdateUI()
		{
			this.UpdateBarcodeOptionsEditor(BarcodeCaptionGroupingEditor.HasCaptionGrouping(this.Designer.Symbology), this._captionGroupingEditor);
			this.UpdateSupplementOptions();
			this.UpdateBarcodeOptionsEditor(this.HasBarcodeOptions(BarCodeStyle.RSSExpandedStacked), this._rssExpandedStackedOptionsLabel, this._rssExpandedStackedRowCount);
			this.UpdateBarcodeOptionsEditor(this.HasBarcodeOptions(BarCodeStyle.Pdf417), this._pdf417OptionsEditor);
			this.UpdateBarcodeOptionsEditor(this.HasBarcodeOptions(BarCodeStyle.MicroPdf417), this._microPDF417OptionsEditor);
			this.UpdateBarcodeOptionsEditor(this.HasGS1CompositeOptions, this._gs1CompositeOptionsEditor);
			// Code49 has its own method because its group number editor's enabled state also
			// depends on the component's Code49Grouping value.
			this.UpdateCode49Options();
			this.UpdateBarcodeOptionsEditor(this.HasBarcodeOptions(BarCodeStyle.EAN128FNC1), this._ean128Fnc1OptionsEditor);
			this.UpdateBarcodeOptionsEditor(this.HasBarcodeOptions(BarCodeStyle.GS1QRCode), this._gs1QrCodeOptionsEditor);
			this.UpdateBarcodeOptionsEditor(this.HasBarcodeOptions(BarCodeStyle.QRCode), this._qrCodeOptionsEditor);
			this.UpdateBarcodeOptionsEditor(this.HasBarcodeOptions(BarCodeStyle.MicroQRCode), this._microQRCodeOptionsEditor);
			this.UpdateBarcodeOptionsEditor(this.HasBarcodeOptions(BarCodeStyle.DataMatrix), this._dataMatrixOptionsEditor);
			this.UpdateBarcodeOptionsEditor(this.HasBarcodeOptions(BarCodeStyle.GS1DataMatrix), this._gs1DataMatrixOptionsEditor);
			this.UpdateBarcodeOptionsEditor(this.HasBarcodeOptions(BarCodeStyle.MaxiCode), _maxiCodeOptionsEditor);
			this.UpdateBarcodeOptionsEditor(this.HasBarcodeOptions(BarCodeStyle.Aztec), _aztecOptionsEditor);
		}

		/// <summary>
		/// The label is set before the editor is shown; for example, switching from EAN_13 to UPC_A
		/// keeps the editor in place but changes its heading.
		/// </summary>
		private void UpdateSupplementOptions()
		{
			if (this.HasSupplementOptions)
			{
				this._supplementOptionsEditor.LabelText = this.SupplementOptionsLabelText;
			}
			this.UpdateBarcodeOptionsEditor(this.HasSupplementOptions, this._supplementOptionsEditor);
		}

		/// <summary>
		/// True only for the EAN_8, EAN_13, UPC_A, UPC_E0 and UPC_E1 symbologies.
		/// </summary>
		private bool HasSupplementOptions
		{
			get
			{
				BarCodeStyle symbology = this.Designer.Symbology;
				switch (symbology)
				{
				case BarCodeStyle.EAN_8:
				case BarCodeStyle.EAN_13:
				case BarCodeStyle.UPC_A:
				case BarCodeStyle.UPC_E0:
				case BarCodeStyle.UPC_E1:
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// EAN_8 and EAN_13 get the EAN text; every other value, including the three UPC styles,
		/// gets the UPC text.
		/// </summary>
		private string SupplementOptionsLabelText
		{
			get
			{
				BarCodeStyle symbology = this.Designer.Symbology;
				switch (symbology)
				{
				case BarCodeStyle.EAN_8:
				case BarCodeStyle.EAN_13:
					return BarcodeSmartPanel.EanSupplementOptions;
				default:
					return BarcodeSmartPanel.UpcSupplementOptions;
				}
			}
		}

		private bool HasGS1CompositeOptions
		{
			get
			{
				BarCodeStyle symbology = this.Designer.Symbology;
				if (symbology != BarCodeStyle.RSS14Stacked && symbology != BarCodeStyle.RSSLimited)
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// While the flag is cleared, grouping ValueChanged events are ignored and
		/// SetGroupingEnabled is called explicitly once the editors are in place.
		/// </summary>
		private void UpdateCode49Options()
		{
			this._initialized = false;
			try
			{
				this.UpdateBarcodeOptionsEditor(this.HasBarcodeOptions(BarCodeStyle.Code49), this._code49OptionsLabel, this._code49Grouping, this._code49GroupNumber);
				if (this.HasBarcodeOptions(BarCodeStyle.Code49))
				{
					this.SetGroupingEnabled();
				}
			}
			finally
			{
				this._initialized = true;
			}
		}

		private void SetGroupingEnabled()
		{
			// The group number can be edited only while grouping is switched on for the component.
			this._code49GroupNumber.Enabled = this.Designer.BarcodeComponent.Code49Grouping;
		}

		private void OnCode49GroupingValueChanged(object sender, EventArgs e)
		{
			if (this._initialized)
			{
				this.SetGroupingEnabled();
			}
		}

		private bool HasBarcodeOptions(BarCodeStyle barCodeStyle)
		{
			return this.Designer.Symbology == barCodeStyle;
		}

		/// <summary>
		/// Controls are handled in the order given, so a heading such as the RSS expanded stacked
		/// label is added ahead of its editor.
		/// </summary>
		private void UpdateBarcodeOptionsEditor(bool visible, params Control[] controls)
		{
			foreach (Control control in controls)
			{
				if (visible)
				{
					this.AddControl(control);
				}
				else
				{
					this.RemoveControl(control);
				}
			}
		}

		private void AddControl(Control control)
		{
			if (!this._layout.Controls.Contains(control))
			{
				this._layout.Controls.Add(control);
			}
		}

		private void RemoveControl(Control control)
		{
			if (this._layout.Controls.Contains(control))
			{
				this._layout.Controls.Remove(control);
			}
		}

		/// <summary>
		/// UpdateUI must run first, because UpdateLayout measures the controls that remain after
		/// the toggling.
		/// </summary>
		private void OnSymbologyEditorValueChanged(object sender, EventArgs e)
		{
			this.UpdateUI();
			this.UpdateLayout();
		}
	}
}
