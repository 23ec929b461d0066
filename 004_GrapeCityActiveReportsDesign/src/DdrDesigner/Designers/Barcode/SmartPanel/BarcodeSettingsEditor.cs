/*
 * Groups three typed value editors, for BarHeight, NarrowBarWidth and NWRatio, into one table
 * container, each bound by property name to the model handed to CreateControls.
 */
#nullable enable
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed class BarcodeSettingsEditor : TableLayoutContainer
	{
		public BarcodeSettingsEditor(IServiceProvider serviceProvider, object editContextInstance)
			: base(serviceProvider, editContextInstance, true, 3, 1)
		{
		}

		/// <summary>
		/// The parameter is the model itself, passed straight through as each editor's target; the
		/// editors fill slots [0,0], [1,0] and [2,0], and no LabelText is set here.
		/// </summary>
		protected override void CreateControls(object? editContextInstance)
		{
			Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.BarHeight, editContextInstance, "BarHeight") { Indentions = 1, Dock = System.Windows.Forms.DockStyle.Bottom };
			Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.NarrowBarWidth, editContextInstance, "NarrowBarWidth") { Indentions = 1, Dock = System.Windows.Forms.DockStyle.Bottom };
			Editors[2, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.NWRatio, editContextInstance, "NWRatio") { Indentions = 1, Dock = System.Windows.Forms.DockStyle.Bottom };
		}

	}
}
