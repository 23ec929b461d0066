/*
 * Builds the Aztec options panel: three typed value editors for error correction, layers and
 * encoding code page, placed in a table container. A flag given at construction picks how property
 * paths are formed, so one panel serves page barcodes and other barcodes alike.
 */
#nullable enable
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed partial class AztecOptionsEditor : TableLayoutContainer
	{
		public AztecOptionsEditor(IServiceProvider serviceProvider, object editContextInstance, bool isPageBarcode)
			: base(serviceProvider, editContextInstance, false, 2, 4)
		{
			// CreateControls reads both fields, so they are assigned before InitializeComponent.
			_isPageBarcode = isPageBarcode;
			_parentPropertyName = isPageBarcode ? string.Empty : "Aztec";
			InitializeComponent();
			this.AccessibleName = "AztecPanel";
		}

		protected override void CreateControls(object? model)
		{
			LabelText = BarcodeSmartPanel.AztecOptions;
			// Example: for a page barcode the Layers editor edits AztecLayers with the empty
			// string as parent name; for any other barcode it edits Layers under the Aztec parent.
			string pre = _isPageBarcode ? "Aztec" : string.Empty;
			Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.AztecOptionsErrorCorrection, model, pre + "ErrorCorrection", _parentPropertyName) { Indentions = 1, Dock = System.Windows.Forms.DockStyle.Bottom };
			Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.AztecOptionsLayers, model, pre + "Layers", _parentPropertyName) { Indentions = 1, Dock = System.Windows.Forms.DockStyle.Bottom };
			Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.AztecOptionsEncoding, model, pre + "EncodingCodePage", _parentPropertyName) { Indentions = 1, Dock = System.Windows.Forms.DockStyle.Bottom };
		}
	}
}
