using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Win.Printing
{
	/// <summary>
	/// Printer extended class.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public static class WinPrinterExtensions
    {
		/// <summary>
		/// Gets the <see cref="IWinPrinter"/> instance printer.
		/// </summary>
		/// <param name="printer"></param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static IWinPrinter GetWinPrinter(this GrapeCity.ActiveReports.Printing.Printer printer)
		{
            // Exposes the printer's WinPrinter member so callers outside the printing namespace
            // can reach it.
            return printer.WinPrinter;
        }
    }

}
