/*
 * Prints viewer documents through System.Drawing.Printing. The public Print extensions wrap a
 * report or interactive document model in a print job, validate its printer, and may match the
 * printer's paper to the report's page settings. They also build a page-setup callback that the
 * custom print dialog can run. The core Print shows a native or custom dialog, or applies settings
 * silently. It then lays the document out through a page processor, clamps the page range to the
 * processed page count, picks the print controller and hands a paper renderer to DocumentPrinter.
 * Page setup re-runs that layout through DocumentChangeHandler whenever the setup model changes.
 */
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Controls;
using GrapeCity.ActiveReports.Viewer.Common.PageProcessor;
using GrapeCity.ActiveReports.Viewer.Common.Views;
using GrapeCity.ActiveReports.Win.Printing;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.PageSetup;
using GrapeCity.Viewer.Common.ViewModel;
using PageSetupModel = GrapeCity.Viewer.Common.Model.PageSetup.PageSetupModel;
using ModelPaperSize = GrapeCity.Viewer.Common.Model.PageSetup.PaperSize;
using Orientation = GrapeCity.Viewer.Common.Model.PageSetup.Orientation;
using PaperSize = System.Drawing.Printing.PaperSize;
using PageSettings = System.Drawing.Printing.PageSettings;
using PrinterSettings = System.Drawing.Printing.PrinterSettings;
using Size = GrapeCity.Viewer.Common.Size;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal static class PrintHelper
	{
		/// <summary>
		/// Win32 imports that IsMetricSystem uses to read the current user's locale measurement
		/// setting.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32.dll")]
		public static extern uint GetUserDefaultLCID();

		/// <summary>
		/// Writes at most cchData characters into lpLCData and returns 0 when the call fails.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32.dll")]
		public static extern Int32
			GetLocaleInfo(
			uint Locale,
			uint LCType,
			[System.Runtime.InteropServices.Out] System.Text.StringBuilder
			lpLCData,
			Int32 cchData);

		/// <summary>
		/// Asks the context for an RDF-format report and loads the section document instance into
		/// it; the cast throws if the context returns any other report type.
		/// </summary>
		internal static ReportModelBase CreateReport(SectionDocument sectionDocument, IApplicationContext context)
		{
			var report = (RdfDocumentReport)context.CreateReport(DocumentFormat.Rdf);
			report.LoadFromInstance(sectionDocument);
			return report;
		}

		/// <summary>
		/// Builds a new Windows application context with its own viewer model and dialog service;
		/// the core Print uses it only to create the paper renderer.
		/// </summary>
		internal static IApplicationContext CreatePrintContext()
		{
			var services = new ServiceContainer();
			services.AddService<IDialogService>(new DialogService());

			return new WindowsApplicationContext(new ViewerModel(), services);
		}

		/// <summary>
		/// Returns false when the printer is missing or invalid or the dialog is cancelled, and
		/// true once the job is passed to DocumentPrinter; throws ReportException if layout yields
		/// no pages. The action is handed to the custom dialog's advanced button.
		/// </summary>
		internal static bool Print(IPrintJob documentPrintAdapter, IApplicationContext context, bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread,
			bool useStandardDialog, bool useXpStyleDialog, bool useDirect2DPrinting, Action<PrinterSettings> action)
		{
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
				// With no dialog, the job's page range and page settings are still pushed into the
				// printer's settings through a PrinterHost bound to the same printer document.
				var nativeDialog = new PrinterHost { Document = documentPrintAdapter.Printer };
				SetPrinterSettings(nativeDialog.PrinterSettings, documentPrintAdapter);
				SetPageSettings(nativeDialog.PrinterSettings.DefaultPageSettings, documentPrintAdapter);

				IntPtr devmode = nativeDialog.PrinterSettings.GetHdevmode();
				IntPtr hdevnames = nativeDialog.PrinterSettings.GetHdevnames();
				nativeDialog.PrinterSettings.SetHdevmode(devmode);
				nativeDialog.PrinterSettings.SetHdevnames(hdevnames);
			}

			// Layout is applied before pages are counted, so the range below refers to processed
			// pages, not source pages.
			var processedDoc = CreateProcessedDocument(documentPrintAdapter);

			if (!processedDoc.PageCount.HasValue || processedDoc.PageCount.Value < 1)
			{
				throw new ReportException("The pages collection is empty");
			}

			var pageCount = processedDoc.PageCount.Value;

			var printer = documentPrintAdapter.Printer;
			var printerSettings = documentPrintAdapter.Printer.PrinterSettings;

			// Example with 5 processed pages: FromPage 0 becomes 1 and ToPage 8 becomes 5, while a
			// range of 3 to 2 is left unchanged.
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

			// Only the two ActiveReports controller types are swapped for each other; any other
			// controller assigned to the printer is kept.
			if (showPrintProgressDialog)
			{
				if (printer.PrintController is ActiveReportPrintController)
				{
					printer.PrintController = new ActiveReportPrintControllerWithStatusDialog();
				}
			}
			else
			{
				if (printer.PrintController is ActiveReportPrintControllerWithStatusDialog)
				{
					printer.PrintController = new ActiveReportPrintController();
				}
			}

			// The renderer comes from a new print context rather than the caller's context.
			var printCommand =
				new DocumentPrinter(
					CreatePrintContext().CreateRenderer(processedDoc, DeviceKind.Paper),
					documentPrintAdapter.Printer, useDirect2DPrinting);

			printCommand.Print(usePrintingThread);

			return true;
		}

		/// <summary>
		/// Makes sure the context has a dialog service, then shows the WinForms PrintDialog when
		/// either standard flag is set, otherwise the CustomPrintDialog. On OK it copies the chosen
		/// settings, orientation and paper size onto the job's printer; on cancel it returns false
		/// and leaves the printer as it was.
		/// </summary>
		private static bool ShowPrintDialog(IPrintJob documentPrintAdapter, IApplicationContext context, Action<PrinterSettings> action, bool useStandardDialog, bool useXpStyleDialog)
		{
			if (context.ServiceContainer.GetService<IDialogService>() == null)
			{
				context.ServiceContainer.AddService<IDialogService>(new DialogService());
			}

			if (useStandardDialog || useXpStyleDialog)
			{
				using (var nativeDialog = BuildNativePrintDialog(documentPrintAdapter))
				{
					// The XP-style dialog is used only when useXpStyleDialog is set;
					// useStandardDialog alone gives the older dialog.
					nativeDialog.UseEXDialog = useXpStyleDialog;
					if (DialogResult.OK != nativeDialog.ShowDialog())
					{
						return false;
					}

					documentPrintAdapter.Printer.PrinterSettings = nativeDialog.PrinterSettings;
					documentPrintAdapter.Printer.Landscape = nativeDialog.PrinterSettings.DefaultPageSettings.Landscape;
					documentPrintAdapter.Printer.PaperSize = nativeDialog.PrinterSettings.DefaultPageSettings.PaperSize;
				}
			}
			else
			{
				using (var dialog = BuildPrintDialog(documentPrintAdapter, action))
				{
					dialog.Context = context;

					if (DialogResult.OK != dialog.ShowDialog())
					{
						return false;
					}

					documentPrintAdapter.Printer.PrinterSettings = dialog.CustomPrinterSettings.PrinterSettings;
					documentPrintAdapter.Printer.Landscape = dialog.CustomPrinterSettings.PrinterSettings.DefaultPageSettings.Landscape;
					documentPrintAdapter.Printer.PaperSize = dialog.CustomPrinterSettings.PrinterSettings.DefaultPageSettings.PaperSize;
				}
			}

			return true;
		}

		/// <summary>
		/// A null printer gives false. Invalid settings are accepted for a virtual printer. For a
		/// real printer they throw InvalidPrinterException when no dialog will be shown, and give
		/// false when one was requested.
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
		/// Only landscape and paper size are copied into the native dialog, unlike
		/// BuildPrintDialog, which also copies source, resolution and color. The caller owns and
		/// disposes the returned dialog.
		/// </summary>
		internal static PrintDialog BuildNativePrintDialog(IPrintJob documentPrintAdapter)
		{
			var nativeDialog = new PrintDialog
			{
				AllowPrintToFile = true,
				AllowSelection = false,
				AllowSomePages = true,
				ShowNetwork = true,
				Document = documentPrintAdapter.Printer,
				PrintToFile = documentPrintAdapter.Printer.PrinterSettings.PrintToFile
			};

			SetPrinterSettings(nativeDialog.PrinterSettings, documentPrintAdapter);
			SetPaperSettings(nativeDialog.PrinterSettings.DefaultPageSettings, documentPrintAdapter);

			return nativeDialog;
		}

		/// <summary>
		/// Fills the custom dialog's settings from the job, including full page settings; the
		/// advanced button runs advancedButtonAction with the dialog's PrinterSettings.
		/// </summary>
		internal static CustomPrintDialog BuildPrintDialog(IPrintJob documentPrintAdapter, Action<PrinterSettings> advancedButtonAction)
		{
			var dialog = new CustomPrintDialog
			{
				CustomPrinterSettings = {
					AllowPrintToFile = true,
					AllowSelection = false,
					AllowSomePages = true,
					ShowNetwork = true,
					Document = documentPrintAdapter.Printer,
					PrintToFile = documentPrintAdapter.Printer.PrinterSettings.PrintToFile
				},
				AdvancedButtonAction = advancedButtonAction
			};

			SetPrinterSettings(dialog.CustomPrinterSettings.PrinterSettings, documentPrintAdapter);
			SetPageSettings(dialog.CustomPrinterSettings.PrinterSettings.DefaultPageSettings, documentPrintAdapter);

			return dialog;
		}

		/// <summary>
		/// Clamps the range against the source document's page count; when that count is unknown
		/// the settings are left untouched. Print clamps again later against the processed count.
		/// </summary>
		private static void SetPrinterSettings(PrinterSettings printerSettings, IPrintJob documentPrintAdapter)
		{
			if (documentPrintAdapter.DocumentModel.PageCount.HasValue)
			{
				int pageCount = documentPrintAdapter.DocumentModel.PageCount.Value;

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
		/// Copies paper source, resolution and color from the job's printer, then orientation and
		/// paper size through SetPaperSettings.
		/// </summary>
		private static void SetPageSettings(PageSettings pageSettings, IPrintJob documentPrintAdapter)
		{
			pageSettings.PaperSource = documentPrintAdapter.Printer.DefaultPageSettings.PaperSource;
			pageSettings.PrinterResolution = documentPrintAdapter.Printer.DefaultPageSettings.PrinterResolution;
			pageSettings.Color = documentPrintAdapter.Printer.DefaultPageSettings.Color;
			SetPaperSettings(pageSettings, documentPrintAdapter);
		}

		private static void SetPaperSettings(PageSettings pageSettings, IPrintJob documentPrintAdapter)
		{
			pageSettings.Landscape = documentPrintAdapter.Printer.Landscape;
			pageSettings.PaperSize = documentPrintAdapter.Printer.PaperSize;
		}

		/// <summary>
		/// Wraps the job's document in a PageProcessorDocument whose layout follows the job's print
		/// options, using the printer's paper size and orientation as the target paper.
		/// </summary>
		private static DocumentModel CreateProcessedDocument(IPrintJob documentPrintAdapter)
		{
			var model = (IPageDocument)documentPrintAdapter.DocumentModel;
			var pageLayoutStrategy = new PageLayoutStrategyFactory
			{
				PrintOptions = documentPrintAdapter.PrintOptions,
				GetPageInfoFunction = i =>
				{
					// Indices outside the document give empty paper info; this also covers a null
					// PageCount, since the lifted comparison is then false.
					if (i < 0 || !(i < documentPrintAdapter.DocumentModel.PageCount)) return DocumentModel.PaperInfo.Empty;
					return model.GetPage(i).PaperInfo;
				},
				PaperInfo = new DocumentModel.PaperInfo(new Size(documentPrintAdapter.Printer.PaperWidth, documentPrintAdapter.Printer.PaperHeight),
					documentPrintAdapter.Printer.Landscape)
			}.GetPageLayoutStrategy(documentPrintAdapter.DocumentModel);

			var printOptions = documentPrintAdapter.PrintOptions;
			return new PageProcessorDocument(documentPrintAdapter.DocumentModel, pageLayoutStrategy,
				printOptions.PrintPageBorder, printOptions.Watermark);
		}

		/// <summary>
		/// Overload without dialog-style flags, so any dialog shown is the custom one.
		/// </summary>
		internal static bool Print(this DocumentModel documentModel, ReportModelBase reportModel, IApplicationContext context,
			bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread)
		{
			return Print(documentModel, reportModel, context,
				showPrintDialog, showPrintProgressDialog, usePrintingThread, false, false);
		}

		/// <summary>
		/// Splits the PrintingSettings flags into the booleans the private overload takes.
		/// </summary>
		internal static bool Print(this DocumentModel documentModel, ReportModelBase reportModel, IApplicationContext context, PrintingSettings settings)
		{
			var showPrintDialog = (settings & PrintingSettings.ShowPrintDialog) != 0;
			var showPrintProgressDialog = (settings & PrintingSettings.ShowPrintProgressDialog) != 0;
			var usePrintingThread = (settings & PrintingSettings.UsePrintingThread) != 0;
			var useStandardDialog = (settings & PrintingSettings.UseStandardDialog) != 0;
			var useXpStyleDialog = (settings & PrintingSettings.UseXpStyleDialog) != 0;
			return Print(documentModel, reportModel, context,
				showPrintDialog, showPrintProgressDialog, usePrintingThread, useStandardDialog, useXpStyleDialog);
		}

		/// <summary>
		/// A ReportDocumentModel is printed as a PagePrintJob and needs reportModel to be an
		/// RdlReport, or the cast throws. An InteractiveDocumentModel is printed as a
		/// SectionPrintJob. Any other model returns false without printing.
		/// </summary>
		private static bool Print(this DocumentModel documentModel, ReportModelBase reportModel, IApplicationContext context,
			bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread,
			bool useStandardDialog, bool useXpStyleDialog)
		{
			if (documentModel is ReportDocumentModel model)
			{
				IPrintJob documentPrintAdapter = new PagePrintJob(model, (RdlReport)reportModel);
				if (!ValidatePrinterSettings(context, documentPrintAdapter, showPrintDialog))
				{
					return false;
				}
				// With AutoCenter scaling, the printer takes the report's orientation and paper,
				// with the largest page size as the fallback when the report's paper has no size.
				if (documentPrintAdapter.PrintOptions.PageScaling == Printing.PageScaling.AutoCenter)
				{
					var pageSettings = reportModel.PageSettings;
					ApplyReportPageSettingsToPrinter(documentPrintAdapter.Printer,
							 pageSettings.Orientation == Orientation.Landscape,
							 pageSettings.PaperSize,
							 model.MaxPageSize,
							 true, pageSettings.DefaultPaperSize);
				}
				var action = SetupPage(documentPrintAdapter, reportModel, context);
				// Page reports read the printing system from the report's configuration provider,
				// and Auto resolves to Direct2D.
				var printingSystem = GetPrintingSystem(model.Document.PageReport.ConfigurationProvider, PrintingSystem.Direct2D);
				return Print(documentPrintAdapter, context, showPrintDialog, showPrintProgressDialog, usePrintingThread, useStandardDialog, useXpStyleDialog, printingSystem == PrintingSystem.Direct2D, action);
			}
			if (documentModel is InteractiveDocumentModel activeReportsJSDocumentModel)
			{
				var documentPrintAdapter = new SectionPrintJob(activeReportsJSDocumentModel);
				if (!ValidatePrinterSettings(context, documentPrintAdapter, showPrintDialog))
				{
					return false;
				}
				if (documentPrintAdapter.PrintOptions.PageScaling == Printing.PageScaling.AutoCenter)
				{
					var pageSettings = reportModel.PageSettings;
					ApplyReportPageSettingsToPrinter(documentPrintAdapter.Printer,
						pageSettings.Orientation == Orientation.Landscape,
						pageSettings.PaperSize,
						activeReportsJSDocumentModel.MaxPageSize,
						true, pageSettings.DefaultPaperSize);
				}
				var action = SetupPage(documentPrintAdapter, reportModel, context);
				// Section documents use the default configuration; Auto resolves to Direct2D only
				// in CrossPlatform compatibility mode, otherwise to GDI with PNG.
				var printingSystem = GetPrintingSystem(null, activeReportsJSDocumentModel.Document.CompatibilityMode == ActiveReports.Document.CompatibilityModes.CrossPlatform ? PrintingSystem.Direct2D : PrintingSystem.Gdi_Png);
				return Print(documentPrintAdapter, context, showPrintDialog, showPrintProgressDialog, usePrintingThread, useStandardDialog, useXpStyleDialog, printingSystem == PrintingSystem.Direct2D, action);
			}
			return false;
		}

		/// <summary>
		/// Reports a failed validation to the context's IErrorHandler before returning false. The
		/// exception thrown for a real printer with no dialog is not caught here and reaches the
		/// caller.
		/// </summary>
		private static bool ValidatePrinterSettings(IApplicationContext context, IPrintJob adapter, bool showPrintDialog)
		{
			var handler = context.ServiceContainer.GetService<IErrorHandler>();
			if (!ValidatePrinterSettings(adapter.Printer, showPrintDialog))
			{
				handler.HandleError(new InvalidPrinterException(adapter.Printer.PrinterSettings));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Reads the "Viewer.PrintingSystem" setting. A missing, blank or unparsable value, or
		/// Auto, yields autoValue. Enum.TryParse is case-sensitive and also accepts numeric
		/// strings.
		/// </summary>
		internal static PrintingSystem GetPrintingSystem(ActiveReports.Configuration.IConfigurationProvider provider, PrintingSystem autoValue)
		{
			var config = new ActiveReports.Configuration.ReportingConfiguration(provider ?? new ActiveReports.Configuration.DefaultConfigurationProvider());
			if (!String.IsNullOrWhiteSpace(config.Settings?.Get("Viewer.PrintingSystem")) && Enum.TryParse(config.Settings.Get("Viewer.PrintingSystem"), out PrintingSystem value))
			{
				return value == PrintingSystem.Auto ? autoValue : value;
			}
			return autoValue;
		}

		/// <summary>
		/// Report paper dimensions are multiplied by 100 to match System.Drawing's hundredths of an
		/// inch; a dimension of zero or less falls back to maxSize. Printer papers named
		/// "ARCustomForm" are ignored. The search tries the same name with matching custom-ness,
		/// then the same size, then the rotated size.
		/// </summary>
		internal static void ApplyReportPageSettingsToPrinter(Printer printer, bool isLandscape, ModelPaperSize size,
			Size maxSize, bool isApplyOrientation, bool isDefaultPaperSize)
		{
			if (isApplyOrientation)
			{
				printer.Landscape = isLandscape;
			}
			var reportPaperSize = size;
			var paperSizeName = reportPaperSize.Name;
			int width = (reportPaperSize.Size.Width > 0) ? (int)Math.Round(reportPaperSize.Size.Width * 100d) : (int)Math.Round(maxSize.Width * 100d);
			int height = (reportPaperSize.Size.Height > 0) ? (int)Math.Round(reportPaperSize.Size.Height * 100d) : (int)Math.Round(maxSize.Height * 100d);
			var paperSizes = printer.DefaultPageSettings.PrinterSettings.PaperSizes.Cast<PaperSize>()
				.Where(ps => ps.PaperName != "ARCustomForm").ToList();
			var printerPaperWithSameName = paperSizes.FirstOrDefault(ps => ps.PaperName == paperSizeName && (((ps.Kind == PaperKind.Custom) == reportPaperSize.IsCustom)));
			var printerPaperWithSameSize = paperSizes.FirstOrDefault(ps => ps.Width.ApproxEquals(width) && ps.Height.ApproxEquals(height));
			var printerPaperWithRotatedSize = paperSizes.FirstOrDefault(ps => ps.Width.ApproxEquals(height) && ps.Height.ApproxEquals(width));
			// Example: the report wants 1100 x 850 landscape under a name the printer lacks, and
			// the printer lists only Letter at 850 x 1100. Only the rotated match succeeds, so
			// orientation is flipped to portrait and Letter is chosen.
			if (isApplyOrientation && printerPaperWithSameName == null && printerPaperWithSameSize == null && printerPaperWithRotatedSize != null)
			{
				printer.Landscape = !isLandscape;
			}
			// For a default paper size, the printer's paper changes only when an existing paper
			// matches; a custom size is never created.
			if (isDefaultPaperSize)
			{
				if (printerPaperWithSameName != null || printerPaperWithSameSize != null)
				{
					printer.PaperSize = printerPaperWithSameName ?? printerPaperWithSameSize;
				}
				else
				{
					if (isApplyOrientation && printerPaperWithRotatedSize != null)
					{
						printer.PaperSize = printerPaperWithRotatedSize;
					}
				}
				return;
			}
			// Otherwise a match is preferred, and a new PaperSize with the report's name and size
			// is the last resort.
			PaperSize paperSize = printerPaperWithSameName ?? printerPaperWithSameSize ?? printerPaperWithRotatedSize ?? new PaperSize(paperSizeName, width, height);
			printer.PaperSize = paperSize;
		}

		/// <summary>
		/// Both sides are ints, so differences up to 2 match: 827 and 829 match, 827 and 830 do
		/// not.
		/// </summary>
		private static bool ApproxEquals(this int a, int b) => Math.Abs(a - b) <= 2.5f;

		/// <summary>
		/// A null document or a page count of exactly 0 gives a no-op action. A null page count is
		/// not equal to 0, so it still gets the real page-setup action. The document is captured
		/// when SetupPage is called.
		/// </summary>
		internal static Action<PrinterSettings> SetupPage(IPrintJob documentPrintAdapter, ReportModelBase report, IApplicationContext context)
		{
			if (documentPrintAdapter.DocumentModel == null || documentPrintAdapter.DocumentModel.PageCount == 0)
			{
				return _ => { };
			}

			var document = documentPrintAdapter.DocumentModel;
			return (printerSettings) => DoSetupPage(documentPrintAdapter, report, context, document, printerSettings);
		}

		/// <summary>
		/// Treats a locale measurement value of "0" as metric; if the Win32 call fails, it falls
		/// back to RegionInfo.CurrentRegion.IsMetric.
		/// </summary>
		private static bool IsMetricSystem()
		{
			uint LOCALE_IMEASURE = 13u;
			uint lcid = GetUserDefaultLCID();
			StringBuilder data = new StringBuilder(10);
			if (GetLocaleInfo(lcid, LOCALE_IMEASURE, data, data.Capacity) == 0)
			{
				return System.Globalization.RegionInfo.CurrentRegion.IsMetric;
			}
			return data.ToString() == "0"; 
		}

		/// <summary>
		/// Builds a page setup model from the printer settings and the job's print options, and
		/// shows PageSetupForm with a live layout preview. Only a confirmed dialog writes options
		/// back to the job.
		/// </summary>
		private static void DoSetupPage(IPrintJob documentPrintAdapter, ReportModelBase report, IApplicationContext context, DocumentModel document, PrinterSettings printerSettings)
		{
			var model = PageSetupModel.CreateDefault();

			model.PrinterSettings = new PrinterSettingsWrapper(printerSettings);

			var _pd = printerSettings.DefaultPageSettings;
			model.PageSettings.PaperOrientation = _pd.Landscape ? Orientation.Landscape : Orientation.Portrait;
			PaperSize _paperSize = _pd.PaperSize;
			bool isMetricSystem = IsMetricSystem();
			// Printer paper comes in hundredths of an inch. A4 at 827 x 1169 becomes 210.058 x
			// 296.926 mm with the 0.254 factor, or 8.27 x 11.69 in with the 0.01 factor.
			model.PageSettings.PaperSize = new ModelPaperSize(
				_paperSize.PaperName,
				_paperSize.Kind == PaperKind.Custom ? true : false,
				isMetricSystem ? PaperSizeUnit.Millimeters : PaperSizeUnit.Inches,
				new Size(_paperSize.Width, _paperSize.Height) * (isMetricSystem ? 0.254 : 0.01));

			PrintOptionsMapper.LoadTo(documentPrintAdapter.PrintOptions, model);

			var viewModel = new PageSetupViewModel(model, context);
			// Processed documents are dropped while the view model reports an error, so the
			// preview keeps the last good layout.
			Action<DocumentModel> documentProcessedHandler = (processedDoc) =>
			{
				if (!String.IsNullOrEmpty(viewModel.LastError))
				{
					return;
				}
				model.Document = processedDoc;
			};
			
			// Any change to the watermark, layout or page settings re-runs the layout. These
			// subscriptions are disposed only when the dialog ends with OK.
			Action<string> action = _ => DocumentChangeHandler(report, model, document, documentProcessedHandler, () => { });
			var disposables = new DisposablesCollection()
			{
				model.Observe(m => m.Watermark, w => w.Listen(action)),
				model.Observe(m => m.LayoutSettings, ls => ls.Listen(action)),
				model.Observe(m => m.PageSettings, ps => ps.Listen(action))
			};

			// The form is top-most only if a dialog service exists and asks for it.
			var messagingService = context.ServiceContainer.GetService<IDialogService>();
			var topMost = false;
			if (messagingService != null)
			{
				topMost = messagingService.TopMost;
			}

			var form = new PageSetupForm(viewModel, topMost);

			// The layout runs once before the form opens, so the preview has a document from the
			// start.
			DocumentChangeHandler(report, model, document, documentProcessedHandler, () => { });
			if (form.ShowDialog() == DialogResult.OK)
			{
				// The confirmed setup is copied into the job's PrintOptions, which
				// CreateProcessedDocument reads when the job prints.
				PrintOptionsMapper.LoadFrom(documentPrintAdapter.PrintOptions, model);
				disposables.Dispose();
			}
		}

		/// <summary>
		/// Builds a layout factory from the setup model's print options, paper size and
		/// orientation, and passes each new PageProcessorDocument to the callback. Without booklet
		/// scaling, the callback runs once at once. With booklet scaling, it runs at once with the
		/// in-progress flag while pages are still loading, and again from the load-completed
		/// callback.
		/// </summary>
		private static void DocumentChangeHandler(ReportModelBase reportModel, PageSetupModel pageSetupModel, DocumentModel sourceDoc, Action<DocumentModel> callback, Action loadCompletedCallback)
		{
			if (reportModel == null)
			{
				throw new ArgumentNullException(nameof(reportModel));
			}
			if (pageSetupModel == null)
			{
				throw new ArgumentNullException(nameof(pageSetupModel));
			}
			if (sourceDoc == null)
			{
				throw new ArgumentNullException("");
			}
			var model = sourceDoc as IPageDocument;
			var settings = pageSetupModel.LayoutSettings;
			// Both callers pass an empty load-completed callback.
			ViewerApi.OnLoadCompleted(reportModel, loadCompletedCallback);
			var layoutStrategyFactory = new PageLayoutStrategyFactory
			{
				PrintOptions = PrintOptionsMapper.LoadFrom(ActiveReports.Printing.PrintOptions.CreateDefault(), pageSetupModel),
				GetPageInfoFunction = i =>
				{
					if (i < 0 || !(i < sourceDoc.PageCount)) return DocumentModel.PaperInfo.Empty;
					return model.GetPage(i).PaperInfo;
				},
				PaperInfo = new DocumentModel.PaperInfo(pageSetupModel.PageSettings.PaperSize.GetSizeIn(),
					pageSetupModel.PageSettings.PaperOrientation == Orientation.Landscape)
			};
			// Example: 12 of 40 pages loaded counts as in progress; once all 40 are loaded,
			// booklet layout is produced only through the load-completed callback.
			bool IsBookletLoadInProgress = sourceDoc.PageCount < sourceDoc.TotalPageCount;
			if (settings.PageScaling != PageScalingMode.Booklet || IsBookletLoadInProgress)
			{
				layoutStrategyFactory.IsBookletLoadInProgress = IsBookletLoadInProgress;
				callback(new PageProcessorDocument(sourceDoc, layoutStrategyFactory.GetPageLayoutStrategy(sourceDoc), settings.IsPrintPageBorder, pageSetupModel.Watermark));
			}
			if (settings.PageScaling == PageScalingMode.Booklet)
			{
				void onLoadCompleted()
				{
					layoutStrategyFactory.IsBookletLoadInProgress = false;
					callback(new PageProcessorDocument(sourceDoc, layoutStrategyFactory.GetPageLayoutStrategy(sourceDoc), settings.IsPrintPageBorder, pageSetupModel.Watermark));
				};
				ViewerApi.OnLoadCompleted(reportModel, onLoadCompleted);
			}
		}
	}
}
