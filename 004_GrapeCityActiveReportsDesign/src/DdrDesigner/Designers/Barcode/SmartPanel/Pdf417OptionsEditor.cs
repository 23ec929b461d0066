/*
 * Builds a two-by-two panel of labelled editors for a barcode's PDF417 settings: columns, rows,
 * error-correction level and type. The constructor chooses which property names the editors bind,
 * and CreateControls reads those stored names when it creates the editors. Page barcodes use flat,
 * prefixed names with an empty parent, while other barcodes use short names under a "PDF417"
 * parent.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed partial class Pdf417OptionsEditor : TableLayoutContainer
	{
		public Pdf417OptionsEditor(IServiceProvider provider, object component, bool isPageBarcode)
			: base(provider, component, false, 2, 2)
		{
			// For a page barcode the columns editor binds "Pdf417OptionsColumns" with no parent;
			// otherwise it binds "Column" under "PDF417". The other three names follow the same
			// choice.
			_columnsProperty = isPageBarcode ? "Pdf417OptionsColumns" : "Column";
			_rowsProperty = isPageBarcode ? "Pdf417OptionsRows" : "Row";
			_errorLevelProperty = isPageBarcode ? "Pdf417OptionsErrorCorrectionLevel" : "ErrorLevel";
			_typeProperty = isPageBarcode ? "Pdf417OptionsType" : "Type";
			_parentPropertyName = isPageBarcode ? string.Empty : "PDF417";

			InitializeComponent();
			AccessibleName = "Pdf417Panel";
		}

		protected override void CreateControls(object value)
		{
			LabelText = BarcodeSmartPanel.Pdf417Options;
			// The first index ranges over the size given first to the base constructor and the
			// second over the size given second, so all four cells of the 2×2 grid are filled.
			Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.Pdf417OptionsColumns, value, _columnsProperty, _parentPropertyName) { Indentions = 1, Dock = DockStyle.Fill };
			Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.Pdf417OptionsRows, value, _rowsProperty, _parentPropertyName) { Indentions = 1, Dock = DockStyle.Fill };
			Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.Pdf417OptionsErrorCorrectionLevel, value, _errorLevelProperty, _parentPropertyName) { Indentions = 1, Dock = DockStyle.Fill };
			Editors[1, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.Pdf417OptionsType, value, _typeProperty, _parentPropertyName) { Indentions = 1, Dock = DockStyle.Fill };
		}
	}
}
