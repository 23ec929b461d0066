/*
 * Builds the barcode smart panel's visibility page, which hosts a VisibilityEditor bound to the
 * report item's Visibility setting and identifies itself with a fixed context GUID.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal partial class BarcodeVisibilityPage : BarcodePageBase
	{
		public BarcodeVisibilityPage(BarcodeDesigner barcode) : base(barcode, "Visibility_Panel")
		{
			_visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(ReportItem.Visibility, ReportItem));
			// Layout is suspended while the editor is added, and the transaction ends when the
			// using block is left.
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(_visibilityEditor);
			}
		}

		/// <summary>
		/// Always returns the same barcode visibility context.
		/// </summary>
		public override global::System.Guid UserContext
		{
			get
			{
				return SmartPanelContexts.BarcodeSPVisibilityContext;
			}
		}
	}
}
