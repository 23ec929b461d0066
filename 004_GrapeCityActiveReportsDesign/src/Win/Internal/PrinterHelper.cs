using System.Collections.Generic;
using WinPrinterSettings = GrapeCity.ActiveReports.PrinterSettings;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	// Provides static helpers for printer operations.
	internal static class PrinterHelper
	{
		// Returns the default printer name, or null if not available.
		public static string GetDefaultPrinter()
		{
			// Any failure reading printer settings is reported as null rather than thrown.
			try
			{
				var settings = new WinPrinterSettings();
				return settings.Printer.PrinterName;
			}
			catch
			{
				return null;
			}
		}

		// Returns all installed printer names, or an empty list if none found or API unavailable.
		public static List<string> GetInstalledPrinters()
		{
			try
			{
				var installedPrinters = new List<string>();
				// Printer names are copied into a new list so callers never enumerate the system
				// collection themselves.
				foreach (string printerName in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
				{
					installedPrinters.Add(printerName);
				}
				return installedPrinters;
			}
			catch
			{
				return new List<string>();
			}
		}

		// Returns the list of paper sizes supported by the specified printer
		public static List<PaperSizeInfo> GetPaperSizesForPrinter(string printerName)
		{
			// A null or empty name returns an empty list without touching printer settings.
			if (string.IsNullOrEmpty(printerName))
				return new List<PaperSizeInfo>();

			try
			{
				var settings = new WinPrinterSettings();
				// Pointing the settings at the named printer makes PaperSizes list that printer's
				// sizes.
				settings.Printer.PrinterName = printerName;

				if (settings.Printer.PaperSizes == null || settings.Printer.PaperSizes.Count == 0)
					return new List<PaperSizeInfo>();

				var result = new List<PaperSizeInfo>();

				foreach (System.Drawing.Printing.PaperSize size in settings.Printer.PaperSizes)
				{
					// Sizes are kept in the units System.Drawing reports, hundredths of an inch,
					// so A4 becomes about 827 by 1169.
					decimal width = size.Width;
					decimal height = size.Height;
					var paperKind = (GrapeCity.ActiveReports.Printing.PaperKind)size.Kind;

					var paperSize = new PaperSizeInfo(size.PaperName, width, height, paperKind);
					result.Add(paperSize);
				}

				return result;
			}
			catch
			{
				// Any error, including an unknown printer name, yields an empty list.
				return new List<PaperSizeInfo>();
			}
		}
	}
}
