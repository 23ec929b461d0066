/*
 * Builds the barcode General page from a name and tooltip editor, value and invalid barcode text
 * editors, and a Caption group with caption location and text alignment editors. Three of the four
 * typed value editors write to the barcode component itself; text alignment goes through the style
 * designer, so it edits the item's style instead.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal partial class BarcodeGeneralPage : ReportItemPageBase
	{
		public BarcodeGeneralPage( BarcodeDesigner designer ) : base( designer, "General_Panel" )
		{
			// Kept in a field, unlike the other editors, which exist only as locals inside the
			// constructor.
			_reportItemNameAndToolTipEditor = new ReportItemNameAndToolTipEditor( ServiceProvider, ReportItem );

			using ( new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction( this, true ) )
			{
				StyleDesigner styleDesigner = Designer.StyleDesigner;
				var valueEditor = new TypedValueEditor( ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.BarcodeValue, Designer.Component, "Value" );
				var invalidTextEditor = new TypedValueEditor( ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.InvalidBarcodeText, Designer.Component, "InvalidBarcodeText" );
				var captionLabel = new ControlGroupHeadingLabel( ServiceProvider ) { Text = BarcodeSmartPanel.Caption };
				// Caption location and text alignment are indented one level so they sit under the
				// Caption heading added just before them.
				var captionLocationEditor = new TypedValueEditor( ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.CaptionLocation, Designer.Component, "CaptionLocation" ) { Indentions = 1 };
				var textAlignEditor = new TypedValueEditor( ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.TextAlignment, styleDesigner, styleDesigner.TextAlignProperty.Name ) { Indentions = 1 };
				Controls.Add( _reportItemNameAndToolTipEditor );
				Controls.Add( valueEditor );
				Controls.Add( invalidTextEditor );
				Controls.Add( captionLabel );
				Controls.Add( captionLocationEditor );
				Controls.Add( textAlignEditor );
			}
		}

		public override Guid UserContext => SmartPanelContexts.BarcodeSPGeneralContext;
	}
}
