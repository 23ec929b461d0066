/*
 * Places three editors in a single grid row for the resolution, module size and bar adjustment of
 * an EAN-128 FNC1 barcode. A page barcode binds names prefixed with "Ean128Fnc1" and no parent,
 * and any other component binds plain names under the "Code128" parent.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed partial class Ean128Fnc1OptionsEditor : TableLayoutContainer
	{
		public Ean128Fnc1OptionsEditor(IServiceProvider serviceProvider, object component, bool isPageBarcode) : base(serviceProvider, component, false, 3, 1)
		{
			// For example, a page barcode binds "Ean128Fnc1Dpi", while any other component binds
			// "Dpi" under "Code128".
			this._dpiProperty = isPageBarcode ? "Ean128Fnc1Dpi" : "Dpi";
			this._moduleSizeProperty = isPageBarcode ? "Ean128Fnc1ModuleSize" : "ModuleSize";
			this._barAdjustProperty = isPageBarcode ? "Ean128Fnc1BarAdjust" : "BarAdjust";
			this._parentPropertyName = isPageBarcode ? string.Empty : "Code128";
			this.InitializeComponent();
			this.AccessibleName = "Ean128Fnc1Panel";
		}

		protected override void CreateControls(object component)
		{
			this.LabelText = BarcodeSmartPanel.Ean128Fnc1Options;
			// The Resolution label edits the DPI property chosen in the constructor.
			this.Editors[0, 0] = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.Resolution, component, this._dpiProperty, this._parentPropertyName)
			{
				Indentions = 1,
				Dock = System.Windows.Forms.DockStyle.Bottom
			};
			this.Editors[1, 0] = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.Ean128Fnc1OptionsModuleSize, component, this._moduleSizeProperty, this._parentPropertyName)
			{
				Indentions = 1,
				Dock = System.Windows.Forms.DockStyle.Bottom
			};
			this.Editors[2, 0] = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.Ean128Fnc1OptionsBarAdjust, component, this._barAdjustProperty, this._parentPropertyName)
			{
				Indentions = 1,
				Dock = System.Windows.Forms.DockStyle.Bottom
			};
		}
	}
}
