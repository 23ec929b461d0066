/*
 * Builds a two-by-two panel of labelled editors for a barcode's four quiet-zone margins: left,
 * right, top and bottom.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	/// <summary>
	/// Unlike the other option panels, this one takes no barcode-kind flag. It binds the same
	/// property names for every component.
	/// </summary>
	internal sealed class QuietZoneEditor : TableLayoutContainer
	{
		public QuietZoneEditor(IServiceProvider provider, object component)
			: base(provider, component, true, 2, 2)
		{
			AccessibleName = "QuietZonePanel";
		}

		protected override void CreateControls(object value)
		{
			LabelText = BarcodeSmartPanel.QuietZone;
			// These editors get no parent property name. Left and right share second index 0, and
			// top and bottom share second index 1.
			Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.QuietZoneLeft, value, "QuietZoneLeft") { Indentions = 1, Dock = DockStyle.Fill };
			Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.QuietZoneRight, value, "QuietZoneRight") { Indentions = 1, Dock = DockStyle.Fill };
			Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.QuietZoneTop, value, "QuietZoneTop") { Indentions = 1, Dock = DockStyle.Fill };
			Editors[1, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.QuietZoneBottom, value, "QuietZoneBottom") { Indentions = 1, Dock = DockStyle.Fill };
		}
	}
}
