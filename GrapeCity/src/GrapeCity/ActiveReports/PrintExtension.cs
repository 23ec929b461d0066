using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Printing;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Win.Printing;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.PageSetup;
using Printer = GrapeCity.ActiveReports.Win.Printing.Printer;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Provides extension methods for printing.
	/// </summary>
	public static class PrintExtension
	{
		/// <summary>
		/// Prints the <see cref="SectionDocument"/>.
		/// </summary>
		/// <param name="sectionDocument">The <see cref="SectionDocument"/> to print.</param>
		public static bool Print(this SectionDocument sectionDocument)
		{
			// The defaults show the print dialog and the progress dialog and use the printing
			// thread. The standard and XP-style dialog flags stay off.
			return Print(sectionDocument, true, true, true);
		}

		/// <summary>
		/// Prints the <see cref="SectionDocument"/>.
		/// </summary>
		/// <param name="sectionDocument">The <see cref="SectionDocument"/> to print.</param>
		/// <param name="showPrintDialog">Indicates whether to display the print dialog box.</param>
		public static bool Print(this SectionDocument sectionDocument, Boolean showPrintDialog)
		{
			return Print(sectionDocument, showPrintDialog, true, true);
		}

		/// <summary>
		/// Prints the <see cref="SectionDocument"/>.
		/// </summary>
		/// <param name="sectionDocument">The <see cref="SectionDocument"/> to print.</param>
		/// <param name="showPrintDialog">Indicates whether to display the print dialog box.</param>
		/// <param name="showPrintProgressDialog">Indicates whether to display the print progress dialog box.</param>
		public static bool Print(this SectionDocument sectionDocument, Boolean showPrintDialog, Boolean showPrintProgressDialog)
		{
			return Print(sectionDocument, showPrintDialog, showPrintProgressDialog, true);
		}

		/// <summary>
		/// Prints the <see cref="SectionDocument" /> using the specified printer settings.
		/// </summary>
		/// <param name="sectionDocument">The <see cref="SectionDocument" /> to print.</param>
		/// <param name="settings">The settings for a printer.</param>
		/// <returns>True when doc starts printing</returns>
		public static bool Print(this SectionDocument sectionDocument, GrapeCity.Viewer.Common.PrintingSettings settings)
		{
			// Each flag is tested on its own, so any mix of PrintingSettings bits is honoured. A
			// value with no bits set turns every option off.
			var showPrintDialog = (settings & GrapeCity.Viewer.Common.PrintingSettings.ShowPrintDialog) != 0;
			var showPrintProgressDialog = (settings & GrapeCity.Viewer.Common.PrintingSettings.ShowPrintProgressDialog) != 0;
			var usePrintingThread = (settings & GrapeCity.Viewer.Common.PrintingSettings.UsePrintingThread) != 0;
			var useStandardDialog = (settings & GrapeCity.Viewer.Common.PrintingSettings.UseStandardDialog) != 0;
			var useXpStyleDialog = (settings & GrapeCity.Viewer.Common.PrintingSettings.UseXpStyleDialog) != 0;
			return Print(sectionDocument, showPrintDialog, showPrintProgressDialog, usePrintingThread, useStandardDialog, useXpStyleDialog);
		}

		/// <summary>
		/// The section path passes the document model's largest page size, along with the report's
		/// orientation and paper size, to the printer.
		/// </summary>
		private static bool Print(this SectionDocument sectionDocument, Boolean showPrintDialog, Boolean showPrintProgressDialog, Boolean usePrintingThread, Boolean useStandardDialog, Boolean useXpStyleDialog)
		{
			var printData = new SectionDocumentModel(sectionDocument);
			var printerData = new RdfPrintContext(printData);
			var appContext = ReportPrintHelpers.CreatePrintContext();
			var sectionReport = (RdfDocumentReportBase)ReportPrintHelpers.CreateReport(sectionDocument, appContext);
			var setupPage = ReportPrintHelpers.SetupPage(printerData, sectionReport, appContext);
			var pageSettings = sectionReport.PageSettings;
			ReportPrintHelpers.ApplyReportPageSettingsToPrinter(printerData.Printer,
				pageSettings.Orientation == Orientation.Landscape,
				pageSettings.PaperSize,
				printData.MaxPageSize, false, true);
			return ReportPrintHelpers.Print(printerData, appContext, showPrintDialog,
				showPrintProgressDialog, usePrintingThread, useStandardDialog, useXpStyleDialog, setupPage);
		}

		/// <summary>
		/// Prints the <see cref="SectionDocument"/>.
		/// </summary>
		/// <param name="sectionDocument">The <see cref="SectionDocument"/> to print.</param>
		/// <param name="showPrintDialog">Indicates whether to display the print dialog box.</param>
		/// <param name="showPrintProgressDialog">Indicates whether to display the print progress dialog box.</param>
		/// <param name="usePrintingThread">Indicates whether to use the print thread.</param>
		public static bool Print(this SectionDocument sectionDocument, Boolean showPrintDialog, Boolean showPrintProgressDialog, Boolean usePrintingThread)
		{
			// The four-flag overloads never select the standard or the XP-style dialog.
			return Print(sectionDocument, showPrintDialog, showPrintProgressDialog, usePrintingThread, false, false);
		}

		/// <summary>
		/// Prints the <see cref="PageDocument"/>.
		/// </summary>
		/// <param name="pageDocument">The <see cref="PageDocument"/> to print.</param>
		public static bool Print(this PageDocument pageDocument)
		{
			return Print(pageDocument, true, true, true);
		}

		/// <summary>
		/// Prints the <see cref="PageDocument"/>.
		/// </summary>
		/// <param name="pageDocument">The <see cref="PageDocument"/> to print.</param>
		/// <param name="showPrintDialog">Indicates whether to display the print dialog box.</param>
		public static bool Print(this PageDocument pageDocument, Boolean showPrintDialog)
		{
			return Print(pageDocument, showPrintDialog, true, true);
		}

		/// <summary>
		/// Prints the <see cref="PageDocument"/>.
		/// </summary>
		/// <param name="pageDocument">The <see cref="PageDocument"/> to print.</param>
		/// <param name="showPrintDialog">Indicates whether to display the print dialog box.</param>
		/// <param name="showPrintProgressDialog">Indicates whether to display the print progress dialog box.</param>
		public static bool Print(this PageDocument pageDocument, Boolean showPrintDialog, Boolean showPrintProgressDialog)
		{
			return Print(pageDocument, showPrintDialog, showPrintProgressDialog, true);
		}

		/// <summary>
		/// Prints the <see cref="PageDocument"/>.
		/// </summary>
		/// <param name="pageDocument">The <see cref="PageDocument"/> to print.</param>
		/// <param name="showPrintDialog">Indicates whether to display the print dialog box.</param>
		/// <param name="showPrintProgressDialog">Indicates whether to display the print progress dialog box.</param>
		/// <param name="usePrintingThread">Indicates whether to use the print thread.</param>
		public static bool Print(this PageDocument pageDocument, Boolean showPrintDialog, Boolean showPrintProgressDialog, Boolean usePrintingThread)
		{
			// The printer comes from the document, and so do the print options. Null values are
			// replaced with defaults in the internal overload.
			return Print(pageDocument, showPrintDialog, showPrintProgressDialog, usePrintingThread, false, false, PrinterExtensions2.WinPrinter(pageDocument), pageDocument.PrintOptions);
		}

		/// <summary>
		/// Prints the <see cref="PageDocument"/>, using the specified printing settings.
		/// </summary>
		/// <param name="pageDocument">The <see cref="PageDocument" /> to print.</param>
		/// <param name="printingSettings">The settings for a printer.</param>
		/// <returns>True when document starts printing</returns>
		public static bool Print(this PageDocument pageDocument, GrapeCity.Viewer.Common.PrintingSettings printingSettings)
		{
			var showPrintDialog = (printingSettings & GrapeCity.Viewer.Common.PrintingSettings.ShowPrintDialog) != 0;
			var showPrintProgressDialog = (printingSettings & GrapeCity.Viewer.Common.PrintingSettings.ShowPrintProgressDialog) != 0;
			var usePrintingThread = (printingSettings & GrapeCity.Viewer.Common.PrintingSettings.UsePrintingThread) != 0;
			var useStandardDialog = (printingSettings & GrapeCity.Viewer.Common.PrintingSettings.UseStandardDialog) != 0;
			var useXpStyleDialog = (printingSettings & GrapeCity.Viewer.Common.PrintingSettings.UseXpStyleDialog) != 0;
			return Print(pageDocument, showPrintDialog, showPrintProgressDialog, usePrintingThread, useStandardDialog, useXpStyleDialog, PrinterExtensions2.WinPrinter(pageDocument), pageDocument.PrintOptions);
		}

		/// <summary>
		/// Prints the <see cref="PageDocument"/>, using the specified printer settings.
		/// </summary>
		/// <param name="pageDocument">The <see cref="PageDocument" /> to print.</param>
		/// <param name="printerSettings">The settings for a printer.</param>
		public static bool Print(this PageDocument pageDocument, PrinterSettings printerSettings)
		{
			// This is the only page overload that checks its argument. The printer and options
			// come from the settings, not from the document.
			if (printerSettings == null)
				throw new ArgumentNullException(nameof(printerSettings));
			return Print(pageDocument, printerSettings.ShowPrintDialog, printerSettings.ShowPrintProgressDialog,
				printerSettings.UsePrintingThread, printerSettings.UseStandardDialog, printerSettings.UseXpDialog, printerSettings.Printer, printerSettings.PrintOptions);
		}

		/// <summary>
		/// Rendering must come first. The PageReady handler fills in the page count and the largest
		/// page size, and the print context and printer page settings read those values.
		/// </summary>
		internal static bool Print(this PageDocument pageDocument, Boolean showPrintDialog, Boolean showPrintProgressDialog,
			Boolean usePrintingThread, Boolean useStandardDialog, Boolean useXpDialog, Printer printer, PrintOptions printOptions)
		{
			var renderingExtension = new GraphicsRenderingExtension(null, 0);
			var pagedReport = new RdlReport(pageDocument, false);
			var rdlxDocumentModel = new InteractiveDocumentModel(pageDocument, renderingExtension, null);
			// These render options give paper output, one logical page per physical sheet,
			// pagination on and interactivity on.
			var parameters = new NameValueCollection
			{
				{"Target", "Paper"}, 
				{"Interactivity", "true"}, 
				{"PrintLayoutMode", "OneLogicalPageOnSinglePhysicalPage"},
				{"Pagination", "on"}
			};
			renderingExtension.PageReady += (s, e) =>
			{
				// CurrentPage is used as a zero-based index, so both counts become index + 1.
				// After the last page they equal the page total.
				rdlxDocumentModel.PageCount = rdlxDocumentModel.TotalPageCount = e.CurrentPage + 1;
				var maxPageSize = rdlxDocumentModel.MaxPageSize;
				var currentPageSize = renderingExtension.GetPage(e.CurrentPage).Size;
				// Width and height are maximised separately, so mixed pages can give a size no
				// single page has. For example, pages of 12240 x 15840 and 15840 x 12240 give 11 x
				// 11.
				rdlxDocumentModel.MaxPageSize = new GrapeCity.Viewer.Common.Size(Math.Max(maxPageSize.Width, currentPageSize.Width / 1440f),
					Math.Max(maxPageSize.Height, currentPageSize.Height / 1440f));
			};
			pageDocument.Render(renderingExtension, null, parameters);
			// With no printer given, one is built from the report's own settings. With no options
			// given, the default options are used.
			var printerData = new RdlxPrintContext(rdlxDocumentModel, printer ?? new PrinterSettings(pageDocument.PageReport.Report, pageDocument.PageReport.ReportName).Printer,
			printOptions ?? PrintOptions.CreateDefault());
			var pageSettings = pagedReport.PageSettings;

			// This uses the largest page size gathered while rendering.
			ReportPrintHelpers.ApplyReportPageSettingsToPrinter(printerData.Printer,
				pageSettings.Orientation == Orientation.Landscape,
				pageSettings.PaperSize,
				rdlxDocumentModel.MaxPageSize, false, true);
			var appContext = ReportPrintHelpers.CreatePrintContext();

			var setupPage = ReportPrintHelpers.SetupPage(printerData, pagedReport, appContext);
			return ReportPrintHelpers.Print(printerData, appContext, showPrintDialog, showPrintProgressDialog, usePrintingThread, useStandardDialog, useXpDialog, setupPage);
		}
	}
}
