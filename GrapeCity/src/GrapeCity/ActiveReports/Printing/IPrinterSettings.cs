using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Printing
{
	/// <summary>
	/// The settings of the printer that a report prints on (written from its implementations: the
	/// Win Forms printer's settings wrapper and the printer's empty settings).
	/// </summary>
	public interface IPrinterSettings
	{
		bool IsValid { get; }

		bool CanDuplex { get; }

		bool Collate { get; set; }

		short Copies { get; set; }

		IPageSettings DefaultPageSettings { get; }

		Duplex Duplex { get; set; }

		bool IsDefaultPrinter { get; }

		bool IsPlotter { get; }

		int LandscapeAngle { get; }

		int MaximumCopies { get; }

		int MaximumPage { get; set; }

		int MinimumPage { get; set; }

		PaperSize[] PaperSizes { get; }

		PrintRange PrintRange { get; set; }

		int FromPage { get; set; }

		int ToPage { get; set; }

		bool PrintToFile { get; set; }

		string PrintFileName { get; set; }

		string PrinterName { get; set; }

		PaperSourceCollection PaperSources { get; }

		bool SupportsColor { get; }
	}
}
