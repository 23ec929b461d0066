using System;

namespace GrapeCity.ActiveReports.Printing
{
	// The printing events' delegates (written from their callers: SectionDocument, PageDocument,
	// PrinterSettings, the printers and WinCoreTools).

	/// <summary>
	/// Handles the PrintProgress event: a page has been sent to the printer.
	/// </summary>
	public delegate void PrintProgressEventHandler(object sender, PrintProgressEventArgs e);

	/// <summary>
	/// Handles the PrintAborted event: printing was cancelled.
	/// </summary>
	public delegate void PrintAbortedEventHandler(object sender, EventArgs e);

	/// <summary>
	/// Handles the PrintingThreadErrorEvent: the printing thread failed with an exception.
	/// </summary>
	public delegate void PrintingThreadErrorEventHandler(object sender, PrintingThreadErrorEventArgs e);

	/// <summary>
	/// Handles the BeginPrint and EndPrint events of a printer.
	/// </summary>
	public delegate void PrintEventHandler(object sender, PrintEventArgs e);

	/// <summary>
	/// Handles the PrintPage event of a printer: a page is to be printed.
	/// </summary>
	public delegate void PrintPageEventHandler(object sender, PrintPageEventArgs e);

	/// <summary>
	/// Handles the QueryPageSettings event of a printer: the settings of the next page are asked.
	/// </summary>
	public delegate void QueryPageSettingsEventHandler(object sender, QueryPageSettingsEventArgs e);
}
