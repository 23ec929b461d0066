using System.Drawing;

namespace GrapeCity.ActiveReports.Printing
{
	/// <summary>
	/// The settings of a printed page (written from its implementations: the Win Forms page
	/// settings wrapper and the printer's empty page settings).
	/// </summary>
	public interface IPageSettings
	{
		Rectangle Bounds { get; }

		bool Color { get; set; }

		float HardMarginX { get; }

		float HardMarginY { get; }

		bool Landscape { get; set; }

		Margins Margins { get; set; }

		PaperSize PaperSize { get; set; }

		RectangleF PrintableArea { get; }

		IPrinterSettings PrinterSettings { get; }

		PaperSource PaperSource { get; set; }
	}
}
