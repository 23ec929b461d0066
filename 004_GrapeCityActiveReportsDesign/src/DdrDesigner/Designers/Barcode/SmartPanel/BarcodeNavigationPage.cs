/*
 * Builds the barcode Navigation page, which holds a single document map label and bookmark id
 * editor for the report item, added while layout is suspended.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal partial class BarcodeNavigationPage : ReportItemPageBase
	{
		/// <summary>
		/// Takes any ReportItemDesigner, not only a BarcodeDesigner.
		/// </summary>
		public BarcodeNavigationPage( ReportItemDesigner designer ) : base( designer, "Navigation_Panel" )
		{
			_documentMapLabelBookmarkId = new DocumentMapLabelAndBookmarkId( ServiceProvider, ReportItem );

			using ( new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction( this, true ) )
			{
				Controls.Add( _documentMapLabelBookmarkId );
			}
		}

		/// <summary>
		/// Context id reported for this page.
		/// </summary>
		public override Guid UserContext => SmartPanelContexts.BarcodeSPNavigationContext;
	}
}
