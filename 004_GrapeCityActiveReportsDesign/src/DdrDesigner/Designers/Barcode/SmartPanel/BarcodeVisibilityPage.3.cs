/*
 * Builds the barcode smart panel's visibility page by wrapping the report item's Visibility with
 * the item itself, giving it to a visibility editor, and placing that editor on the page.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal class BarcodeVisibilityPage : BarcodePageBase
	{
		public BarcodeVisibilityPage(BarcodeDesigner designer) : base(designer, "Visibility_Panel")
		{
			_visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(ReportItem.Visibility, ReportItem));
			// Disposing the transaction after the add ends the layout suspension.
			using (new SuspendLayoutTransaction(this, true))
				Controls.Add(_visibilityEditor);
		}

		/// <summary>
		/// Identifies this page by the barcode visibility context.
		/// </summary>
		public override Guid UserContext => SmartPanelContexts.BarcodeSPVisibilityContext;
	}
}
