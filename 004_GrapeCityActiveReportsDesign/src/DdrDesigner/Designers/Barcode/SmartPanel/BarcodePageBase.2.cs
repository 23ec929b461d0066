/*
 * Base for barcode smart-panel pages: passes its designer and title to ReportItemPageBase and
 * gives the designer back typed as BarcodeDesigner.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal class BarcodePageBase : ReportItemPageBase
	{
		/// <summary>
		/// Turns on expression support by default.
		/// </summary>
		protected BarcodePageBase(BarcodeDesigner designer, string title)
			: this(designer, true, title)
		{
		}

		protected BarcodePageBase(BarcodeDesigner designer, bool supportsExpressions, string title)
			: base(designer, supportsExpressions, title)
		{
		}

		protected new BarcodeDesigner Designer
		{
			// The as cast yields null if the base designer is not a BarcodeDesigner.
			get { return base.Designer as BarcodeDesigner; }
		}
	}
}
