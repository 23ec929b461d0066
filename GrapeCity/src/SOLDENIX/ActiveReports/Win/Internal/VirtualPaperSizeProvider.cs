/*
 * Supplies paper sizes without reading any printer. A static list built once by
 * GetVirtualPaperSizes serves as PaperSizes for every instance, and DefaultPaperSize is its first
 * entry. Each instance also keeps its own current size, which the PaperSize setter replaces at any
 * time and PaperWidth and PaperHeight read directly. Unlike PrintDocumentPaperSizeProvider,
 * nothing here checks validity or caches inches, so no dirty flags exist and there is no required
 * call order. A size set just now is reflected by the very next width or height read.
 */
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Win.Internal
{
	using PrinterSettings = System.Drawing.Printing.PrinterSettings;

	/// <summary>
	/// Supplies a fixed list of standard paper sizes so the designer can lay out pages when no
	/// printer can be queried. Sizes are in hundredths of an inch, as System.Drawing.Printing uses,
	/// so Letter is 850 by 1100.
	/// </summary>
	internal class VirtualPaperSizeProvider : PrinterBackend
	{
		/// <summary>
		/// The first entry of the list is the default, which is Letter; moving another size to the
		/// front changes the default for every instance.
		/// </summary>
		public override PaperSize DefaultPaperSize => _defaultPaperSize ?? (_defaultPaperSize = PaperSizes[0]);
		/// <summary>
		/// The collection is held in a static field, so it is built once and shared by all
		/// instances. The lazy check is not locked, so two threads arriving together may each build
		/// a copy, and the last assignment wins.
		/// </summary>
		public override PrinterSettings.PaperSizeCollection PaperSizes => _virtualPaperSizes ?? (_virtualPaperSizes = new PrinterSettings.PaperSizeCollection(GetVirtualPaperSizes()));

		/// <summary>
		/// The stored size is in hundredths of an inch and this returns inches: 850 / 100 gives
		/// 8.5.
		/// </summary>
		public override float PaperWidth => _virtualPaperSize.Width / 100F;

		/// <summary>
		/// This uses the same rule as PaperWidth: 1100 hundredths become 11 inches, and a C, D or E
		/// sheet gives 0. The value is computed from the stored size on every read, so it always
		/// matches the last value given to the PaperSize setter. If that setter was given null,
		/// this read and the PaperWidth read throw a NullReferenceException, because both
		/// dereference the stored object without checking.
		/// </summary>
		public override float PaperHeight => _virtualPaperSize.Height / 100F;

		/// <summary>
		/// Only this instance's current size is stored here. Setting it never adds the value to
		/// PaperSizes, and it does not change DefaultPaperSize.
		/// </summary>
		public override PaperSize PaperSize
		{
			// The getter has no side effects and never consults PaperSizes or DefaultPaperSize.
			// Before any set, it yields the Letter object created by the field initializer.
			get
			{
				// The stored reference itself is returned, not a copy. A caller that changes the
				// returned object's width or height therefore changes what this instance reports.
				// If the object came from PaperSizes, that change is also seen by every other
				// instance using the shared list.
				return _virtualPaperSize;
			}

			// The setter checks nothing. Null, a size of any kind, and zero dimensions are all
			// accepted. A later read of PaperWidth or PaperHeight then gives 0 for zero dimensions
			// and throws for null.
			set
			{
				// Only the reference is kept. Assigning an entry taken from PaperSizes makes this
				// instance point at an object in the static list, which all instances share.
				_virtualPaperSize = value;
			}
		}

		/// <summary>
		/// Each instance starts on Letter, 8.5 by 11 inches, so PaperWidth and PaperHeight have a
		/// value before any size is set.
		/// </summary>
		private PaperSize _virtualPaperSize = new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(PaperKind.Letter, "Letter", 850, 1100);

		/// <summary>
		/// This field is null until the first PaperSizes read on any instance. After that it holds
		/// the one collection that every instance of this class returns. The field is static and is
		/// never cleared here, so the list and its display names stay fixed for the rest of the
		/// process once built. Changes made to the collection through any instance are seen by all
		/// the others.
		/// </summary>
		private static PrinterSettings.PaperSizeCollection _virtualPaperSizes;

		/// <summary>
		/// Entries are built in PaperKind order, ending with a Custom entry. Sizes are hundredths
		/// of an inch in width, height order: A4 at 827 by 1169 is 8.27 by 11.69 inches. Rotated
		/// kinds swap the two numbers. The C, D and E sheets are listed with zero width and height,
		/// so any code that divides by these sizes must handle zero.
		/// </summary>
		private static PaperSize[] GetVirtualPaperSizes()
		{
			// Each call builds a new array of new DDPaperSize objects, but this method is called
			// only from the PaperSizes getter, so normally it runs once. The display names of all
			// entries except the last are read from PrintingResources at build time, and the
			// static cache then keeps those strings. The final Custom entry takes its name from a
			// literal string instead, and its size is 1200 by 1100, the same numbers as
			// Standard12x11 just before it. Several entries repeat another entry's numbers:
			// LetterTransverse matches Letter, A4Transverse matches A4, and IsoB4 matches
			// B4Envelope. A lookup by size alone therefore does not identify a single entry.
			// Matching on PaperKind is needed to tell such entries apart.
			return new PaperSize[]
			{
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Letter,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Letter,
					850,
					1100),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.LetterSmall,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.LetterSmall,
					850,
					1100),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Tabloid,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Tabloid,
					1100,
					1700),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Ledger,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Ledger,
					1700,
					1100),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Legal,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Legal,
					850,
					1400),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Statement,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Statement,
					550,
					850),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Executive,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Executive,
					725,
					1050),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.A3,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.A3,
					1169,
					1654),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.A4,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.A4,
					827,
					1169),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.A4Small,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.A4Small,
					827,
					1169),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.A5,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.A5,
					583,
					827),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.B4,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.B4,
					1012,
					1433),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.B5,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.B5,
					717,
					1012),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Folio,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Folio,
					850,
					1300),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Quarto,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Quarto,
					846,
					1083),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Standard10x14,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Standard10x14,
					1000,
					1400),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Standard11x17,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Standard11x17,
					1100,
					1700),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Note,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Note,
					850,
					1100),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Number9Envelope,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Number9Envelope,
					388,
					888),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Number10Envelope,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Number10Envelope,
					413,
					950),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Number11Envelope,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Number11Envelope,
					450,
					1038),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Number12Envelope,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Number12Envelope,
					475,
					1100),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Number14Envelope,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Number14Envelope,
					500,
					1150),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.CSheet,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.CSheet,
					0,
					0),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.DSheet,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.DSheet,
					0,
					0),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.ESheet,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.ESheet,
					0,
					0),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.DLEnvelope,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.DLEnvelope,
					433,
					866),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.C5Envelope,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.C5Envelope,
					638,
					902),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.C3Envelope,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.C3Envelope,
					1276,
					1803),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.C4Envelope,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.C4Envelope,
					902,
					1276),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.C6Envelope,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Envelope6,
					449,
					638),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.C65Envelope,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Envelope65,
					449,
					902),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.B4Envelope,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.B4Envelope,
					984,
					1390),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.B5Envelope,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.B5Envelope,
					693,
					984),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.B6Envelope,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.B6Envelope,
					693,
					492),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.ItalyEnvelope,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.ItalyEnvelope,
					433,
					906),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.MonarchEnvelope,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.MonarchEnvelope,
					388,
					750),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.PersonalEnvelope,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.PersonalEnvelope,
					362,
					650),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.USStandardFanfold,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.USStandardFanfold,
					1487,
					1100),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.GermanStandardFanfold,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.GermanStandardFanfold,
					850,
					1200),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.GermanLegalFanfold,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.GermanLegalFanfold,
					850,
					1300),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.IsoB4,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.IsoB4,
					984,
					1390),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.JapanesePostcard,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.JapanesePostcard,
					394,
					583),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.JapanesePostcardRotated,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.JapanesePostcardRotated,
					583,
					394),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Standard9x11,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Standard9x11,
					900,
					1100),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Standard10x11,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Standard10x11,
					1000,
					1100),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Standard15x11,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Standard15x11,
					1500,
					1100),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.InviteEnvelope,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.InviteEnvelope,
					866,
					866),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.LetterExtra,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.LetterExtra,
					950,
					1200),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.LegalExtra,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.LegalExtra,
					950,
					1500),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.TabloidExtra,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.TabloidExtra,
					1169,
					1800),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.A4Extra,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.A4Extra,
					927,
					1269),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.LetterTransverse,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.LetterTransverse,
					850,
					1100),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.A4Transverse,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.A4Transverse,
					827,
					1169),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.LetterExtraTransverse,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.LetterExtraTransverse,
					950,
					1200),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.APlus,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.APlus,
					893,
					1401),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.BPlus,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.BPlus,
					1200,
					1917),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.LetterPlus,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.LetterPlus,
					850,
					1269),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.A4Plus,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.A4Plus,
					826,
					1300),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.A5Transverse,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.A5Transverse,
					583,
					827),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.B5Transverse,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.B5Transverse,
					717,
					1012),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.A3Extra,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.A3Extra,
					1269,
					1753),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.A3Rotated,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.A3Rotated,
					1654,
					1169),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.A5Extra,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.A5Extra,
					683,
					926),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.B5Extra,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.B5Extra,
					793,
					1085),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.A2,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.A2,
					1653,
					2339),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.A3Transverse,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.A3Transverse,
					1169,
					1654),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.A3ExtraTransverse,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.A3ExtraTransverse,
					1269,
					1753),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.A6,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.A6,
					413,
					582),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.A6Rotated,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.A6Rotated,
					582,
					413),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.A5Rotated,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.A5Rotated,
					827,
					583),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.B4JisRotated,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.B4JisRotated,
					1433,
					1012),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.B5JisRotated,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.B5JisRotated,
					1012,
					717),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.B6Jis,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.B6Jis,
					504,
					717),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.B6JisRotated,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.B6JisRotated,
					717,
					504),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Standard12x11,
					GrapeCity.ActiveReports.Win.Printing.PrintingResources.Standard12x11,
					1200,
					1100),
				new GrapeCity.ActiveReports.Win.Printing.DDPaperSize(
					PaperKind.Custom,
					"ARCustomForm",
					1200,
					1100),
			};
		}
	}
}
