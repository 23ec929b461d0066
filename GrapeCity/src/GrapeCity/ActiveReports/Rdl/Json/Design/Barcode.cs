namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Barcode, as the report serializers map it.
	/// </summary>
	public class Barcode : ReportItem
	{
		public Barcode()
		{
			Type = "barcode";
		}

		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo AccessibleDescription { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.AztecOptions AztecOptions { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo BarHeight { get; set; }
		public object CaptionGrouping { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo CaptionLocation { get; set; }
		public object CheckSum { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Code49Options Code49Options { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DataElementStyle DataElementStyle { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DataMatrixOptions DataMatrixOptions { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Ean128Fnc1Options Ean128Fnc1Options { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.GS1CompositeOptions Gs1CompositeOptions { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo InvalidBarcodeText { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.MaxiCodeOptions MaxiCodeOptions { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.MicroPDF417Options MicroPdf417Options { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.MicroQRCodeOptions MicroQrCodeOptions { get; set; }
		public object NWRation { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo NarrowBarWidth { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Pdf417Options Pdf417Options { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.QRCodeOptions QrCodeOptions { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.QuietZone QuietZone { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Rotation { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.RssExpandedStacked RssExpandedStacked { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.SupplementOptions SupplementOptions { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Symbology { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value { get; set; }
	}
}
