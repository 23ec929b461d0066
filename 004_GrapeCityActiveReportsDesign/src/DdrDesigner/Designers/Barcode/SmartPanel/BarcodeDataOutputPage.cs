/*
 * Builds the barcode Data Output page: an element name and output editor plus three radio buttons,
 * preset from the designer's DataElementStyle, whose shared handler writes the checked choice
 * back.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed partial class BarcodeDataOutputPage : BarcodePageBase
	{
		internal BarcodeDataOutputPage( BarcodeDesigner designer )
			: base( designer, "DataOutput_Panel" )
		{
			InitializeComponent();
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			using ( new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction( this ) )
			{
				var outputLabel = new LabelEx( ServiceProvider, null ) { Text = GrapeCity.ActiveReports.Design.Resources.TextBoxSmartPanel.RenderAs, TextAlign = System.Drawing.ContentAlignment.BottomLeft };
				autoRenderButton = new RadioButtonEx( ServiceProvider ) { Text = GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.Auto, Checked = Designer.DataElementStyle == DataElementStyle.Auto, Indentions = 1 };
				autoRenderButton.CheckedChanged += RenderAsChangedHandler;
				elementRenderButton = new RadioButtonEx( ServiceProvider ) { Text = GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.Element, Checked = Designer.DataElementStyle == DataElementStyle.Element, Indentions = 1 };
				elementRenderButton.CheckedChanged += RenderAsChangedHandler;
				attributeRenderButton = new RadioButtonEx( ServiceProvider ) { Text = GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.Attribute, Checked = Designer.DataElementStyle == DataElementStyle.Attribute, Indentions = 1 };
				attributeRenderButton.CheckedChanged += RenderAsChangedHandler;
				Controls.Add( new ElementNameAndOutputEditor( ServiceProvider, ReportItem ) );
				Controls.Add( outputLabel );
				Controls.Add( autoRenderButton );
				Controls.Add( elementRenderButton );
				Controls.Add( attributeRenderButton );
			}
		}


		/// <summary>
		/// Handles the CheckedChanged event of elementRenderButton, attributeRenderButton and autoRenderButton
		/// </summary>
		private void RenderAsChangedHandler( object sender, EventArgs e )
		{
			// CheckedChanged fires on the button losing the check and on the one gaining it; each
			// call stores whichever button is checked now, e.g. Element after a switch from Auto.
			if ( autoRenderButton.Checked )
				Designer.DataElementStyle = DataElementStyle.Auto;
			else if ( elementRenderButton.Checked )
				Designer.DataElementStyle = DataElementStyle.Element;
			else if ( attributeRenderButton.Checked )
				Designer.DataElementStyle = DataElementStyle.Attribute;
		}

		public override Guid UserContext => SmartPanelContexts.BarcodeSPDataOutputContext;
	}
}
