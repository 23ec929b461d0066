/*
 * Builds the PDF417 option group: four editors in a two-by-two grid for columns, rows, error
 * correction level and type. The constructor maps each setting to one of two different names,
 * because page-barcode names are not a simple prefix of the nested ones.
 */
using System;
using System.Windows.Forms;

using R = GrapeCity.ActiveReports.Design.Resources.BarcodeSmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed class Pdf417OptionsEditor : TableLayoutContainer
	{
		private readonly string _columnsProperty;
		private readonly string _rowsProperty;
		private readonly string _errorLevelProperty;
		private readonly string _typeProperty;
		private readonly string _parentPropertyName;

		public Pdf417OptionsEditor(IServiceProvider serviceProvider, object referenceList, bool isPageBarcode) : base(serviceProvider, referenceList, false, 2, 2)
		{
			// Example: columns bind "Pdf417OptionsColumns" on a page barcode, but "Column" under
			// the "PDF417" parent otherwise. Error level likewise maps to
			// "Pdf417OptionsErrorCorrectionLevel" or "ErrorLevel".
			_columnsProperty = isPageBarcode ? "Pdf417OptionsColumns" : "Column";
			_rowsProperty = isPageBarcode ? "Pdf417OptionsRows": "Row";
			_errorLevelProperty = isPageBarcode ? "Pdf417OptionsErrorCorrectionLevel" : "ErrorLevel";
			_typeProperty = isPageBarcode ? "Pdf417OptionsType" : "Type";
			// Empty for page barcodes, whose names above are already complete. The parent is
			// spelled "PDF417", while the flat names start with "Pdf417".
			_parentPropertyName = isPageBarcode ? string.Empty : "PDF417";
			InitializeComponent();
			AccessibleName = "Pdf417Panel";
		}

		protected override void CreateControls(object referenceList)
		{
			LabelText = R.Pdf417Options;

			// Columns and rows share the first row of cells; error level and type fill the second.
			Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.Pdf417OptionsColumns, referenceList, _columnsProperty, _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.Pdf417OptionsRows, referenceList, _rowsProperty, _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.Pdf417OptionsErrorCorrectionLevel, referenceList, _errorLevelProperty, _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[1, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.Pdf417OptionsType, referenceList, _typeProperty, _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
		}
	}
}
