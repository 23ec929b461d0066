/*
 * Abstract base for printer back ends, exposing the available paper sizes, the current and default
 * paper size, and the page width and height, plus a protected field where derived classes can keep
 * a default paper size.
 */
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal abstract class PrinterImplementation
	{
		#region Analogous to underlying Printer props and methods

		protected PaperSize _defaultPaperSize;
		public abstract PaperSize DefaultPaperSize { get; }
		#endregion

		#region Printer specific ones

		public abstract PrinterSettings.PaperSizeCollection PaperSizes { get; }
		public abstract float PaperWidth { get; }
		public abstract float PaperHeight { get; }
		public abstract PaperSize PaperSize { get; set; }
		#endregion
	}
}
