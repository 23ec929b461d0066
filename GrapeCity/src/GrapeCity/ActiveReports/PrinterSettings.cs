/*
 * Holds the settings for one print job: dialog flags, print options and a Printer that is created
 * on first use. The Printer's progress, abort and thread-error callbacks are re-raised as this
 * object's own events, with this object as sender. The report-based constructor sets the paper
 * size and orientation from the report's page definitions through the two static helpers. Dispose
 * releases the printer only when this object was built by the parameterless path, not when a
 * printer was passed in.
 */
using System;
using System.Drawing.Printing;
using System.Linq;
using GrapeCity.ActiveReports.Win.Printing;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Win.Internal;

namespace GrapeCity.ActiveReports
{
	using PaperSizesProvider = GrapeCity.ActiveReports.Rendering.Tools.PaperSizesProvider;
	using PaperSize = System.Drawing.Printing.PaperSize;
	using Printer = GrapeCity.ActiveReports.Win.Printing.Printer;

	public sealed class PrinterSettings : IDisposable
	{
		/// <summary>
		/// True only for the constructors that build their own printer, so Dispose never releases a
		/// printer it was given.
		/// </summary>
		private readonly bool _dispose;
		private Printer _printer;
		private readonly PrintOptions _printOptions;
		private PrintAbortedEventHandler _printAborted;
		private PrintProgressEventHandler _printProgress;
		private PrintingThreadErrorEventHandler _printingThreadErrorEvent;

		public bool ShowPrintDialog { get; set; } = true;

		public bool ShowPrintProgressDialog { get; set; } = true;

		public bool UsePrintingThread { get; set; } = true;

		public PrinterSettings()
		{
			this._printOptions = PrintOptions.CreateDefault();
			this._dispose = true;
		}

		public PrinterSettings(PageReportModel.Report report, string reportName = null) : this()
		{
			// Reading Printer below creates the printer on first access, so the paper size is set
			// on a new instance.
			var paping = GetPaperSize(report);
			// Twips divided by 14.4 gives hundredths of an inch, the unit PaperSize uses: 8.5 in
			// is 12240 twips, which gives 850. Math.Ceiling rounds fractions up so the paper is
			// never smaller than the page. Sizes that match no known name get the custom form
			// name.
			Printer.PaperSize = paping.paperSize > PaperSizesProvider.PaperSizes.Undefined ?
				new PaperSize(paping.paperSize.ToString(), (int)Math.Ceiling(paping.widthUsed.ToTwips() / 14.4), (int)Math.Ceiling(paping.heightUsed.ToTwips() / 14.4)) :
				new PaperSize("ARCustomForm", (int)Math.Ceiling(paping.widthUsed.ToTwips() / 14.4), (int)Math.Ceiling(paping.heightUsed.ToTwips() / 14.4));
			Printer.Landscape = GetFirstPageLandscapeState(report);
			if (!string.IsNullOrEmpty(reportName))
			{
				Printer.DocumentName = reportName;
			}
		}

		/// <summary>
		/// Starts from the report-level orientation. If the body's first item is a FixedPage, its
		/// first page decides; otherwise the first report section's page decides. When there are no
		/// pages or sections, the report-level value stands.
		/// </summary>
		internal static bool GetFirstPageLandscapeState(PageReportModel.Report report)
		{
			var landscape = report.PaperOrientation == PaperOrientation.Landscape;
			if (report.Body != null && report.Body.ReportItems.Count > 0 && report.Body.ReportItems[0] is PageReportModel.FixedPage fixedPage)
			{
				var fPage = fixedPage.Pages.FirstOrDefault();
				if (fPage != null)
				{
					landscape = fPage.PaperOrientation == PaperOrientation.Landscape;
				}
			}
			else
			{
				var section = report.ReportSections.FirstOrDefault();
				if (section != null)
					landscape = section.Page.PaperOrientation == PaperOrientation.Landscape;
			}
			return landscape;
		}

