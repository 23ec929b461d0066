using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Win.Printing;
using System.Drawing.Printing;
using System.Linq;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Specifies settings for a printer.
	/// </summary>
	public sealed class PrinterSettings : IDisposable
	{
		private readonly bool _dispose;
		private Printer _printer;
		private readonly PrintOptions _printOptions;
		private PrintAbortedEventHandler _printAborted;
		private PrintProgressEventHandler _printProgress;
		private PrintingThreadErrorEventHandler _printingThreadError;

		/// <summary>
		/// Initializes a new instance of the <see cref="PrinterSettings"/> class.
		/// </summary>
		public PrinterSettings()
		{
			_printOptions = PrintOptions.CreateDefault();
			_dispose = true;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="PrinterSettings"/> class.
		/// </summary>
		/// <param name="report">The report to print.</param>
		/// <param name="reportName">The report name.</param>
		public PrinterSettings(Report report, string reportName = null) : this()
		{
			var pageSize = GetPaperSize(report);
			var printer = Printer;
			// Sizes up to Custom get a fixed form name; named sizes keep their enum name.
			if (pageSize.PaperSize <= PaperSizesProvider.PaperSizes.Custom)
				printer.PaperSize = new PaperSize("ARCustomForm",
					(int)Math.Ceiling(pageSize.Width.ToTwips() / 14.4),
					(int)Math.Ceiling(pageSize.Height.ToTwips() / 14.4));
			else
				printer.PaperSize = new PaperSize(
					pageSize.PaperSize.ToString(),
					(int)Math.Ceiling(pageSize.Width.ToTwips() / 14.4),
					(int)Math.Ceiling(pageSize.Height.ToTwips() / 14.4));
			// Orientation is taken from the first page or section only, while the size covers
			// every page.
			Printer.Landscape = GetFirstPageLandscapeState(report);
			if (!string.IsNullOrEmpty(reportName))
				Printer.DocumentName = reportName;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="PrinterSettings"/> class.
		/// </summary>
		/// <param name="printer">The printer.</param>
		/// <param name="printOptions">The print options.</param>
		public PrinterSettings(Printer printer, PrintOptions printOptions)
		{
			// A printer supplied by the caller is not disposed here; the caller owns it.
			_printer = printer;
			_printOptions = printOptions;
			_dispose = false;
		}

		/// <summary>
		/// Indicates whether the first page is landscape.
		/// </summary>
		/// <param name="report">The report.</param>
		/// <returns>true if landscape, false if portrait.</returns>
		internal static bool GetFirstPageLandscapeState(Report report)
		{
			bool landscape = report.PaperOrientation == PaperOrientation.Landscape;
			// A fixed-page body decides from its first page; otherwise the first report section
			// does; with neither, the report-level orientation stays.
			if (report.Body != null && report.Body.ReportItems.Count > 0 && report.Body.ReportItems[0] is FixedPage fixedPage)
			{
				var firstPage = fixedPage.Pages.FirstOrDefault();
				if (firstPage != null)
				{
					landscape = firstPage.PaperOrientation == PaperOrientation.Landscape;
				}
			}
			else
			{
				var firstSection = report.ReportSections.FirstOrDefault();
				if (firstSection != null)
					landscape = firstSection.Page.PaperOrientation == PaperOrientation.Landscape;
			}

			return landscape;
		}

		/// <summary>
		/// Gets the smallest paper size into which all pages fit.
		/// </summary>
		/// <param name="report">The report.</param>
		/// <returns>paper size</returns>
		internal static PaperSizesProvider.PaperDescriptor GetPaperSize(Report report)
		{
			var height = report.PageHeight.ToTwips();
			var width = report.PageWidth.ToTwips();
			// Sizes are kept in portrait form, so a landscape report has its width and height
			// swapped before comparison.
			if (report.PaperOrientation == PaperOrientation.Landscape)
			{
				var tmp = height;
				height = width;
				width = tmp;
			}

			if (report.Body != null && report.Body.ReportItems.Count > 0 && report.Body.ReportItems[0] is FixedPage fixedPage)
			{
				// The first page replaces the report defaults; each later page widens the maximum,
				// so the result fits every page, e.g. 12240x15840 and 15840x12240 (landscape,
				// swapped) give 12240x15840.
				for (int i = 0; i < fixedPage.Pages.Count; i++)
				{
					var item = fixedPage.Pages[i];
					if (i == 0)
					{
						width = item.Width.ToTwips();
						height = item.Height.ToTwips();
						if (item.PaperOrientation == PaperOrientation.Landscape)
						{
							var tmp = height;
							height = width;
							width = tmp;
						}
					}
					else
					{
						var w = item.Width.ToTwips();
						var h = item.Height.ToTwips();
						if (item.PaperOrientation == PaperOrientation.Landscape)
						{
							var tmp = h;
							h = w;
							w = tmp;
						}
						width = Math.Max(width, w);
						height = Math.Max(height, h);
					}
				}
			}
			else
			{
				// Same maximum over report sections when the body is not a fixed page.
				for (int i = 0; i < report.ReportSections.Count; i++)
				{
					var item = report.ReportSections[i];
					if (i == 0)
					{
						width = item.Page.PageWidth.ToTwips();
						height = item.Page.PageHeight.ToTwips();
						if (item.Page.PaperOrientation == PaperOrientation.Landscape)
						{
							var tmp = height;
							height = width;
							width = tmp;
						}
					}
					else
					{
						var w = item.Page.PageWidth.ToTwips();
						var h = item.Page.PageHeight.ToTwips();
						if (item.Page.PaperOrientation == PaperOrientation.Landscape)
						{
							var tmp = h;
							h = w;
							w = tmp;
						}
						width = Math.Max(width, w);
						height = Math.Max(height, h);
					}
				}
			}
			var size = PaperSizesProvider.GetAllSizes(Length.FromTwips(width), Length.FromTwips(height));
			var paperSize = size.FirstOrDefault();

			// When no named size matches, the measured size is returned tagged Maximum instead of
			// Custom.
			if (paperSize.PaperSize == PaperSizesProvider.PaperSizes.Custom)
				return new PaperSizesProvider.PaperDescriptor(PaperSizesProvider.PaperSizes.Maximum, Length.FromTwips(width), Length.FromTwips(height));
			return paperSize;
		}

		#region Events

		private void PrintProgressEventHandler(object sender, PrintProgressEventArgs e) => _printProgress?.Invoke(this, e);

		/// <summary>
		/// Forwarded with this instance as sender, so subscribers never see the inner Printer.
		/// </summary>
		private void PrintAbortedEventHandler(object sender, EventArgs e) => _printAborted?.Invoke(this, new EventArgs());

		private void PrintingThreadErrorHandler(Exception e) => _printingThreadError?.Invoke(this, new PrintingThreadErrorEventArgs(e));
		#endregion

		/// <summary>
		/// Gets or sets a value indicating whether to use custom print dialog box.
		/// </summary>
		public bool UseXpDialog { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether to use standard print dialog box.
		/// </summary>
		public bool UseStandardDialog { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to show print dialog.
		/// </summary>
		public bool ShowPrintDialog { get; set; } = true;
		/// <summary>
		/// Gets or sets a value indicating whether to show print progress dialog.
		/// </summary>
		public bool ShowPrintProgressDialog { get; set; } = true;
		/// <summary>
		/// Gets or sets a value indicating whether to use printing thread.
		/// </summary>
		public bool UsePrintingThread { get; set; } = true;

		/// <summary>
		/// Gets the printer.
		/// </summary>
		public Printer Printer => _printer ?? (_printer = new Printer(() => new ActiveReportPrintController(), PrintProgressEventHandler, PrintAbortedEventHandler, PrintingThreadErrorHandler));
		/// <summary>
		/// Gets the print options.
		/// </summary>
		public PrintOptions PrintOptions => _printOptions;

		/// <summary>
		/// Occurs after the printing has been aborted.
		/// </summary>
		public event PrintAbortedEventHandler PrintAborted
		{
			add
			{
				for(;;)
				{
					var original = _printAborted;
					var combined = (PrintAbortedEventHandler)Delegate.Combine(original, value);
					var prev = System.Threading.Interlocked.CompareExchange(ref _printAborted, combined, original);
					if (prev == original)
					{
						break;
					}
				}
			}
			remove
			{
				for(;;)
				{
					var original = _printAborted;
					var removed = (PrintAbortedEventHandler)Delegate.Remove(original, value);
					var prev = System.Threading.Interlocked.CompareExchange(ref _printAborted, removed, original);
					if (prev == original)
					{
						break;
					}
				}
			}
		}
		/// <summary>
		/// Occurs during printing process to report about its progress.
		/// </summary>
		public event PrintProgressEventHandler PrintProgress
		{
			add
			{
				for(;;)
				{
					var original = _printProgress;
					var combined = (PrintProgressEventHandler)Delegate.Combine(original, value);
					var prev = System.Threading.Interlocked.CompareExchange(ref _printProgress, combined, original);
					if (prev == original)
					{
						break;
					}
				}
			}
			remove
			{
				for(;;)
				{
					var original = _printProgress;
					var removed = (PrintProgressEventHandler)Delegate.Remove(original, value);
					var prev = System.Threading.Interlocked.CompareExchange(ref _printProgress, removed, original);
					if (prev == original)
					{
						break;
					}
				}
			}
		}
		/// <summary>
		/// Occurs when an error is thrown by printing thread.
		/// </summary>
		public event PrintingThreadErrorEventHandler PrintingThreadErrorEvent
		{
			add
			{
				for(;;)
				{
					var original = _printingThreadError;
					var combined = (PrintingThreadErrorEventHandler)Delegate.Combine(original, value);
					var prev = System.Threading.Interlocked.CompareExchange(ref _printingThreadError, combined, original);
					if (prev == original)
					{
						break;
					}
				}
			}
			remove
			{
				for(;;)
				{
					var original = _printingThreadError;
					var removed = (PrintingThreadErrorEventHandler)Delegate.Remove(original, value);
					var prev = System.Threading.Interlocked.CompareExchange(ref _printingThreadError, removed, original);
					if (prev == original)
					{
						break;
					}
				}
			}
		}
		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		public void Dispose()
		{
			// Only a printer this instance created is disposed.
			if (_dispose)
				_printer?.Dispose();
		}
	}
}
