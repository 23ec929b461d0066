using GrapeCity.ActiveReports.Printing;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// A printer service bound to a Windows printer (written from SectionReport and
	/// Win.Services.PrinterService).
	/// </summary>
	public interface IWinPrinterService : IPrinterService
	{
		void Init(IWinPrinter winPrinter);
	}
}