		/// <summary>
		/// Finds the smallest paper that holds every page. Each page's width and height are
		/// exchanged when it is landscape, then the largest width and largest height are kept.
		/// Example: portrait pages of 8.5x11 in and 8.27x11.69 in give 8.5x11.69 in. The result is
		/// looked up among the provider's known sizes.
		/// </summary>
		internal static (PaperSizesProvider.PaperSizes paperSize, Length widthUsed, Length heightUsed) GetPaperSize(PageReportModel.Report report)
		{
			var width = report.PageWidth.ToTwips();
			var height = report.PageHeight.ToTwips();

			if (report.PaperOrientation == PaperOrientation.Landscape)
			{
				var tmp = height;
				height = width;
				width = tmp;
			}
			if (report.Body != null && report.Body.ReportItems.Count > 0 && report.Body.ReportItems[0] is PageReportModel.FixedPage fixedPage)
			{
				for (int i = 0; i < fixedPage.Pages.Count; i++)
				{
					var fpPage = fixedPage.Pages[i];
					// The first page replaces the report-level values instead of being compared
					// with them, so report defaults do not enlarge the result.
					if (i == 0)
					{
						width = fpPage.Width.ToTwips();
						height = fpPage.Height.ToTwips();
						if (fpPage.PaperOrientation == PaperOrientation.Landscape)
						{
							var tmp = height;
							height = width;
							width = tmp;
						}
					}
					else
					{
						var widthNext = fpPage.Width.ToTwips();
						var heightNext = fpPage.Height.ToTwips();
						if (fpPage.PaperOrientation == PaperOrientation.Landscape)
						{
							var tmp = heightNext;
							heightNext = widthNext;
							widthNext = tmp;
						}
						width = Math.Max(width, widthNext);
						height = Math.Max(height, heightNext);

					}
				}
			}
			else
			{
				// Same rule as the fixed-page branch, applied to sections; with no sections, the
				// report-level size is used.
				for (int i = 0; i < report.ReportSections.Count; i++)
				{
					var section = report.ReportSections[i];
					if (i == 0)
					{
						width = section.Page.PageWidth.ToTwips();
						height = section.Page.PageHeight.ToTwips();
						if (section.Page.PaperOrientation == PaperOrientation.Landscape)
						{
							var tmp = height;
							height = width;
							width = tmp;
						}
					}
					else
					{
						var widthNext = section.Page.PageWidth.ToTwips();
						var heightNext = section.Page.PageHeight.ToTwips();
						if (section.Page.PaperOrientation == PaperOrientation.Landscape)
						{
							var tmp = heightNext;
							heightNext = widthNext;
							widthNext = tmp;
						}
						width = Math.Max(width, widthNext);
						height = Math.Max(height, heightNext);

					}
				}
			}

			var twidth = Length.FromTwips(width, Length.Unit.Inches);
			var theight = Length.FromTwips(height, Length.Unit.Inches);

			// FirstOrDefault gives an all-default entry when the provider finds no size for these
			// dimensions.
			var paper = PaperSizesProvider.GetAllSizes(twidth, theight)
				.FirstOrDefault();
			// An all-default entry means no match, so the computed dimensions are returned under
			// Custom.
			if ((paper.PaperSize == PaperSizesProvider.PaperSizes.Undefined && paper.Width == default && paper.Height == default))
			{
				return (PaperSizesProvider.PaperSizes.Custom, twidth, theight);
			}
			return (paper.PaperSize, paper.Width, paper.Height);
		}

		/// <summary>
		/// The printer and options here belong to the caller, and Dispose leaves the printer open.
		/// </summary>
		public PrinterSettings(Printer printer, PrintOptions printOptions)
		{
			_printer = printer;
			_printOptions = printOptions;
			_dispose = false;
		}

		public void Dispose()
		{
			if (_dispose)
			{
				_printer?.Dispose();
			}
		}

		/// <summary>
		/// Built at most once. Each print gets a new ActiveReportPrintController from the factory,
		/// and the three handlers below pass printer events on to this object's subscribers.
		/// </summary>
		public Printer Printer
		{
			get
			{
				if (_printer != null)
				{
					return _printer;
				}

				_printer = new Printer(() => new ActiveReportPrintController(), PrintProgressEventHandler, PrintAbortedEventHandler, PrintingThreadErrorHandler);

				return _printer;
			}
		}

		private void PrintProgressEventHandler(object sender, PrintProgressEventArgs e)
		{
			_printProgress?.Invoke(this, e);
		}

		private void PrintAbortedEventHandler(object sender, EventArgs e)
		{
			// Raises a new EventArgs with this object as sender, so subscribers never see the
			// printer's own arguments.
			_printAborted?.Invoke(this, new EventArgs());
		}

		private void PrintingThreadErrorHandler(Exception e)
		{
			_printingThreadErrorEvent?.Invoke(this, new PrintingThreadErrorEventArgs(e));
		}

		public PrintOptions PrintOptions => _printOptions;

		public event PrintAbortedEventHandler PrintAborted
		{
			add => _printAborted += value;
			remove => _printAborted -= value;
		}

		public event PrintProgressEventHandler PrintProgress
		{
			add => _printProgress += value;
			remove => _printProgress -= value;
		}

		public event PrintingThreadErrorEventHandler PrintingThreadErrorEvent
		{
			add => _printingThreadErrorEvent += value;
			remove => _printingThreadErrorEvent -= value;
		}

		public bool UseStandardDialog { get; set; }

		public bool UseXpDialog { get; set; }
	}
}
