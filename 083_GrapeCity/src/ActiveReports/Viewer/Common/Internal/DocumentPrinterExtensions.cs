/*
 * Builds a Windows Forms printer for a section or page document and loads it with that document's
 * print settings. A Win printer the document already holds is reused. Otherwise a new one is
 * created and wired to the document's print-progress, print-aborted and thread-error event
 * delegates, which are read by reflection. WinPrinterImpl then copies name, orientation, document
 * name, paper size, page settings and printer settings onto the Win printer, converting the
 * library's paper, margin and resolution types to their System.Drawing counterparts.
 */
using System;
using System.Drawing.Printing;
using System.Reflection;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Win.Printing;
using Printer = GrapeCity.ActiveReports.Win.Printing.Printer;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal;

internal static class DocumentPrinterExtensions
{
	private static System.Drawing.Printing.PaperSize ToGdi(this GrapeCity.ActiveReports.Printing.PaperSize paperSize)
	{
		// The name/width/height constructor yields a custom size, so RawKind is assigned
		// afterwards to keep the source's paper kind.
		return new System.Drawing.Printing.PaperSize(paperSize.PaperName, paperSize.Width, paperSize.Height)
		{
			RawKind = paperSize.RawKind
		};
	}

	private static System.Drawing.Printing.Margins ToGdi(this GrapeCity.ActiveReports.Printing.Margins margins)
	{
		return new System.Drawing.Printing.Margins(margins.Left, margins.Right, margins.Top, margins.Bottom);
	}

	private static System.Drawing.Printing.PrinterResolution ToGdi(this GrapeCity.ActiveReports.Printing.PrinterResolution printerResolution)
	{
		return new System.Drawing.Printing.PrinterResolution
		{
			Kind = printerResolution.Kind,
			X = printerResolution.X,
			Y = printerResolution.Y
		};
	}

	/// <summary>
	/// Returns null for any other document type; callers here only pass section or page documents.
	/// </summary>
	private static Type GetDocumentType(object? document)
	{
		if (document is SectionDocument)
		{
			return typeof(SectionDocument);
		}
		if (document is PageDocument)
		{
			return typeof(PageDocument);
		}
		return null;
	}

	/// <summary>
	/// Reads the compiler-generated backing field of a field-like event, which holds the currently
	/// subscribed delegate or null. Because delegates are immutable, this is a snapshot: handlers
	/// added after the printer is built are not seen.
	/// </summary>
	private static object? GetPrintEventHandle(object? document, string eventName)
	{
		return GetDocumentType(document).GetField(eventName, BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(document);
	}

	private static Printer CreateWinPrinter(this SectionDocument sectionDocument)
	{
		if (sectionDocument.Printer.GetWinPrinter() is Printer result)
		{
			return result;
		}
		PrintProgressEventHandler printProgressEventHandler = GetPrintEventHandle(sectionDocument, "PrintProgress") as PrintProgressEventHandler;
		PrintAbortedEventHandler printAbortedEventHandler = GetPrintEventHandle(sectionDocument, "PrintAborted") as PrintAbortedEventHandler;
		PrintingThreadErrorEventHandler printingThreadErrorEventHandler = GetPrintEventHandle(sectionDocument, "PrintingThreadErrorEvent") as PrintingThreadErrorEventHandler;
		// Adapts the plain exception callback to the document's event signature, with the document
		// as sender; if nobody subscribed, the null-conditional call makes it a no-op.
		Action<Exception> printingThreadError = delegate(Exception e)
		{
			printingThreadErrorEventHandler?.Invoke(sectionDocument, new PrintingThreadErrorEventArgs(e));
		};
		// Section documents print through a controller with a status dialog; page documents use
		// the plain controller.
		return new Printer(() => new ActiveReportPrintControllerWithStatusDialog(), printProgressEventHandler, printAbortedEventHandler, printingThreadError);
	}

