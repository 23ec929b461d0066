/*
 * Builds a panel of labelled editors for a barcode's QR code settings: connection, connection
 * number, error level, mask, model, version and encoding code page. Each bound property name is a
 * base name with an optional prefix, and the parent name also depends on whether the barcode is a
 * page barcode. The connection number editor is enabled only while the connection value is true.
 * The same handler applies this rule once during construction and again on every change of the
 * connection editor.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed partial class QRCodeOptionsEditor : TableLayoutContainer
	{
		public QRCodeOptionsEditor(IServiceProvider provider, object component, bool isPageBarcode)
			: base(provider, component, false, 2, 4)
		{
			_isPageBarcode = isPageBarcode;
			_parentPropertyName = isPageBarcode ? string.Empty : "QRCode";
			InitializeComponent();
			// Applies the enable rule once to the initial connection value. The handler ignores
			// its arguments, so null for both is acceptable here.
			OnConnectionCheckboxValueChanged(null, null);
			AccessibleName = "QRCodePanel";
		}

		protected override void CreateControls(object value)
		{
			LabelText = BarcodeSmartPanel.QRCodeOptions;
			// For a page barcode, "Connection" becomes "QRCodeConnection" with an empty parent.
			// Otherwise the name stays "Connection" and binds under the "QRCode" parent.
			string insidePart = _isPageBarcode ? "QRCode" : string.Empty;
			_connectionCheckbox = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.QRCodeOptionsConnection, value, insidePart + "Connection", _parentPropertyName) { Indentions = 1, Dock = DockStyle.Fill };
			// Subscribing keeps the connection number editor's enabled state in step with each
			// later change to the connection value.
			_connectionCheckbox.ValueChanged += OnConnectionCheckboxValueChanged;
			Editors[0, 0] = _connectionCheckbox;
			_connectionNumberEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.QRCodeOptionsConnectionNumber, value, insidePart + "ConnectionNumber", _parentPropertyName) { Indentions = 1, Dock = DockStyle.Fill };
			Editors[1, 0] = _connectionNumberEditor;

			Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.QRCodeOptionsErrorLevel, value, insidePart + "ErrorLevel", _parentPropertyName) { Indentions = 1, Dock = DockStyle.Fill };
			Editors[1, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.QRCodeOptionsMask, value, insidePart + "Mask", _parentPropertyName) { Indentions = 1, Dock = DockStyle.Fill };
			Editors[0, 2] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.QRCodeOptionsModel, value, insidePart + "Model", _parentPropertyName) { Indentions = 1, Dock = DockStyle.Fill };
			Editors[1, 2] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.QRCodeOptionsVersion, value, insidePart + "Version", _parentPropertyName) { Indentions = 1, Dock = DockStyle.Fill };
			// Seven editors fill a 2×4 grid, so the last position, [1, 3], stays empty.
			Editors[0, 3] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.QRCodeOptionsEncoding, value, insidePart + "EncodingCodePage", _parentPropertyName) { Indentions = 1, Dock = DockStyle.Fill };
		}

		private void OnConnectionCheckboxValueChanged(object sender, EventArgs e)
		{
			// Unboxes the value directly, so the connection editor's value must be a bool. A null
			// value or one of another type would throw.
			_connectionNumberEditor.Enabled = (bool)_connectionCheckbox.Value;
		}
	}
}
