/*
 * Holds a fixed list of paper sizes that does not depend on any installed printer. All sizes are
 * in millimetres. The base PrinterSettings calls PopulatePaperSizes the first time PaperSizes is
 * read and keeps the result. Each entry is built by Metric, which marks it as a standard,
 * non-custom metric size. PageSetupModel uses this class as its starting printer.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model.PageSetup;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	using PrinterSettings = GrapeCity.Viewer.Common.Model.PageSetup.PrinterSettings;

	internal sealed class VirtualPrinterSettings : PrinterSettings
	{
		public VirtualPrinterSettings() : base("Virtual")
		{
		}

		/// <summary>
		/// The base class calls this at most once, on the first read of PaperSizes, and keeps the
		/// result as a read-only list in this order. Several entries share dimensions, for example
		/// A4, A4Small and A4Transverse are all 210 by 297. They still count as distinct because
		/// PaperSize.Equals also compares names. Rotated entries swap width and height.
		/// </summary>
		protected override IEnumerable<PaperSize> PopulatePaperSizes()
		{
			return new[]
			{
				VirtualPrinterSettings.Metric("A2", 420f, 594f),
				VirtualPrinterSettings.Metric("A3", 297f, 420f),
				VirtualPrinterSettings.Metric("A3Extra", 322f, 445f),
				VirtualPrinterSettings.Metric("A3ExtraTransverse", 322f, 445f),
				VirtualPrinterSettings.Metric("A3Rotated", 420f, 297f),
				VirtualPrinterSettings.Metric("A3Transverse", 297f, 420f),
				VirtualPrinterSettings.Metric("A4", 210f, 297f),
				VirtualPrinterSettings.Metric("A4Extra", 236f, 322f),
				VirtualPrinterSettings.Metric("A4Plus", 210f, 330f),
				VirtualPrinterSettings.Metric("A4Rotated", 297f, 210f),
				VirtualPrinterSettings.Metric("A4Small", 210f, 297f),
				VirtualPrinterSettings.Metric("A4Transverse", 210f, 297f),
				VirtualPrinterSettings.Metric("A5", 148f, 210f),
				VirtualPrinterSettings.Metric("A5Extra", 174f, 235f),
				VirtualPrinterSettings.Metric("A5Rotated", 210f, 148f),
				VirtualPrinterSettings.Metric("A5Transverse", 148f, 210f),
				VirtualPrinterSettings.Metric("A6", 105f, 148f),
				VirtualPrinterSettings.Metric("A6Rotated", 148f, 105f),
				VirtualPrinterSettings.Metric("APlus", 227f, 356f),
				VirtualPrinterSettings.Metric("B4", 250f, 353f),
				VirtualPrinterSettings.Metric("B4Envelope", 250f, 353f),
				VirtualPrinterSettings.Metric("B4JisRotated", 364f, 257f),
				VirtualPrinterSettings.Metric("B5", 176f, 250f),
				VirtualPrinterSettings.Metric("B5Envelope", 176f, 250f),
				VirtualPrinterSettings.Metric("B5Extra", 201f, 276f),
				VirtualPrinterSettings.Metric("B5JisRotated", 257f, 182f),
				VirtualPrinterSettings.Metric("B5Transverse", 182f, 257f),
				VirtualPrinterSettings.Metric("B6Envelope", 176f, 125f),
				VirtualPrinterSettings.Metric("B6Jis", 128f, 182f),
				VirtualPrinterSettings.Metric("B6JisRotated", 182f, 128f),
				VirtualPrinterSettings.Metric("BPlus", 305f, 487f),
				VirtualPrinterSettings.Metric("C3Envelope", 324f, 458f),
				VirtualPrinterSettings.Metric("C4Envelope", 229f, 324f),
				VirtualPrinterSettings.Metric("C5Envelope", 162f, 229f),
				VirtualPrinterSettings.Metric("C65Envelope", 114f, 229f),
				VirtualPrinterSettings.Metric("C6Envelope", 114f, 162f)
			};
		}

		/// <summary>
		/// The width comes first and the height second. GetSizeIn later divides both by 25.4, so
		/// the A4 entry reads as about 8.27 by 11.69 inches.
		/// </summary>
		private static PaperSize Metric(string name, float widthMm, float heightMm)
		{
			return new PaperSize(name, false, PaperSizeUnit.Metric, new GrapeCity.Viewer.Common.Size(widthMm, heightMm));
		}

		/// <summary>
		/// Same text as the literal that the constructor passes to the base class.
		/// </summary>
		private const string VirtualPrinterName = "Virtual";
	}
}
