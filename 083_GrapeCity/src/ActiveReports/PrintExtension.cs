using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Pagination;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Enterprise.Data.ExpressionInfo.Syntax;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using GrapeCity.Enterprise.Windows.Forms;
using GrapeCity.Viewer.Common.Internal;

#pragma warning disable CS1591

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// A class, which provides extension methods for Printing operations.
	/// </summary>
	public static class PrintExtension
	{
		/// <summary>
		/// Print the document with the printing settings parameter.
		/// </summary>
		/// <returns>true if printing succeeds, otherwise false.</returns>
		/// <remarks>
		/// Use <see cref="SectionDocument"/> for initializations.
		/// </remarks>
		public static bool Print(this SectionDocument sectionDocument, GrapeCity.Viewer.Common.PrintingSettings settings)
		{
			// Each flag is tested on its own, so any combination of PrintingSettings values can be
			// passed; a flag left out reads as false.
			var showOptionDialog = (settings & PrintingSettings.ShowPrintDialog) != 0;
			var showProgressDialog = (settings & PrintingSettings.ShowPrintProgressDialog) != 0;
			var usePrintingThread = (settings & PrintingSettings.UsePrintingThread) != 0;
			var useStandardDialog = (settings & PrintingSettings.UseStandardDialog) != 0;
			var useXpStyleDialog = (settings & PrintingSettings.UseXpStyleDialog) != 0;
			// Forwards to the private overload with the dialog choices kept exactly as the flags
			// give them, so no default from the simpler overloads applies here.
			return Print(sectionDocument, showOptionDialog, showProgressDialog, usePrintingThread, useStandardDialog, useXpStyleDialog);
		}

		/// <summary>
		/// Prints the section document.
		/// </summary>
		/// <param name="sectionDocument">The section document to print</param>
		/// <returns>True if printing ended successfully.</returns>
		public static bool Print(this SectionDocument sectionDocument)
		{
			// Default: print dialog, progress dialog and a background printing thread are all on;
			// standard and XP-style dialogs stay off.
			return Print(sectionDocument, true, true, true);
		}

		/// <summary>
		/// Prints the section document.
		/// </summary>
		/// <param name="sectionDocument">The section document to print</param>
		/// <param name="showPrintDialog"></param>
		/// <returns>True if printing ended successfully.</returns>
		public static bool Print(this SectionDocument sectionDocument, bool showPrintDialog)
		{
			return Print(sectionDocument, showPrintDialog, true, true);
		}

		/// <summary>
		/// Prints the section document.
		/// </summary>
		/// <param name="sectionDocument">The section document to print</param>
		/// <param name="showPrintDialog"></param>
		/// <param name="showPrintProgressDialog"></param>
		/// <returns>True if printing ended successfully.</returns>
		public static bool Print(this SectionDocument sectionDocument, bool showPrintDialog, bool showPrintProgressDialog)
		{
			return Print(sectionDocument, showPrintDialog, showPrintProgressDialog, true);
		}

		/// <summary>
		/// Prints the section document.
		/// </summary>
		/// <param name="sectionDocument">The section document to print</param>
		/// <param name="showPrintDialog"></param>
		/// <param name="showPrintProgressDialog"></param>
		/// <param name="usePrintingThread"></param>
		/// <returns>True if printing ended successfully.</returns>
		public static bool Print(this SectionDocument sectionDocument, bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread)
		{
			return Print(sectionDocument, showPrintDialog, showPrintProgressDialog, usePrintingThread, false, false);
		}

		/// <summary>
		/// Prints the section document.
		/// </summary>
		/// <param name="sectionDocument">The section document to print</param>
		/// <param name="showPrintDialog">Show a print dialog</param>
		/// <param name="showPrintProgressDialog">Show a print progress dialog.</param>
		/// <param name="usePrintingThread">Execute printing on separate thread. Use this parameter if <see cref="ISectionDocument"/> contains a lot of pages (one page can be actually a page on paper of several pages in the document).</param>
		/// <param name="useStandardDialog">Use standard dialog to show page settings (printer, paper size, margins, etc.). If false custom dialog is used, which has some limitations (supports only black/white color, orientation and paper size).</param>
		/// <param name="useXpStyleDialog">Specify whether to use a modern style in a Printer Setup dialog</param>
		/// <returns>True if printing ended successfully.</returns>
		private static bool Print(this SectionDocument sectionDocument, bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread, bool useStandardDialog, bool useXpStyleDialog)
		{
			// The section document is wrapped in an interactive model; the print job reads pages
			// and MaxPageSize from it.
			var rdlxDocumentModel = new InteractiveDocumentModel(sectionDocument);
			var rdlModel = new SectionPrintJob(rdlxDocumentModel);
			var printContext = PrintHelper.CreatePrintContext();

			// The report is created against the same print context that SetupPage and the final
			// Print call receive, so all three must share one context instance.
			var report = PrintHelper.CreateReport(sectionDocument, printContext);


			// SetupPage runs before the paper-size check below, and its returned action is passed
			// unchanged to the final Print call.
			var createCustomPageAction = PrintHelper.SetupPage(rdlModel, report, printContext);
			// With no page scaling, the printer paper is set from the report's own page settings
			// and the largest page size, so pages print at their real size.
			if (rdlModel.PrintOptions.PageScaling == PageScaling.None)
			{
				var settings = report.PageSettings;

				var isLandscape = settings.Orientation == GrapeCity.Viewer.Common.Model.PageSetup.Orientation.Landscape;
				PrintHelper.ApplyReportPageSettingsToPrinter(rdlModel.Printer, isLandscape, settings.PaperSize, rdlxDocumentModel.MaxPageSize, false, true);
			}

			// Cross-platform section documents prefer Direct2D and all others prefer GDI+;
			// GetPrintingSystem may still pick something else, since only its result decides the
			// Direct2D flag below.
			var printingSystem = PrintHelper.GetPrintingSystem(extension: null, preferredForDocument: sectionDocument.CompatibilityMode == CompatibilityModes.CrossPlatform ? PrintingSystem.Direct2D : PrintingSystem.GdiPlus);
			return PrintHelper.Print(rdlModel, printContext, showPrintDialog, showPrintProgressDialog, usePrintingThread, useStandardDialog, useXpStyleDialog, printingSystem == PrintingSystem.Direct2D, createCustomPageAction);
		}

		/// <summary>
		/// Prints the page document.
		/// </summary>
		/// <param name="pageDocument">The page document to print</param>
		/// <returns>True if printing ended successfully.</returns>
		public static bool Print(this PageDocument pageDocument)
		{
			return Print(pageDocument, true, true, true);
		}

		/// <summary>
		/// Prints the page document.
		/// </summary>
		/// <param name="pageDocument">The page document to print</param>
		/// <param name="showPrintDialog"></param>
		/// <returns>True if printing ended successfully.</returns>
		public static bool Print(this PageDocument pageDocument, bool showPrintDialog)
		{
			return Print(pageDocument, showPrintDialog, true, true);
		}

		/// <summary>
		/// Prints the page document.
		/// </summary>
		/// <param name="pageDocument">The page document to print</param>
		/// <param name="showPrintDialog"></param>
		/// <param name="showPrintProgressDialog"></param>
		/// <returns>True if printing ended successfully.</returns>
		public static bool Print(this PageDocument pageDocument, bool showPrintDialog, bool showPrintProgressDialog)
		{
			return Print(pageDocument, showPrintDialog, showPrintProgressDialog, true);
		}

		/// <summary>
		/// Prints the page document.
		/// </summary>
		/// <param name="pageDocument">The page document to print</param>
		/// <param name="showPrintDialog">Show a print dialog</param>
		/// <param name="showPrintProgressDialog">Show a print progress dialog.</param>
		/// <param name="usePrintingThread">Execute printing on separate thread. Use this parameter if <see cref="IPageDocument"/> contains a lot of pages.</param>
		/// <returns>True if printing ended successfully.</returns>
		public static bool Print(this PageDocument pageDocument, bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread)
		{
			// Printer and print options come from the page document itself, so this overload keeps
			// whatever the document already carries.
			return Print(
				pageDocument,
				showPrintDialog,
				showPrintProgressDialog,
				usePrintingThread,
				false,
				false,
				printer: DocumentPrinterExtensions.WinPrinter(pageDocument),
				printOptions: pageDocument.PrintOptions
			);
		}

		/// <summary>
		/// Prints the page document.
		/// </summary>
		/// <param name="printerSettings">Printer settings</param>
		/// <param name="pageDocument">The page document to print</param>
		/// <returns>True if printing ended successfully.</returns>
		public static bool Print(this PageDocument pageDocument, PrinterSettings printerSettings)
		{
			// Rejected early because every value forwarded below is read from this object.
			if (printerSettings == null)
				throw new ArgumentNullException(nameof(printerSettings));
			return Print(pageDocument, printerSettings.ShowPrintDialog, printerSettings.ShowPrintProgressDialog, printerSettings.UsePrintingThread, printerSettings.UseStandardDialog, printerSettings.UseXpDialog, printerSettings.Printer, printerSettings.PrintOptions);
		}

		/// <summary>
		/// Prints the page document.
		/// </summary>
		/// <param name="pageDocument">The page document to print</param>
		/// <param name="printingSettings">Printing settings.</param>
		/// <returns>True if printing ended successfully.</returns>
		public static bool Print(this PageDocument pageDocument, GrapeCity.Viewer.Common.PrintingSettings printingSettings)
		{
			var showOptionDialog = (printingSettings & PrintingSettings.ShowPrintDialog) != 0;
			var showProgressDialog = (printingSettings & PrintingSettings.ShowPrintProgressDialog) != 0;
			var usePrintingThread = (printingSettings & PrintingSettings.UsePrintingThread) != 0;
			var useStandardDialog = (printingSettings & PrintingSettings.UseStandardDialog) != 0;
			var useXpStyleDialog = (printingSettings & PrintingSettings.UseXpStyleDialog) != 0;
			return Print(pageDocument, showOptionDialog, showProgressDialog, usePrintingThread, useStandardDialog, useXpStyleDialog, printer: DocumentPrinterExtensions.WinPrinter(pageDocument), printOptions: pageDocument.PrintOptions);
		}

		/// <summary>
		/// Renders the whole document once to count pages and find the largest page before the
		/// print job is built, so the page count and paper size are known before any dialog opens.
		/// </summary>
		internal static bool Print(this PageDocument pageDocument, bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread, bool useStandardDialog, bool useXpDialog, Win.Printing.Printer printer, PrintOptions printOptions)
		{
			// This rendering extension only collects pages; the PageReady handler below reads them
			// back by index.
			ReportRenderingExtension renderingExtension = new ReportRenderingExtension(null, 0);

			var report = new RdlReport(pageDocument, false);
			var rdlxDocumentModel = new ReportDocumentModel(pageDocument, renderingExtension);

			// Paper target with pagination on and one logical page per physical page, so the pages
			// counted here match the sheets that get printed.
			NameValueCollection settings = new NameValueCollection
			{
				{ "Target", "Paper" },
				{ "Interactivity", "true" },
				{ "PrintLayoutMode", "OneLogicalPageOnSinglePhysicalPage" },
				{ "Pagination", "on" }
			};

			// count total page
			renderingExtension.PageReady += (s, e) =>
				 {
					 // CurrentPage is zero-based, so when page index 4 becomes ready the count is
					 // set to 5; the last event leaves the final total.
					 rdlxDocumentModel.TotalPageCount = rdlxDocumentModel.PageCount = (e.CurrentPage + 1);

					 // update max page size
					 GrapeCity.Viewer.Common.Size maxPageSize = rdlxDocumentModel.MaxPageSize;

					 var rdlPage = renderingExtension.GetPage(e.CurrentPage);

					 SizeF pageSizeMillimeters = rdlPage.Size;
					 // Page sizes are divided by 1440 before being compared, so a width of 12240
					 // becomes 8.5. Max keeps the largest width and height seen so far, and these
					 // may come from different pages.
					 rdlxDocumentModel.MaxPageSize = new GrapeCity.Viewer.Common.Size(Math.Max(maxPageSize.Width, pageSizeMillimeters.Width / 1440f), Math.Max(maxPageSize.Height, pageSizeMillimeters.Height / 1440f));
				 };


			// Rendering must finish before the PagePrintJob is created, because the job is built
			// on the model these events fill in.
			pageDocument.Render(
				renderingExtension,
				null,
				settings
			);

			// When no printer is given, one is built from the report's own settings; when no
			// options are given, the defaults are used.
			var rdlModel = new PagePrintJob(
				rdlxDocumentModel,
				printer ??
				new PrinterSettings(pageDocument.PageReport.Report, pageDocument.PageReport.ReportName).Printer,
				printOptions ?? PrintOptions.CreateDefault()
			);

			// set default paper size
			if (rdlModel.PrintOptions.PageScaling == PageScaling.None)
			{
				// This step runs after rendering, so MaxPageSize already covers every page.
				var settings1 = report.PageSettings;

				var isLandscape = settings1.Orientation == GrapeCity.Viewer.Common.Model.PageSetup.Orientation.Landscape;
				PrintHelper.ApplyReportPageSettingsToPrinter(rdlModel.Printer, isLandscape, settings1.PaperSize, rdlxDocumentModel.MaxPageSize, false, true);
			}

			var printContext = PrintHelper.CreatePrintContext();


			var createCustomPageAction = PrintHelper.SetupPage(rdlModel, report, printContext);
			// Page documents prefer Direct2D unless the report's configuration provider chooses
			// otherwise.
			var printingSystem = PrintHelper.GetPrintingSystem(pageDocument.PageReport.ConfigurationProvider, preferredForDocument: PrintingSystem.Direct2D);
			return PrintHelper.Print(rdlModel, printContext, showPrintDialog, showPrintProgressDialog, usePrintingThread, useStandardDialog, useXpDialog, printingSystem == PrintingSystem.Direct2D, createCustomPageAction);

		}
	}
}