	private static Printer CreateWinPrinter(this PageDocument pageDocument)
	{
		if (pageDocument.Printer.GetWinPrinter() is Printer result)
		{
			return result;
		}
		PrintProgressEventHandler printProgressEventHandler = GetPrintEventHandle(pageDocument, "PrintProgress") as PrintProgressEventHandler;
		PrintAbortedEventHandler printAbortedEventHandler = GetPrintEventHandle(pageDocument, "PrintAborted") as PrintAbortedEventHandler;
		PrintingThreadErrorEventHandler printingThreadErrorEventHandler = GetPrintEventHandle(pageDocument, "PrintingThreadErrorEvent") as PrintingThreadErrorEventHandler;
		Action<Exception> printingThreadError = delegate(Exception e)
		{
			printingThreadErrorEventHandler?.Invoke(pageDocument, new PrintingThreadErrorEventArgs(e));
		};
		return new Printer(() => new ActiveReportPrintController(), printProgressEventHandler, printAbortedEventHandler, printingThreadError);
	}

	/// <summary>
	/// The printer is created or reused first, and only then overwritten with the document
	/// printer's current settings.
	/// </summary>
	internal static Printer WinPrinter(this SectionDocument sectionDocument)
	{
		return sectionDocument.CreateWinPrinter().WinPrinterImpl(sectionDocument.Printer);
	}

	internal static Printer WinPrinter(this PageDocument pageDocument)
	{
		return pageDocument.CreateWinPrinter().WinPrinterImpl(pageDocument.Printer);
	}

	private static Printer WinPrinterImpl(this Printer winPrinter, GrapeCity.ActiveReports.Printing.Printer printer)
	{
		winPrinter.PrinterName = printer.PrinterName;
		winPrinter.Landscape = printer.Landscape;
		((PrintDocument)winPrinter).DocumentName = printer.DocumentName;
		winPrinter.PaperSize = printer.PaperSize.ToGdi();
		// Default page settings are copied only when the printer settings are valid. Printer
		// settings are copied regardless, and their CopyTo also copies their own default page
		// settings.
		if (printer.PrinterSettings.IsValid)
		{
			if (printer.DefaultPageSettings is IPageSettings defaultPageSettings)
			{
				defaultPageSettings.CopyTo(((PrintDocument)winPrinter).DefaultPageSettings);
			}
		}
		printer.PrinterSettings.CopyTo(winPrinter.PrinterSettings);
		return winPrinter;
	}

	private static void CopyTo(this IPrinterSettings source, System.Drawing.Printing.PrinterSettings nativeSettings)
	{
		// If the source reports itself equal to the native object, nothing is copied.
		if (source.Equals(nativeSettings))
		{
			return;
		}
		nativeSettings.Collate = source.Collate;
		nativeSettings.Copies = source.Copies;
		nativeSettings.Duplex = source.Duplex;
		nativeSettings.MaximumPage = source.MaximumPage;
		nativeSettings.MinimumPage = source.MinimumPage;
		nativeSettings.PrintRange = source.PrintRange;
		nativeSettings.FromPage = source.FromPage;
		nativeSettings.ToPage = source.ToPage;
		nativeSettings.PrintToFile = source.PrintToFile;
		nativeSettings.PrinterName = source.PrinterName;
		// A null or empty file name leaves the native PrintFileName as it was.
		if (!string.IsNullOrEmpty(source.PrintFileName))
		{
			nativeSettings.PrintFileName = source.PrintFileName;
		}
		if (source.DefaultPageSettings is IPageSettings defaultPageSettings)
		{
			defaultPageSettings.CopyTo(nativeSettings.DefaultPageSettings);
		}
	}

	private static void CopyTo(this IPageSettings source, System.Drawing.Printing.PageSettings nativeSettings)
	{
		if (source.Equals(nativeSettings))
		{
			return;
		}
		nativeSettings.Color = source.Color;
		nativeSettings.Landscape = source.Landscape;
		// A null margin, paper size or resolution is assigned as null. By contrast, a null
		// PaperSource below leaves the native value untouched.
		nativeSettings.Margins = source.Margins?.ToGdi();
		nativeSettings.PaperSize = source.PaperSize?.ToGdi();
		nativeSettings.PrinterResolution = source.PrinterResolution?.ToGdi();
		if (source.PaperSource != null)
		{
			nativeSettings.PaperSource = new System.Drawing.Printing.PaperSource
			{
				RawKind = source.PaperSource.RawKind,
				SourceName = source.PaperSource.SourceName
			};
		}
	}
}
