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
}
