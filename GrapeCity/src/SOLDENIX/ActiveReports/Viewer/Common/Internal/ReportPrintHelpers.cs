/*
 * Prints report documents through Windows Forms printing. The public entry points take a document
 * model and a report model, pick an RDLX or RDF print context, and fit the printer's orientation
 * and paper to the report's page settings. They then pass control to the shared Print routine,
 * which validates the printer and optionally shows either the native PrintDialog or a custom
 * dialog. It then clamps the page range to a processed, re-laid-out copy of the document, swaps
 * the print controller to show or hide progress, and hands a paper renderer to DocumentPrinter.
 * Settings flow from IPrintContext.Printer into the dialogs and are copied back after OK. The
 * custom dialog's advanced button opens a page setup form, whose edits rebuild a preview through
 * DocumentChangeHandler and are written back into the print options.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Win.Printing;
using PrintingSize = GrapeCity.Viewer.Common.Size;
using PageSettings = System.Drawing.Printing.PageSettings;
using Printer = GrapeCity.ActiveReports.Win.Printing.Printer;
using PageSetup = GrapeCity.Viewer.Common.Model.PageSetup;
using GrapeCity.ActiveReports.Viewer.Common.Controls;
using GrapeCity.ActiveReports.Viewer.Common.PageProcessor;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.PageSetup;
using GrapeCity.ActiveReports.Printing;
using System.Drawing.Printing;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Views;
using GrapeCity.Viewer.Common.ViewModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	using DocumentFormat = GrapeCity.Viewer.Common.DocumentFormat;
	using Margins = System.Drawing.Printing.Margins;
	using PageSettings = System.Drawing.Printing.PageSettings;
	using PaperKind = System.Drawing.Printing.PaperKind;
	using PrinterSettings = System.Drawing.Printing.PrinterSettings;
	using PrinterSettingsHolder = PrintDialogState;
	using PrinterSettingsModel = PrinterSettingsAdapter;

	internal static class ReportPrintHelpers
	{
		/// <summary>
		/// Win32 call used only by IsMetricSystem to get the locale id passed to GetLocaleInfo.
		/// </summary>
		[DllImport("kernel32")]
		public static extern uint GetUserDefaultLCID();

		/// <summary>
		/// Fills lpLCData with at most cchData characters; a return of 0 means failure, which
		/// IsMetricSystem checks.
		/// </summary>
		[DllImport("kernel32")]
		public static extern int GetLocaleInfo(uint Locale, uint LCType, [Out] StringBuilder lpLCData, int cchData);

		/// <summary>
		/// Asks the context for an RDF-format report and casts it, so a context that returns
		/// another report type makes the cast throw InvalidCastException.
		/// </summary>
		static internal GrapeCity.Viewer.Common.Model.ReportModelBase CreateReport(SectionDocument sectionDocument, IApplicationContext context)
		{
			GrapeCity.ActiveReports.Viewer.Common.Internal.RdfDocumentReport report = (GrapeCity.ActiveReports.Viewer.Common.Internal.RdfDocumentReport)context.CreateReport(DocumentFormat.Rdf);
			report.LoadFromInstance(sectionDocument);
			return report;
		}

		/// <summary>
		/// Builds a fresh context whose service container holds only a dialog owner; Print uses it
		/// to create the paper renderer, so rendering does not share the caller's context.
		/// </summary>
		static internal IApplicationContext CreatePrintContext()
		{
			var services = new ServiceContainer2();
			services.AddService<IPrintDialogOwner>(new ViewerService());
			return new WindowsApplicationContext(new ViewerModel(), services);
		}

		/// <summary>
		/// Returns false when the printer fails validation or the user cancels the dialog, and true
		/// once printing is handed to DocumentPrinter. It throws ReportException when the processed
		/// document has no pages.
		/// </summary>
		static internal bool Print(IPrintContext documentPrintAdapter, IApplicationContext context, bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread, bool useStandardDialog, bool useXpStyleDialog, Action<PrinterSettings> action)
		{
			// An invalid non-virtual printer throws here when no dialog is shown; with a dialog,
			// it returns false.
			if (!ValidatePrinterSettings(documentPrintAdapter.Printer, showPrintDialog))
			{
				return false;
			}

			if (showPrintDialog)
			{
				if (!ShowPrintDialog(documentPrintAdapter, context, action, useStandardDialog, useXpStyleDialog))
				{
					return false;
				}
			}
			else
			{
				// With no dialog, a PrintDialogState bound to the printer document receives the
				// page range and paper settings. The DEVMODE and DEVNAMES handles produced from
				// those settings are then applied back to the same settings object.
				var nativeDialog = new PrinterSettingsHolder { Document = documentPrintAdapter.Printer };
				SetPrinterSettings(nativeDialog.PrinterSettings, documentPrintAdapter);
				SetPageSettings(nativeDialog.PrinterSettings.DefaultPageSettings, documentPrintAdapter);
				var devMode = nativeDialog.PrinterSettings.GetHdevmode();
				var devNames = nativeDialog.PrinterSettings.GetHdevnames();
				nativeDialog.PrinterSettings.SetHdevmode(devMode);
				nativeDialog.PrinterSettings.SetHdevnames(devNames);
			}

			// Ranges are clamped against the processed document rather than the source, because
			// the layout strategy (scaling, booklet and so on) can change the page count. For
			// example, with 10 processed pages, FromPage 0 becomes 1 and ToPage 12 becomes 10.
			var documentModel = CreateProcessedDocument(documentPrintAdapter);
			if (!documentModel.PageCount.HasValue || documentModel.PageCount.Value < 1)
			{
				throw new ReportException("The pages collection is empty");
			}
			var pageCount = documentModel.PageCount.Value;
			var printer = documentPrintAdapter.Printer;
			var printerSettings = documentPrintAdapter.Printer.PrinterSettings;
			if (printerSettings.FromPage == 0 || printerSettings.FromPage > pageCount)
			{
				printerSettings.FromPage = 1;
			}

			if (printerSettings.ToPage == 0 || printerSettings.ToPage > pageCount)
			{
				printerSettings.ToPage = pageCount;
			}

			printerSettings.MinimumPage = 1;
			printerSettings.MaximumPage = pageCount;
			printer.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
			// Only the two ActiveReports controller types are swapped; any other PrintController
			// set on the printer is left as it is.
			if (showPrintProgressDialog)
			{
				if (printer.PrintController is ActiveReportPrintController)
				{
					printer.PrintController = new ActiveReportPrintControllerWithStatusDialog();
				}
			}
			else if (printer.PrintController is ActiveReportPrintControllerWithStatusDialog)
			{
				printer.PrintController = new ActiveReportPrintController();
			}

			// The renderer targets DeviceKind.Paper; usePrintingThread tells DocumentPrinter
			// whether to print on a separate thread.
			var printer2 = new GrapeCity.ActiveReports.Viewer.Common.Internal.DocumentPrinter(CreatePrintContext().CreateRenderer(documentModel, DeviceKind.Paper), documentPrintAdapter.Printer);
			printer2.Print(usePrintingThread);
			return true;
		}

		/// <summary>
		/// Both permission demands throw a SecurityException when not granted. A missing
		/// IPrintDialogOwner is registered because DoSetupPage later reads TopMost from it.
		/// </summary>
		private static bool ShowPrintDialog(IPrintContext documentPrintAdapter, IApplicationContext context, Action<PrinterSettings> action, bool useStandardDialog, bool useXpStyleDialog)
		{
			new PrintingPermission(PrintingPermissionLevel.SafePrinting).Demand();
			new UIPermission(UIPermissionWindow.SafeTopLevelWindows).Demand();
			if (context.ServiceContainer.GetService<IPrintDialogOwner>() == null)
			{
				context.ServiceContainer.AddService<IPrintDialogOwner>(new ViewerService());
			}


			// Either flag selects the native PrintDialog, and UseEXDialog is set only for the XP
			// style. With neither flag, the custom dialog is used, and its advanced button runs
			// the action.
			if (useStandardDialog || useXpStyleDialog)
			{
				using (var nativeDlg = BuildNativePrintDialog(documentPrintAdapter))
				{
					nativeDlg.UseEXDialog = useXpStyleDialog;
					if (DialogResult.OK != nativeDlg.ShowDialog())
					{
						return false;
					}
					// After OK, the chosen settings, orientation and paper are copied back to the
					// printer, because Print reads the page range and paper from Printer
					// afterwards.
					documentPrintAdapter.Printer.PrinterSettings = nativeDlg.PrinterSettings;
					documentPrintAdapter.Printer.Landscape = nativeDlg.PrinterSettings.DefaultPageSettings.Landscape;
					documentPrintAdapter.Printer.PaperSize = nativeDlg.PrinterSettings.DefaultPageSettings.PaperSize;
				}
			}
			else
			{
				using (var pdlg = BuildPrintDialog(documentPrintAdapter, action))
				{
					pdlg.Context = context;
					if (DialogResult.OK != pdlg.ShowDialog())
					{
						return false;
					}
					else
					{
						documentPrintAdapter.Printer.PrinterSettings = pdlg.CustomPrinterSettings.PrinterSettings;
						documentPrintAdapter.Printer.Landscape = pdlg.CustomPrinterSettings.PrinterSettings.DefaultPageSettings.Landscape;
						documentPrintAdapter.Printer.PaperSize = pdlg.CustomPrinterSettings.PrinterSettings.DefaultPageSettings.PaperSize;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// A null printer gives false; a valid or virtual printer gives true. An invalid real
		/// printer throws when no dialog will be shown; otherwise the second IsValid check sees the
		/// same state and returns false.
		/// </summary>
		private static bool ValidatePrinterSettings(Printer printer, bool showPrintDialog)
		{
			if (printer == null)
			{
				return false;
			}
			if (!printer.PrinterSettings.IsValid)
			{
				if (!printer.IsVirtual)
				{
					if (!showPrintDialog)
					{
						throw new InvalidPrinterException(printer.PrinterSettings);
					}

					if (!printer.PrinterSettings.IsValid)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// The caller owns and disposes the dialog. Unlike BuildPrintDialog, only orientation and
		/// paper size are copied, not paper source, resolution or color.
		/// </summary>
		internal static PrintDialog BuildNativePrintDialog(IPrintContext documentPrintAdapter)
		{
			var dialog = new PrintDialog()
			{
				AllowPrintToFile = true,
				AllowSelection = false,
				AllowSomePages = true,
				ShowNetwork = true,
				Document = documentPrintAdapter.Printer,
				PrintToFile = documentPrintAdapter.Printer.PrinterSettings.PrintToFile,
			};
			SetPrinterSettings(dialog.PrinterSettings, documentPrintAdapter);
			SetPaperSettings(dialog.PrinterSettings.DefaultPageSettings, documentPrintAdapter);
			return dialog;
		}

		/// <summary>
		/// The nested initializer sets properties on the CustomPrinterSettings instance the dialog
		/// already holds instead of replacing it.
		/// </summary>
		internal static CustomPrintDialog BuildPrintDialog(IPrintContext documentPrintAdapter, Action<PrinterSettings> advancedButtonAction)
		{
			var customPrintDialog = new CustomPrintDialog()
			{
				CustomPrinterSettings =
				{
					AllowPrintToFile = true,
					AllowSelection = false,
					AllowSomePages = true,
					ShowNetwork = true,
					Document = documentPrintAdapter.Printer,
					PrintToFile = documentPrintAdapter.Printer.PrinterSettings.PrintToFile,
				},
				AdvancedButtonAction = advancedButtonAction
			};
			SetPrinterSettings(customPrintDialog.CustomPrinterSettings.PrinterSettings, documentPrintAdapter);
			SetPageSettings(customPrintDialog.CustomPrinterSettings.PrinterSettings.DefaultPageSettings,
				 documentPrintAdapter);
			return customPrintDialog;
		}

		/// <summary>
		/// When the source page count is unknown (null), the settings are left untouched. Otherwise
		/// a FromPage or ToPage that is 0 or past the end is reset. For example, with 5 pages, From
		/// 0 and To 9 become 1 and 5.
		/// </summary>
		private static void SetPrinterSettings(PrinterSettings printerSettings, IPrintContext documentPrintAdapter)
		{
			if (documentPrintAdapter.DocumentModel.PageCount.HasValue)
			{
				var pageCount = documentPrintAdapter.DocumentModel.PageCount.Value;
				if (printerSettings.FromPage == 0 || printerSettings.FromPage > pageCount)
				{
					printerSettings.FromPage = 1;
				}

				if (printerSettings.ToPage == 0 || printerSettings.ToPage > pageCount)
				{
					printerSettings.ToPage = pageCount;
				}

				printerSettings.MinimumPage = 1;
				printerSettings.MaximumPage = pageCount;
			}
		}

		/// <summary>
		/// Copies paper source, resolution and color from the printer's defaults, then orientation
		/// and paper size through SetPaperSettings.
		/// </summary>
		private static void SetPageSettings(PageSettings pageSettings, IPrintContext documentPrintAdapter)
		{
			pageSettings.PaperSource = documentPrintAdapter.Printer.DefaultPageSettings.PaperSource;
			pageSettings.PrinterResolution = documentPrintAdapter.Printer.DefaultPageSettings.PrinterResolution;
			pageSettings.Color = documentPrintAdapter.Printer.DefaultPageSettings.Color;
			SetPaperSettings(pageSettings, documentPrintAdapter);
		}

		private static void SetPaperSettings(PageSettings pageSettings, IPrintContext documentPrintAdapter)
		{
			pageSettings.Landscape = documentPrintAdapter.Printer.Landscape;
			pageSettings.PaperSize = documentPrintAdapter.Printer.PaperSize;
		}

		static private DocumentModel CreateProcessedDocument(IPrintContext documentPrintAdapter)
		{
			var model = (IPageDocument)documentPrintAdapter.DocumentModel;
			// Indices outside the page range yield PaperInfo.Empty. When PageCount is null, the
			// lifted comparison i < null is false, so every index yields Empty.
			Func<int, DocumentModel.PaperInfo> paperInfoFunction = i => 0 <= i && i < documentPrintAdapter.DocumentModel.PageCount ? model.GetPage(i).PaperInfo : DocumentModel.PaperInfo.Empty;
			// The printer's paper width, height and orientation describe the target sheet the
			// layout strategy fits pages onto.
			var fStrategyFactory = new PageLayoutStrategyFactory
			{
				PrintOptions = documentPrintAdapter.PrintOptions,
				GetPageInfoFunction = paperInfoFunction,
				PaperInfo = new DocumentModel.PaperInfo(new PrintingSize(documentPrintAdapter.Printer.PaperWidth, documentPrintAdapter.Printer.PaperHeight), documentPrintAdapter.Printer.Landscape)
			};

			var fStrategy = fStrategyFactory.GetPageLayoutStrategy(documentPrintAdapter.DocumentModel);

			var po = documentPrintAdapter.PrintOptions;
			// The processed document wraps the source with the chosen layout plus the page-border
			// and watermark options.
			return new PageProcessorDocument(documentPrintAdapter.DocumentModel, fStrategy,
				po.PrintPageBorder, po.Watermark);
		}

		/// <summary>
		/// Passes false for both dialog-style flags, so a shown dialog is always the custom one.
		/// </summary>
		static internal bool Print(this DocumentModel documentModel, ReportModelBase reportModel, IApplicationContext context,
			 bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread)
		{
			return Print(documentModel, reportModel, context, showPrintDialog, showPrintProgressDialog, usePrintingThread, false, false);
		}

		/// <summary>
		/// Each flag is tested with a bitwise AND. For example, ShowPrintDialog | UseStandardDialog
		/// shows the native dialog, without progress, on the calling thread's path.
		/// </summary>
		static internal bool Print(this DocumentModel documentModel, ReportModelBase reportModel, IApplicationContext context,
		  PrintingSettings settings)
		{
			var showPrintDialog = (settings & PrintingSettings.ShowPrintDialog) != 0;
			var showPrintProgressDialog = (settings & PrintingSettings.ShowPrintProgressDialog) != 0;
			var usePrintingThread = (settings & PrintingSettings.UsePrintingThread) != 0;
			var useStandardDialog = (settings & PrintingSettings.UseStandardDialog) != 0;
			var useXpStyleDialog = (settings & PrintingSettings.UseXpStyleDialog) != 0;
			return Print(documentModel, reportModel, context, showPrintDialog, showPrintProgressDialog, usePrintingThread, useStandardDialog, useXpStyleDialog);
		}

		/// <summary>
		/// Dispatches on the model type: an interactive model needs an RdlReport, and a section
		/// model needs an RdfDocumentReportBase. A mismatched report model makes the cast throw,
		/// and any other model type throws ArgumentException.
		/// </summary>
		static private bool Print(this DocumentModel documentModel, ReportModelBase reportModel, IApplicationContext context, bool showPrintDialog, 
			bool showPrintProgressDialog, bool usePrintingThread, bool useStandardDialog, bool useXpStyleDialog)
		{
			if (documentModel is InteractiveDocumentModel pageModel)
			{
				IPrintContext adapter = new RdlxPrintContext(pageModel, (RdlReport)reportModel);

				// Failures are reported through IErrorHandler before returning false.
				if (!ValidatePrinterSettings(context, adapter, showPrintDialog))
				{
					return false;
				}

				var reportPageSettings = ((RdlReport)reportModel).PageSettings;
				// The document's MaxPageSize is the fallback when the report's paper size has no
				// positive width or height.
				ApplyReportPageSettingsToPrinter(adapter.Printer,
					reportPageSettings.Orientation == PageSetup.Orientation.Landscape,
					reportPageSettings.PaperSize, pageModel.MaxPageSize, true, reportPageSettings.DefaultPaperSize);
				// The returned action becomes the custom dialog's advanced-button handler.
				var setupPageAction = SetupPage(adapter, reportModel, context);
				return Print(adapter, context, showPrintDialog, showPrintProgressDialog, usePrintingThread, useStandardDialog, useXpStyleDialog, setupPageAction);
			}
			else if (documentModel is SectionDocumentModel rdf)
			{

				var adapter = new RdfPrintContext(rdf);
				if (!ValidatePrinterSettings(context, adapter, showPrintDialog))
				{
					return false;
				}

				var pageSettings = ((RdfDocumentReportBase)reportModel).PageSettings;
				ApplyReportPageSettingsToPrinter(adapter.Printer,
					pageSettings.Orientation == PageSetup.Orientation.Landscape,
					pageSettings.PaperSize, rdf.MaxPageSize, true, pageSettings.DefaultPaperSize);
				var setupPageAction = SetupPage(adapter, reportModel, context);

				return ReportPrintHelpers.Print(adapter, context, showPrintDialog, showPrintProgressDialog, usePrintingThread, useStandardDialog, useXpStyleDialog, setupPageAction);
			}

			throw new ArgumentException("Invalid document model!");
		}

		/// <summary>
		/// When the inner check returns false, the error handler receives an
		/// InvalidPrinterException and false is returned. When the inner check throws instead, the
		/// exception propagates past the handler.
		/// </summary>
		private static bool ValidatePrinterSettings(IApplicationContext context, IPrintContext adapter, bool showPrintDialog)
		{
			var errorHandler = context.ServiceContainer.GetService<IErrorHandler>();
			if (!ValidatePrinterSettings(adapter.Printer, showPrintDialog))
			{
				errorHandler.HandleError(new InvalidPrinterException(adapter.Printer.PrinterSettings));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Report sizes are multiplied by 100 and rounded into PaperSize units (hundredths of an
		/// inch). For example, 8.5 by 11 becomes 850 by 1100, and a zero width falls back to
		/// maxSize.Width times 100.
		/// </summary>
		static internal void ApplyReportPageSettingsToPrinter(Printer printer, bool isLandscape, PageSetup.PaperSize size, PrintingSize maxSize, bool isApplyOrientation, bool isDefaultPaperSize)
		{
			if (isApplyOrientation)
				printer.Landscape = isLandscape;
			var reportPaperSize = size;
			var paperSizeName = reportPaperSize.Name;
			var width = 0 < reportPaperSize.Size.Width ? ((int)Math.Round(reportPaperSize.Size.Width * 100)) : ((int)Math.Round(maxSize.Width * 100));
			var height = 0 < reportPaperSize.Size.Height ? ((int)Math.Round(reportPaperSize.Size.Height * 100)) : ((int)Math.Round(maxSize.Height * 100));
			// Entries named ARCustomForm are excluded from every match below.
			var printerPaperSizes = printer.DefaultPageSettings.PrinterSettings.PaperSizes.Cast<System.Drawing.Printing.PaperSize>().Where(ps => ps.PaperName != "ARCustomForm").ToList();

			// With == being left-associative, this matches on equal names and on both sizes being
			// custom or both not. Dimensions are not compared here.
			var sizeMatchByDimentionsAndNameAndType = printerPaperSizes.FirstOrDefault(ps => ps.PaperName == paperSizeName && ps.Kind == PaperKind.Custom == reportPaperSize.IsCustom);
			// Matches within ApproxEquals tolerance on width and height as given.
			var sizeMatchByDimentions = printerPaperSizes.FirstOrDefault(ps => ps.Width.ApproxEquals(width) && ps.Height.ApproxEquals(height));
			// Matches with width and height swapped, that is, the same sheet in the other
			// orientation.
			var sizeMatchByDimentionsWithReversedOrientation = printerPaperSizes.FirstOrDefault(ps => ps.Width.ApproxEquals(height) && ps.Height.ApproxEquals(width));
			// When only the swapped size exists, orientation is flipped. For example, a landscape
			// report of 1100 by 850 on a printer listing only 850 by 1100 ends up portrait on that
			// sheet.
			if (isApplyOrientation && sizeMatchByDimentionsAndNameAndType == null && sizeMatchByDimentions == null && sizeMatchByDimentionsWithReversedOrientation != null)
			{
				printer.Landscape = !isLandscape;
			}
			// For a default paper size, no new PaperSize is ever created. With no match, the
			// printer's current paper stays, and a swapped match is applied only when orientation
			// is applied.
			if (isDefaultPaperSize)
			{
				if (sizeMatchByDimentionsAndNameAndType != null || sizeMatchByDimentions != null)
				{
					printer.PaperSize = sizeMatchByDimentionsAndNameAndType ?? sizeMatchByDimentions;
					return;
				}
				if (isApplyOrientation && sizeMatchByDimentionsWithReversedOrientation != null)
				{
					printer.PaperSize = sizeMatchByDimentionsWithReversedOrientation;
				}
				return;
			}
			// Otherwise the first match wins in name, dimension, then swapped order, and a new
			// custom PaperSize with the report's name and size is the last resort.
			var paperSize = sizeMatchByDimentionsAndNameAndType ?? sizeMatchByDimentions
				?? sizeMatchByDimentionsWithReversedOrientation ?? new System.Drawing.Printing.PaperSize(paperSizeName, width, height);
			printer.PaperSize = paperSize;
		}

		/// <summary>
		/// The operands are ints, so a difference of 2 still matches and 3 does not.
		/// </summary>
		private static bool ApproxEquals(this int a, int b) => Math.Abs(a - b) <= 2.5f;

		/// <summary>
		/// Returns a no-op when there is no document or PageCount is 0; a null PageCount is not
		/// equal to 0, so it still gets the real callback.
		/// </summary>
		static internal Action<System.Drawing.Printing.PrinterSettings> SetupPage(IPrintContext documentPrintAdapter, ReportModelBase report, GrapeCity.Viewer.Common.IApplicationContext context)
		{
			var document = documentPrintAdapter.DocumentModel;
			if (document == null || document.PageCount == 0)
				return _ => { };
			return (printerSettings) => DoSetupPage(documentPrintAdapter, report, context, document, printerSettings);
		}

		/// <summary>
		/// Reads LOCALE_IMEASURE for the user's locale, where "0" means metric. If the API call
		/// fails (returns 0, or is not there), the current region's IsMetric is used instead.
		/// </summary>
		private static bool IsMetricSystem()
		{
			const uint LOCALE_IMEASURE = 13;
			StringBuilder str = new StringBuilder(10);
			try
			{
				uint lcid = GetUserDefaultLCID();
				if (0 == GetLocaleInfo(lcid, LOCALE_IMEASURE, str, str.Capacity))
				{
					return RegionInfo.CurrentRegion.IsMetric;
				}
			}
			catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException)
			{
				// Off Windows there is no kernel32 to ask: the API fails, and the region answers as above.
				return RegionInfo.CurrentRegion.IsMetric;
			}
			return str.ToString() == "0";
		}
		/// <summary>
		/// Builds a page setup model from the dialog's current printer settings, shows the page
		/// setup form, and on OK writes the result back into the adapter's PrintOptions, which
		/// CreateProcessedDocument reads when Print runs.
		/// </summary>
		private static void DoSetupPage(IPrintContext documentPrintAdapter, ReportModelBase report, GrapeCity.Viewer.Common.IApplicationContext context, DocumentModel document, System.Drawing.Printing.PrinterSettings printerSettings)
		{
			var model = PageSetupModel.CreateDefault();
			model.PrinterSettings = new PrinterSettingsModel(printerSettings);
			var pageSettings = printerSettings.DefaultPageSettings;
			model.PageSettings.PaperOrientation = pageSettings.Landscape ? PageSetup.Orientation.Landscape : PageSetup.Orientation.Portrait;
			var paperSize = pageSettings.PaperSize;
			var isMetricSystem = IsMetricSystem();
			// PaperSize dimensions are in hundredths of an inch. Multiplying by 0.254 gives
			// millimetres and by 0.01 gives inches; for example, 850 becomes 215.9 mm or 8.5 in.
			model.PageSettings.PaperSize = new PageSetup.PaperSize(paperSize.PaperName, paperSize.Kind == PaperKind.Custom,
				isMetricSystem ? PaperSizeUnit.Metric : PaperSizeUnit.US,
				new PrintingSize(paperSize.Width, paperSize.Height) * (isMetricSystem ? 0.254 : 0.01));

			PrintSettingsMapper.LoadTo(documentPrintAdapter.PrintOptions, model);
			var pageSetupViewModel = new PageSetupViewModel(model, context);
			// A rebuilt preview is stored on the model only while the view model reports no error.
			Action<DocumentModel> documentProcessedHandler = (processedDoc) =>
			{
				if (!string.IsNullOrEmpty(pageSetupViewModel.LastError))
				{
					return;
				}
				model.Document = (DocumentModel)processedDoc;
			};
			// Every watermark, layout or page-settings change rebuilds the preview from the
			// unprocessed source document.
			Action<string> changeHandler = _ => DocumentChangeHandler(report, model, document, documentProcessedHandler, () => { });
			// The subscriptions are gathered so they can be disposed together, which happens after
			// OK once the options are written back.
			var subscriptions = new DisposablesCollection();
			subscriptions.Add(model.Observe(m => m.Watermark, w => w.Listen(changeHandler)));
			subscriptions.Add(model.Observe(m => m.LayoutSettings, ls => ls.Listen(changeHandler)));
			subscriptions.Add(model.Observe(m => m.PageSettings, ps => ps.Listen(changeHandler)));
			var dialogOwner = context.ServiceContainer.GetService<IPrintDialogOwner>();
			// With no dialog owner registered, the form is not top-most.
			var topMost = false;
			if (dialogOwner != null)
			{
				topMost = dialogOwner.TopMost;
			}
			var form = new PageSetupForm(pageSetupViewModel, topMost);
			// Builds the first preview before the form opens, so the form starts with a processed
			// document.
			DocumentChangeHandler(report, model, document, documentProcessedHandler, () => { });
			if (form.ShowDialog() == DialogResult.OK)
			{
				PrintSettingsMapper.LoadFrom(documentPrintAdapter.PrintOptions, model);
				subscriptions.Dispose();
			}
		}


		/// <summary>
		/// Rebuilds a processed preview document from the page setup model and passes it to
		/// callback. The print options are built fresh from the model, and the target sheet comes
		/// from the model's paper size and orientation.
		/// </summary>
		private static void DocumentChangeHandler(
			ReportModelBase reportModel,
			PageSetupModel pageSetupModel,
			DocumentModel sourceDoc,
			Action<DocumentModel> callback,
			Action loadCompletedCallback)
		{
			if (reportModel == null) throw new ArgumentNullException(nameof(reportModel));
			if (pageSetupModel == null) throw new ArgumentNullException(nameof(pageSetupModel));
			if (sourceDoc == null) throw new ArgumentNullException("");

			var model = sourceDoc as IPageDocument;
			var settings = pageSetupModel.LayoutSettings;
			ViewerApi.OnLoadCompleted(reportModel, loadCompletedCallback);
			Func<int, DocumentModel.PaperInfo> paperInfoFunction = i => 0 <= i && i < sourceDoc.PageCount ? model.GetPage(i).PaperInfo : DocumentModel.PaperInfo.Empty;
			var new_fStrategyFactory = new PageLayoutStrategyFactory
			{
				PrintOptions = PrintSettingsMapper.LoadFrom(PrintOptions.CreateDefault(), pageSetupModel),
				GetPageInfoFunction = paperInfoFunction,
				PaperInfo = new DocumentModel.PaperInfo(pageSetupModel.PageSettings.PaperSize.GetSizeIn(), pageSetupModel.PageSettings.PaperOrientation == PageSetup.Orientation.Landscape)
			};
			// Loading is in progress while fewer pages are loaded than the total count.
			var isLoadInProgress = sourceDoc.PageCount < sourceDoc.TotalPageCount;
			// Non-booklet layouts are built immediately. A booklet still loading gets an interim
			// build flagged IsBookletLoadInProgress, and a fully loaded booklet skips this build.
			if (settings.PageScaling != PageScalingMode.Booklet || isLoadInProgress)
			{
				new_fStrategyFactory.IsBookletLoadInProgress = isLoadInProgress;
				var new_fStrategy = new_fStrategyFactory.GetPageLayoutStrategy(sourceDoc);
				callback(new PageProcessorDocument(sourceDoc, new_fStrategy, settings.IsPrintPageBorder, pageSetupModel.Watermark));
			}
			// Booklet layouts are rebuilt from OnLoadCompleted with the in-progress flag cleared,
			// so the final build has every page available.
			if (settings.PageScaling == PageScalingMode.Booklet)
			{
				Action bookletCallback = () =>
				{
					new_fStrategyFactory.IsBookletLoadInProgress = false;
					var new_fStrategy = new_fStrategyFactory.GetPageLayoutStrategy(sourceDoc);
					callback(new PageProcessorDocument(sourceDoc, new_fStrategy, settings.IsPrintPageBorder, pageSetupModel.Watermark));
				};
				ViewerApi.OnLoadCompleted(reportModel, bookletCallback);
			}
		}
	}
}
