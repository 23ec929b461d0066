/*
 * Builds the smart-panel group for GS1 DataMatrix options: seven TypedValueEditor cells, each
 * bound by property name to the objects in referenceList. The isPageBarcode flag picks the naming
 * scheme. CreateControls reads the stored flag to build every property name, and the constructor
 * derives the parent name from the same flag.
 */
using System;
using System.Windows.Forms;

using R = GrapeCity.ActiveReports.Design.Resources.BarcodeSmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed class GS1DataMatrixOptionsEditor : TableLayoutContainer
	{
		/// <summary>
		/// Read by CreateControls to decide whether property names get a "DataMatrix" prefix.
		/// </summary>
		private readonly bool _isPageBarcode;
		/// <summary>
		/// Empty for page barcodes. Otherwise it is "DataMatrix", the property that the bare names
		/// below sit under.
		/// </summary>
		private readonly string _parentPropertyName;

		/// <summary>
		/// The 2 and 4 match the Editors indexes used below: the first index runs 0 to 1 and the
		/// second 0 to 3. That gives eight cells, of which seven are filled and Editors[1, 3] stays
		/// unset.
		/// </summary>
		public GS1DataMatrixOptionsEditor(IServiceProvider serviceProvider, object referenceList, bool isPageBarcode) : base(serviceProvider, referenceList, false, 2, 4)
		{
			_isPageBarcode = isPageBarcode;
			_parentPropertyName = isPageBarcode ? string.Empty : "DataMatrix";
			InitializeComponent();
			AccessibleName = "GS1DataMatrixPanel";
		}

		protected override void CreateControls(object referenceList)
		{
			LabelText = R.GS1DataMatrixOptions;
			// Example: for a page barcode the first editor binds "DataMatrixEccMode" with an empty
			// parent. Otherwise it binds "EccMode" under "DataMatrix".
			var propertyPrefix = _isPageBarcode ? "DataMatrix" : string.Empty;

			Editors[0, 0] = new TypedValueEditor(
				ServiceProvider, LayoutStyle.LabelAbove, R.DataMatrixOptionsEccMode, referenceList, propertyPrefix + "EccMode", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[1, 0] = new TypedValueEditor(
				ServiceProvider, LayoutStyle.LabelAbove, R.DataMatrixOptionsEcc200SymbolSize, referenceList, propertyPrefix + "Ecc200SymbolSize", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[0, 1] = new TypedValueEditor(
				ServiceProvider, LayoutStyle.LabelAbove, R.DataMatrixOptionsEcc200EncodingMode, referenceList, propertyPrefix + "Ecc200EncodingMode", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[1, 1] = new TypedValueEditor(
				ServiceProvider, LayoutStyle.LabelAbove, R.DataMatrixOptionsStructuredAppend, referenceList, propertyPrefix + "StructuredAppend", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[0, 2] = new TypedValueEditor(
				ServiceProvider, LayoutStyle.LabelAbove, R.DataMatrixOptionsStructureNumber, referenceList, propertyPrefix + "StructureNumber", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[1, 2] = new TypedValueEditor(
				ServiceProvider, LayoutStyle.LabelAbove, R.DataMatrixOptionsFileIdentifier, referenceList, propertyPrefix + "FileIdentifier", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			// The label comes from the Encoding resource, while the bound property is
			// EncodingCodePage.
			Editors[0, 3] = new TypedValueEditor(
				ServiceProvider, LayoutStyle.LabelAbove, R.DataMatrixOptionsEncoding, referenceList, propertyPrefix + "EncodingCodePage", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
		}
	}
}
