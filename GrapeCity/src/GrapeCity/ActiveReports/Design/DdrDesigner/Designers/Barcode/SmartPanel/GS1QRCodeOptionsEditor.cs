/*
 * Builds the GS1 QR Code option group: four TypedValueEditor cells in a two-by-two grid for error
 * level, mask, encoding code page and version. The isPageBarcode flag picks either flat
 * "QRCode"-prefixed property names or bare names under a "QRCode" parent property.
 */
using System;
using System.Windows.Forms;

using R = GrapeCity.ActiveReports.Design.Resources.BarcodeSmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed class GS1QRCodeOptionsEditor : TableLayoutContainer
	{
		private readonly bool _isPageBarcode;
		private readonly string _parentPropertyName;

		public GS1QRCodeOptionsEditor(IServiceProvider serviceProvider, object referenceList, bool isPageBarcode) : base(serviceProvider, referenceList, false, 2, 2)
		{
			_isPageBarcode = isPageBarcode;
			// This parent name and the prefix chosen in CreateControls come from the same flag, so
			// exactly one of them is empty and "QRCode" appears once per binding.
			_parentPropertyName = isPageBarcode ? string.Empty : "QRCode";
			InitializeComponent();
			AccessibleName = "GS1QRCodePanel";
		}

		protected override void CreateControls(object referenceList)
		{
			LabelText = R.GS1QRCodeOptions;
			var propertyPrefix = _isPageBarcode ? "QRCode" : string.Empty;

			// Example: for a page barcode this binds "QRCodeErrorLevel" with no parent. Otherwise
			// it binds "ErrorLevel" under parent "QRCode".
			Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.QRCodeOptionsErrorLevel, referenceList, propertyPrefix + "ErrorLevel", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.QRCodeOptionsMask, referenceList, propertyPrefix + "Mask", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.QRCodeOptionsEncoding, referenceList, propertyPrefix + "EncodingCodePage", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[1, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.QRCodeOptionsVersion, referenceList, propertyPrefix + "Version", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
		}
	}
}
