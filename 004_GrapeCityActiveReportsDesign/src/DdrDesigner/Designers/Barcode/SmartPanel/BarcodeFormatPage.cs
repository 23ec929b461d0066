/*
 * Builds the barcode Format page: a format code editor and a padding editor bound to the style
 * designer, and a rotation editor bound to the barcode component's Rotation property, added while
 * layout is suspended.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed partial class BarcodeFormatPage : BarcodePageBase
	{
		internal BarcodeFormatPage( BarcodeDesigner designer )
			: base( designer, "Format_Panel" )
		{
			InitializeComponent();
		}

		#region -- Component Designer generated code --

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			using ( new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction( this ) )
			{
				StyleDesigner styleDesigner = Designer.StyleDesigner;
				formatCodeEditor = new TypedValueEditor( ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.ChartDataSmartPanel.FormatCode, styleDesigner, styleDesigner.FormatProperty.Name ) { AccessibleName = "FormatCodePanel" };
				var paddingLabel = new ControlGroupHeadingLabel( ServiceProvider ) { Text = GrapeCity.ActiveReports.Design.Resources.TextBoxSmartPanel.PaddingEditorTitle };
				paddingEditor = new PaddingEditControl( ServiceProvider, Designer.StyleDesigner );
				rotationEditor = new TypedValueEditor( ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.BarcodeSmartPanel.Rotation, Designer.Component, "Rotation" );
				Controls.Add( formatCodeEditor );
				Controls.Add( paddingLabel );
				Controls.Add( paddingEditor );
				Controls.Add( rotationEditor );
			}
		}

		#endregion

		/// <summary>
		/// Context id reported for this page.
		/// </summary>
		public override Guid UserContext => SmartPanelContexts.BarcodeSPFormatContext;
	}
}
