namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Gives the paper the report's page settings come to on the printer (written from its callers,
	/// SectionReport and ReportLayoutEngine, and its implementations, SectionReport's default one and
	/// Win.Services.PrinterService).
	/// </summary>
	public interface IPrinterService
	{
		PrinterPageSettings ApplyPrinterSettings(PageSettings pageSettings);
		bool IsLandscape(PageSettings pageSettings);
	}
}
