/*
 * Abstract paper-size source that Printer builds lazily as a virtual or real-printer
 * implementation, exposing the default, available and current paper sizes and dimensions.
 */
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Win.Internal
{
	using PrinterSettings = System.Drawing.Printing.PrinterSettings;

	internal abstract class PrinterBackend
	{
		public abstract PaperSize DefaultPaperSize { get; }
		
		public abstract PrinterSettings.PaperSizeCollection PaperSizes { get; }
		
		public abstract float PaperWidth { get; }
		
		public abstract float PaperHeight { get; }
		
		public abstract PaperSize PaperSize { get; set; }
		
		protected PaperSize _defaultPaperSize;
	}
}
