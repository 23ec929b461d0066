/*
 * Builds the QR Code option group with seven editors in a two-by-four grid and links the
 * connection checkbox to the connection-number editor. CreateControls stores both editors in
 * fields and subscribes OnConnectionCheckboxValueChanged. That handler enables the number editor
 * only while the checkbox value is true. The constructor also calls the handler once after
 * InitializeComponent, so the starting enabled state matches the stored value and not only later
 * edits.
 */
using System;
using System.Windows.Forms;

using R = GrapeCity.ActiveReports.Design.Resources.BarcodeSmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed class QRCodeOptionsEditor : TableLayoutContainer
	{
		private readonly bool _isPageBarcode;
		/// <summary>
		/// Kept in fields, unlike the other editors, because the handler reads the checkbox and
		/// toggles the number editor after CreateControls has returned.
		/// </summary>
		private TypedValueEditor _connectionCheckbox;
		private TypedValueEditor _connectionNumberEditor;
		private readonly string _parentPropertyName;

		public QRCodeOptionsEditor(IServiceProvider serviceProvider, object referenceList, bool isPageBarcode) : base(serviceProvider, referenceList, false, 2, 4)
		{
			_isPageBarcode = isPageBarcode;
			_parentPropertyName = isPageBarcode ? string.Empty : "QRCode";
			InitializeComponent();
			// Passes a null sender and null args, which the handler ignores. The call needs both
			// editor fields already assigned.
			OnConnectionCheckboxValueChanged(null, null);
			AccessibleName = "QRCodePanel";
		}

		protected override void CreateControls(object referenceList)
		{
			LabelText = R.QRCodeOptions;
			var propertyPrefix = _isPageBarcode ? "QRCode" : string.Empty;

			_connectionCheckbox = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.QRCodeOptionsConnection, referenceList, propertyPrefix + "Connection", _parentPropertyName) 
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			_connectionCheckbox.ValueChanged += OnConnectionCheckboxValueChanged;
			Editors[0, 0] = _connectionCheckbox;
			
			_connectionNumberEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.QRCodeOptionsConnectionNumber, referenceList, propertyPrefix + "ConnectionNumber", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[1, 0] = _connectionNumberEditor;
			Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.QRCodeOptionsErrorLevel, referenceList, propertyPrefix + "ErrorLevel", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[1, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.QRCodeOptionsMask, referenceList, propertyPrefix + "Mask", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[0, 2] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.QRCodeOptionsModel, referenceList, propertyPrefix + "Model", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[1, 2] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.QRCodeOptionsVersion, referenceList, propertyPrefix + "Version", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[0, 3] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.QRCodeOptionsEncoding, referenceList, propertyPrefix + "EncodingCodePage", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
		}

		/// <summary>
		/// Casts Value directly to bool, so the Connection property is expected to hold a bool.
		/// Example: unchecking the box sets Value to false and disables the ConnectionNumber
		/// editor.
		/// </summary>
		private void OnConnectionCheckboxValueChanged(object sender, EventArgs e) => _connectionNumberEditor.Enabled = (bool) _connectionCheckbox.Value;
	}
}
