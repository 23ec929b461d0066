/*
 * Supplies paper sizes without a real printer. The list comes from PaperSizesProvider, converted
 * to hundredths of an inch, followed by a custom 12 by 11 inch form. It is kept in a static field
 * shared by all instances. The default is the first entry. The current size belongs to each
 * instance and starts as Letter.
 */
using System.Drawing.Printing;
using System.Linq;
using GrapeCity.ActiveReports.Win.Printing;
using PaperSizesProvider = GrapeCity.ActiveReports.Printing.PaperSizesProvider;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal class VirtualPaperSizeProvider : PaperSizeProviderBase
	{
		public override PaperSize DefaultPaperSize
		{
			get
			{
				// Reading PaperSizes here builds the shared list if it does not exist yet.
				if (_defaultPaperSize == null)
					_defaultPaperSize = PaperSizes[0];
				return _defaultPaperSize;
			}
		}

		public override PrinterSettings.PaperSizeCollection PaperSizes
		{
			get
			{
				// Built once and then reused by every instance.
				if (_virtualPaperSizes == null)
					_virtualPaperSizes = new PrinterSettings.PaperSizeCollection(GetVirtualPaperSizes());
				return _virtualPaperSizes;
			}
		}

		/// <summary>
		/// Hundredths of an inch to inches: 850 gives 8.5.
		/// </summary>
		public override float PaperWidth => _virtualPaperSize.Width / 100f;

		public override float PaperHeight => _virtualPaperSize.Height / 100f;

		/// <summary>
		/// The setter stores the value as given; DefaultPaperSize and the shared list are not
		/// affected.
		/// </summary>
		public override PaperSize PaperSize { get => _virtualPaperSize; set => _virtualPaperSize = value; }

		private PaperSize _virtualPaperSize = new DDPaperSize(PaperKind.Letter, "Letter", 850, 1100);

		private static PaperSize[] GetVirtualPaperSizes()
		{
			// Inches times 100, truncated by the int cast: 8.27 inches becomes 827. The appended
			// ARCustomForm measures 1200 by 1100, that is 12 by 11 inches.
			return PaperSizesProvider.GetPaperSizes().Select(d => new DDPaperSize(d.PaperKind.ToGdi(), d.PaperName, (int)(d.Width.ToInches() * 100), (int)(d.Height.ToInches() * 100)))
													 .Concat(new[] { new DDPaperSize(PaperKind.Custom, "ARCustomForm", 1200, 1100) }).ToArray();
		}

		private static PrinterSettings.PaperSizeCollection _virtualPaperSizes;
	}
}
