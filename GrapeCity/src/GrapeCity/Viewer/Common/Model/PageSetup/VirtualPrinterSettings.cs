/*
 * Describes a printer known only by a fixed name, whose paper list is a fixed table of metric
 * sizes; the base constructor receives the name constant, and the sizes come from the
 * PopulatePaperSizes override.
 */
using System.Collections.Generic;

namespace GrapeCity.Viewer.Common.Model.PageSetup
{
	/// <summary>
	/// Represents virtual printer with extended paper sizes list.
	/// </summary>
	internal sealed class VirtualPrinterSettings : PrinterSettings
	{
		#region Constructors

		/// <summary>
		/// Initializes instance of <see cref="VirtualPrinterSettings"/> class.
		/// </summary>
		public VirtualPrinterSettings()
			: base(VirtualPrinterName)
		{
		}

		#endregion

		#region Implementation of PrinterSettingsBase

		/// <summary>
		/// Returns results of initial filling of <see cref="PaperSize"/> collection.
		/// </summary>
		/// <returns>Result of initial filling of <see cref="PaperSize"/> collection.</returns>
		protected override IEnumerable<PaperSize> PopulatePaperSizes()
		{
			// Each entry is width then height in millimetres. Rotated entries swap the pair of
			// their base size, so A4 is 210 x 297 and A4Rotated is 297 x 210. Several Small,
			// Transverse and Envelope entries repeat the dimensions of another entry under a
			// different name, so only the names tell those entries apart.
			return new[]
						   {
							   Metric("A2", 420, 594),
							   Metric("A3", 297, 420),
							   Metric("A3Extra", 322, 445),
							   Metric("A3ExtraTransverse", 322, 445),
							   Metric("A3Rotated", 420, 297),
							   Metric("A3Transverse", 297, 420),
							   Metric("A4", 210, 297),
							   Metric("A4Extra", 236, 322),
							   Metric("A4Plus", 210, 330),
							   Metric("A4Rotated", 297, 210),
							   Metric("A4Small", 210, 297),
							   Metric("A4Transverse", 210, 297),
							   Metric("A5", 148, 210),
							   Metric("A5Extra", 174, 235),
							   Metric("A5Rotated", 210, 148),
							   Metric("A5Transverse", 148, 210),
							   Metric("A6", 105, 148),
							   Metric("A6Rotated", 148, 105),
							   Metric("APlus", 227, 356),
							   Metric("B4", 250, 353),
							   Metric("B4Envelope", 250, 353),
							   Metric("B4JisRotated", 364, 257),
							   Metric("B5", 176, 250),
							   Metric("B5Envelope", 176, 250),
							   Metric("B5Extra", 201, 276),
							   Metric("B5JisRotated", 257, 182),
							   Metric("B5Transverse", 182, 257),
							   Metric("B6Envelope", 176, 125),
							   Metric("B6Jis", 128, 182),
							   Metric("B6JisRotated", 182, 128),
							   Metric("BPlus", 305, 487),
							   Metric("C3Envelope", 324, 458),
							   Metric("C4Envelope", 229, 324),
							   Metric("C5Envelope", 162, 229),
							   Metric("C65Envelope", 114, 229),
							   Metric("C6Envelope", 114, 162),
						   };
		}

		private static PaperSize Metric(string name, float widthMm, float heightMm)
		{
			// Every table entry passes through here, so all of them share PaperSizeUnit.Metric and
			// the same false flag; the millimetre values go to Size unchanged.
			return new PaperSize(name, false, PaperSizeUnit.Metric, new Size(widthMm, heightMm));
		}

		#endregion

		/// <summary>
		/// Name handed to the base constructor; as a constant it is fixed at compile time and is
		/// the same for every instance.
		/// </summary>
		private const string VirtualPrinterName = "Virtual";
	}
}
