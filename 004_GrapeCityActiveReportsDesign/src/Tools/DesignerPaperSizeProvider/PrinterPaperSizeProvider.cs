/*
 * Queries the installed printers and their paper sizes for the designer. Each method catches any
 * exception and returns null or an empty list instead of letting it propagate.
 */
using System.Collections.Generic;
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Design.Tools.DesignerPaperSizeProvider
{
	/// <summary>
	/// Provider for getting paper sizes of printer
	/// </summary>
	internal static class PrinterPaperSizeProvider
	{
		public static string GetDefaultPrinter()
		{
			try
			{
				// Returns the printer name held by a newly constructed
				// ActiveReports.PrinterSettings object.
				return new ActiveReports.PrinterSettings().Printer.PrinterName;
			}
			catch
			{
				return null;
			}
		}

		public static List<string> GetInstalledPrinters()
		{
			try
			{
				var result = new List<string>();
				foreach (string printerName in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
				{
					result.Add(printerName);
				}

				return result;
			}
			catch
			{
				return new List<string>();
			}
		}

		public static List<DesignPaperSizeDescriptor> GetPaperSizesForPrinter(string printerName)
		{
			// A null or empty name returns an empty list without creating a settings object.
			if (string.IsNullOrEmpty(printerName))
			{
				return new List<DesignPaperSizeDescriptor>();
			}

			try
			{
				var printerSettings = new ActiveReports.PrinterSettings();
				printerSettings.Printer.PrinterName = printerName;

				if (printerSettings.Printer.PaperSizes == null || printerSettings.Printer.PaperSizes.Count == 0)
				{
					return new List<DesignPaperSizeDescriptor>();
				}

				var result = new List<DesignPaperSizeDescriptor>();
				foreach (PaperSize paperSize in printerSettings.Printer.PaperSizes)
				{
					// PaperSize reports width and height in hundredths of an inch, and the values
					// are passed on unscaled, so a Letter sheet gives 850 by 1100.
					decimal width = paperSize.Width;
					decimal height = paperSize.Height;
					// The paper kind is converted through PrinterConversions.ToCommon before it is
					// stored in the descriptor.
					var paperSizeDescriptor = new DesignPaperSizeDescriptor(paperSize.PaperName, width, height, GrapeCity.ActiveReports.Win.Internal.PrinterConversions.ToCommon(paperSize.Kind));
					result.Add(paperSizeDescriptor);
				}

				return result;
			}
			catch
			{
				return new List<DesignPaperSizeDescriptor>();
			}
		}
	}
}
