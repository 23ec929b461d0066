/*
 * Builds the barcode Appearance page: font, border and background editors, all bound to the
 * designer's style designer and report item, stacked into one scrollable panel while layout is
 * suspended.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed class BarcodeAppearancePage : BarcodePageBase
	{
		internal BarcodeAppearancePage( BarcodeDesigner designer )
			: base( designer, false, "Appearance_Panel" )
		{
			InitializeComponent();
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			AutoScroll = true;
			var fontEditor = new StyleFontEditor( ServiceProvider, Designer.StyleDesigner, ReportItem, true, true, true );
			var borderEditor = new StyleBorderEditor( ServiceProvider, Designer.StyleDesigner, ReportItem );
			var backgroundEditor = new StyleBackgroundEditor( ServiceProvider, Designer.StyleDesigner, ReportItem, false );
			using ( new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction( this, true ) )
			{
				this.Controls.Add( Stack( 0, true, fontEditor, borderEditor, backgroundEditor ) );
			}
		}

		#endregion

		/// <summary>
		/// Context id reported for this page.
		/// </summary>
		public override Guid UserContext => SmartPanelContexts.BarcodeSPAppearanceContext;
	}
}
