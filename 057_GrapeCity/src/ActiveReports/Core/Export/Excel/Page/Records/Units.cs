namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its caller (ExcelWorksheet.SetWidth/SetHeight): the twips that the page export's sizes arrive in.
	/// </summary>
	internal static class Units
	{
		public const float TwipsPerInch = GrapeCity.ActiveReports.Extensibility.Rendering.GlobalConstants.FTwipsPerInch;

		public const float TwipsPerPoint = TwipsPerInch / 72f;
	}
}
