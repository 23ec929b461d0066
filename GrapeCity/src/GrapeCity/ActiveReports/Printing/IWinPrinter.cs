using System.IO;

namespace GrapeCity.ActiveReports.Printing
{
	/// <summary>
	/// The platform printer behind a report's <see cref="Printer"/> (written from its callers in
	/// Printer, SectionDocument and the printer service, and its implementation, the Win Forms
	/// printer).
	/// </summary>
	public interface IWinPrinter
	{
		bool IsVirtual { get; }

		string PrinterName { get; set; }

		string DocumentName { get; set; }

		float PaperWidth { get; }

		float PaperHeight { get; }

		bool Landscape { get; set; }

		bool OriginAtMargins { get; set; }

		PaperKind CommonPaperKind { get; set; }

		PaperSize CommonPaperSize { get; set; }

		IPrinterSettings CommonPrinterSettings { get; set; }

		IPageSettings CommonDefaultPageSettings { get; }

		event PrintEventHandler CommonBeginPrint;

		event PrintEventHandler CommonEndPrint;

		event PrintPageEventHandler CommonPrintPage;

		event QueryPageSettingsEventHandler CommonQueryPageSettings;

		void SaveSettings(BinaryWriter binWriter);

		void LoadSettings(BinaryReader binReader);

		void Print();
	}
}
