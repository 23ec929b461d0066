/*
 * Builds a two-by-four grid of editors bound to the Data Matrix properties of a barcode component.
 * The isPageBarcode flag chooses how each property is addressed. A page barcode uses flat names
 * prefixed with "DataMatrix" and no parent, and any other component uses plain names under the
 * parent property "DataMatrix". CreateControls fills every cell of the grid.
 */
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed partial class DataMatrixOptionsEditor : TableLayoutContainer
	{
		/// <summary>
		/// The 2 and 4 passed to the base match the editor indices used in CreateControls: the
		/// first index runs 0 to 1 and the second runs 0 to 3.
		/// </summary>
		public DataMatrixOptionsEditor(IServiceProvider serviceProvider, object component, bool isPageBarcode) : base(serviceProvider, component, false, 2, 4)
		{
			this._isPageBarcode = isPageBarcode;
			// When the prefix is used no parent is needed, and when the parent is used no prefix
			// is needed; the two never apply together.
			this._parentPropertyName = isPageBarcode ? string.Empty : "DataMatrix";
			this.InitializeComponent();
			this.AccessibleName = "DataMatrixPanel";
		}

		protected override void CreateControls(object component)
		{
			this.LabelText = BarcodeSmartPanel.DataMatrixOptions;
			// For example, a page barcode binds "DataMatrixEccMode" with an empty parent, while
			// any other component binds "EccMode" under "DataMatrix".
			string propertyNamePrefix = this._isPageBarcode ? "DataMatrix" : string.Empty;
			// Editors sharing a second index form a pair: EccMode with Ecc200SymbolSize, the
			// encoding mode with the ECC 000-140 size, and structured append with the structure
			// number.
			this.Editors[0, 0] = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.DataMatrixOptionsEccMode, component, propertyNamePrefix + "EccMode", this._parentPropertyName)
			{
				Indentions = 1,
				Dock = System.Windows.Forms.DockStyle.Bottom
			};
			this.Editors[1, 0] = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.DataMatrixOptionsEcc200SymbolSize, component, propertyNamePrefix + "Ecc200SymbolSize", this._parentPropertyName)
			{
				Indentions = 1,
				Dock = System.Windows.Forms.DockStyle.Bottom
			};
			this.Editors[0, 1] = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.DataMatrixOptionsEcc200EncodingMode, component, propertyNamePrefix + "Ecc200EncodingMode", this._parentPropertyName)
			{
				Indentions = 1,
				Dock = System.Windows.Forms.DockStyle.Bottom
			};
			this.Editors[1, 1] = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.DataMatrixOptionsEcc000_140SymbolSize, component, propertyNamePrefix + "Ecc000_140SymbolSize", this._parentPropertyName)
			{
				Indentions = 1,
				Dock = System.Windows.Forms.DockStyle.Bottom
			};
			this.Editors[0, 2] = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.DataMatrixOptionsStructuredAppend, component, propertyNamePrefix + "StructuredAppend", this._parentPropertyName)
			{
				Indentions = 1,
				Dock = System.Windows.Forms.DockStyle.Bottom
			};
			this.Editors[1, 2] = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.DataMatrixOptionsStructureNumber, component, propertyNamePrefix + "StructureNumber", this._parentPropertyName)
			{
				Indentions = 1,
				Dock = System.Windows.Forms.DockStyle.Bottom
			};
			this.Editors[0, 3] = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.DataMatrixOptionsFileIdentifier, component, propertyNamePrefix + "FileIdentifier", this._parentPropertyName)
			{
				Indentions = 1,
				Dock = System.Windows.Forms.DockStyle.Bottom
			};
			// The Encoding label is bound to the EncodingCodePage property.
			this.Editors[1, 3] = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.DataMatrixOptionsEncoding, component, propertyNamePrefix + "EncodingCodePage", this._parentPropertyName)
			{
				Indentions = 1,
				Dock = System.Windows.Forms.DockStyle.Bottom
			};
		}
	}
}
