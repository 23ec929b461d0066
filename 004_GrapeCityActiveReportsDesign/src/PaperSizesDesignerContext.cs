/*
 * Builds the designer's paper-size lists and picks a default paper size. A catalog of descriptors,
 * in hundredths of an inch, is read from DesignerPaperSizeProvider on first use and kept. Each
 * call copies it and turns it into DesignPaperSize objects in the designer's unit, in inches or in
 * global units, optionally with a Custom 8.5 x 11 in entry added first or last. The default size
 * comes from the printer's default page settings, matched to the catalog by paper kind, and is
 * created once under a lock. Lists for a named printer come from PrinterPaperSizeProvider and are
 * cached by printer name, ignoring case.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools.DesignerPaperSizeProvider;
using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Document;
using LengthUnit = GrapeCity.ActiveReports.PageReportModel.Length.Unit;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Contains the application's shared utility functions and global variables used for paper sizes.
	/// </summary>
	static class PaperSizesDesignerContext
	{
		/// <summary>
		/// The string that will be used as Description of printer default paper size.
		/// </summary>
		public static readonly string PrinterDefaultString = CommonResources.PRINTERDEFAULT;

		/// <summary>
		/// The string that will be used as Description of custom paper size.
		/// </summary>
		public static readonly string CustomPaperString = CommonResources.CustomPageSize;

		/// <summary>
		/// Holds the default paper size once DefaultPaperSize has resolved it; stays null until the
		/// first read.
		/// </summary>
		private static DesignPaperSize _paperSize;

		/// <summary>
		/// Lock object that guards the one-time creation of _paperSize.
		/// </summary>
		private static object _mutex = new object();

		/// <summary>
		///  Gets the default paper size assigned to the printer for the report, Letter A (8.5 x 11inches) by default.
		/// </summary>
		public static DesignPaperSize DefaultPaperSize
		{
			get
			{
				// Once the value is set, reads skip the lock; the second check inside the lock
				// stops two threads that both saw null from each resolving it.
				if (_paperSize != null)
					return _paperSize;

				lock (_mutex)
				{
					if (_paperSize != null)
						return _paperSize;

					IPageSettings printerSettings = null;
					// A temporary report and document exist only to reach the printer's default
					// page settings, and both are disposed before the size is resolved.
					using (var report = new PageReport())
					using (var doc = new PageDocument(report))
					{
						// If the printer can't be read, printerSettings stays null and
						// GetPaperSize falls back to the 850 x 1100 printer default entry.
						try
						{
							printerSettings = doc.Printer.DefaultPageSettings;
						}
						catch
						{
							// ignored
						}
					}

					_paperSize = GetPaperSize(printerSettings);
				}

				return _paperSize;
			}
		}

		private static DesignPaperSize GetPaperSize(IPageSettings printerSettings)
		{
			DesignPaperSize result = null;

			// Standard kinds are looked up in the catalog by kind. Custom is skipped because its
			// kind says nothing about size, so it goes to the descriptor path, which keeps the
			// printer's own width and height.
			if (printerSettings?.PaperSize != null && !(printerSettings?.PaperSize.Kind == PaperKind.Custom))
				result = PaperSizes.FirstOrDefault(x => x.PaperKind == printerSettings.PaperSize.Kind);

			if (result != null)
				return result;

			DesignPaperSizeDescriptor descriptor;

			// Reached with no settings, with a Custom kind, or with a kind missing from the
			// catalog.
			descriptor = GetDefaultPaperSize(printerSettings);

			LengthUnit unit = GetCurrentLengthUnit();
			return new DesignPaperSize(ToInfo(descriptor), unit, descriptor.PaperKind);
		}

		/// <summary>
		/// Gets the default paper size in the system.
		/// </summary>
		/// <param name="printerDefaultPageSettings">Printer default page settings.</param>
		/// <returns>The default paper size in the system.</returns>
		internal static DesignPaperSizeDescriptor GetDefaultPaperSize(IPageSettings printerDefaultPageSettings)
		{
			// With no printer settings the result is the 8.5 x 11 in entry named as the printer
			// default.
			if (printerDefaultPageSettings == null)
				return CreateDefaultPaperSize();

			try
			{
				// The kind comes from RawKind, so a driver-specific kind number is passed through
				// as a number; any exception while reading the printer's size drops to the catalog
				// fallback below.
				return new DesignPaperSizeDescriptor(
				  printerDefaultPageSettings.PaperSize.PaperName,
				  printerDefaultPageSettings.PaperSize.Width,
				  printerDefaultPageSettings.PaperSize.Height,
				  (PaperKind)printerDefaultPageSettings.PaperSize.RawKind);
			}
			catch (Exception)
			{
			}

			// Fallback is a new descriptor with the first catalog entry's values, or the 8.5 x 11
			// in printer default when the catalog is empty.
			DesignPaperSizeDescriptor defaultPaperSize = GetPaperSizes(false).FirstOrDefault();
			if (defaultPaperSize == null)
			{
				return CreateDefaultPaperSize();
			}

			return new DesignPaperSizeDescriptor(defaultPaperSize.PaperName, defaultPaperSize.Width, defaultPaperSize.Height, defaultPaperSize.PaperKind);
		}

		private static DesignPaperSizeDescriptor CreateDefaultPaperSize()
		{
			// 850 and 1100 are hundredths of an inch, so 8.5 x 11 in, labelled as the printer
			// default and given kind Custom.
			return new DesignPaperSizeDescriptor(PrinterDefaultString, new decimal(850), new decimal(1100), PaperKind.Custom);
		}

		/// <summary>
		/// Gets the predefined size assigned to the printer for the report.
		/// </summary>
		/// <param name="paperKindCustomProperty">Custom property with the paper kind.</param>
		/// <returns>The predefined size assigned to the printer for the report.</returns>
		internal static DesignPaperSize GetPredefinedPaperSize(CustomPropertyDefinition paperKindCustomProperty)
		{
			// DesignerPaperSizeProvider in designer provider has no paper sizes for translation of standard paper size names to their localized analogue.
			// Therefore we have no paper name in paperKindCustomProperty.Value, but must search the paper size in our predefined sizes.
			if (!Enum.TryParse(paperKindCustomProperty?.Value, out PaperKind paperKind))
				return null;
			// The search includes the Custom entry, so a value of "Custom" resolves to the 850 x
			// 1100 custom descriptor; a null or unparsable value has already returned null.
			DesignPaperSizeDescriptor paperSizeDescriptor = GetPaperSizes(true).FirstOrDefault(x => x.PaperKind == paperKind);
			if (paperSizeDescriptor == null)
				return null;

			LengthUnit unit = GetCurrentLengthUnit();
			return new DesignPaperSize(ToInfo(paperSizeDescriptor), unit, paperKind);
		}

		public static DesignPaperSize GetPaperSize(Length width, Length height)
		{
			// Names are ignored by passing an empty name, so the first catalog size whose
			// dimensions match at its comparison precision wins; otherwise a Custom size is made
			// with the given width and height.
			var paperSize = PaperSizes.FirstOrDefault(ps => PaperSizeComparer.CompareSizes(string.Empty, ps, width, height));
			if (paperSize == null)
				paperSize = new DesignPaperSize(PaperSizeNameResolver.ResolvePaperName(PaperKind.Custom), width, height, PaperKind.Custom);
			return paperSize;
		}

		/// <summary>
		/// The printer's descriptors are in hundredths of an inch, as the paper size catalog's; DesignPaperSize is made from the latter.
		/// </summary>
		private static Win.Internal.PaperSizeInfo ToInfo(DesignPaperSizeDescriptor descriptor) =>
			new Win.Internal.PaperSizeInfo(descriptor.PaperName, descriptor.Width, descriptor.Height, descriptor.PaperKind);

		private static LengthUnit GetCurrentLengthUnit()
		{
			// Uses the designer culture service's unit when one is registered, otherwise
			// DefaultLengthUnit.
			DesignerCultureService culture = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;

			if (culture == null)
				return DefaultLengthUnit;

			return culture.DefaultLengthUnit;
		}

		/// <summary>
		/// The default report <see cref="LengthUnit"/>.
		/// </summary>
		public static LengthUnit DefaultLengthUnit = LengthUnit.Inches;

		/// <summary>
		/// Sets custom size of page width.
		/// </summary>
		public static decimal CustomWidth = new decimal(850);

		/// <summary>
		/// Sets custom size of page height.
		/// </summary>
		public static decimal CustomHeight = new decimal(1100);

		/// <summary>
		///  Gets a list of the paper sizes available for the active report.
		/// </summary>
		public static List<DesignPaperSize> PaperSizes
		{
			get
			{
				var unit = GetCurrentLengthUnit();
				// Each read builds a new list from the cached descriptors, so a change of designer
				// unit shows on the next read and callers may change the list.
				return GetPaperSizes(false).Select(ps => new DesignPaperSize(ToInfo(ps), unit, ps.PaperKind)).ToList();
			}
		}

		private static List<DesignPaperSizeDescriptor> _paperSizeDescriptors;

		public static List<DesignPaperSizeDescriptor> GetPaperSizes(bool addCustom, bool onlyOne = false)
		{
			// The catalog is fetched and converted on the first call only; later calls reuse it.
			if (_paperSizeDescriptors == null)
			{
				var sizeProvider = new DesignerPaperSizeProvider();
				_paperSizeDescriptors = PaperDescriptorConverter.ConvertToPaperSizes(sizeProvider.GetPaperSizes());
			}

			// A copy is returned so that callers inserting entries, as GetStandardPaperSizes does,
			// leave the cached catalog unchanged.
			var result = new List<DesignPaperSizeDescriptor>(_paperSizeDescriptors);

			// onlyOne suppresses the Custom entry even when addCustom is true.
			if (addCustom && !onlyOne)
				result.Add(GetCustomDescriptor());

			return result;
		}

		internal static DesignPaperSizeDescriptor GetCustomDescriptor()
		{
			return new DesignPaperSizeDescriptor(CustomPaperString, CustomWidth, CustomHeight, PaperKind.Custom);
		}

		/// <summary>
		/// The paper sizes of a printer for the section report's printer settings sheet: the printer default entry
		/// first when <paramref name="addDefault"/> (the sheet's index 0 stands for it), then the printer's sizes, then
		/// a custom size when <paramref name="addCustom"/>.
		/// </summary>
		public static List<System.Drawing.Printing.PaperSize> GetPaperSizes(GrapeCity.ActiveReports.Win.Printing.Printer printer, bool addDefault, bool addCustom)
		{
			var result = new List<System.Drawing.Printing.PaperSize>();
			System.Drawing.Printing.PaperSize defaultSize = null;
			try
			{
				// The default size is read before the sizes are listed, so an
				// InvalidPrinterException thrown while listing still keeps the default; only that
				// exception type is caught.
				defaultSize = printer.DefaultPageSettings.PaperSize;
				foreach (System.Drawing.Printing.PaperSize size in printer.PrinterSettings.PaperSizes)
					result.Add(size);
			}
			catch (System.Drawing.Printing.InvalidPrinterException)
			{
			}
			// Without a readable default the entry becomes 850 x 1100 with RawKind Letter; it
			// always goes at index 0.
			if (addDefault)
				result.Insert(0, new System.Drawing.Printing.PaperSize(PrinterDefaultString, defaultSize?.Width ?? (int)CustomWidth, defaultSize?.Height ?? (int)CustomHeight) { RawKind = (int)(defaultSize?.Kind ?? System.Drawing.Printing.PaperKind.Letter) });
			// Uses the current values of CustomWidth and CustomHeight, cut to int.
			if (addCustom)
				result.Add(new System.Drawing.Printing.PaperSize(CustomPaperString, (int)CustomWidth, (int)CustomHeight));
			return result;
		}

		#region Printer paper sizes

		/// <summary>
		/// Keys ignore case, so two spellings of one printer name share one entry; entries are
		/// never removed in this class.
		/// </summary>
		private static readonly Dictionary<string, List<DesignPaperSizeDescriptor>> _printerPaperSizesCache = new Dictionary<string, List<DesignPaperSizeDescriptor>>(StringComparer.OrdinalIgnoreCase);

		public static string GetDefaultPrinter()
		{
			return PrinterPaperSizeProvider.GetDefaultPrinter();
		}

		public static bool IsDefaultPrinterExists
		{
			get
			{
				// True only when a default printer name is returned and at least one printer is
				// installed; a null list makes the comparison false.
				return !string.IsNullOrEmpty(GetDefaultPrinter()) && PrinterPaperSizeProvider.GetInstalledPrinters()?.Count > 0;
			}
		}

		public static string[] GetInstalledPrinters()
		{
			var printers = PrinterPaperSizeProvider.GetInstalledPrinters();
			if (printers == null || printers.Count == 0)
				return Array.Empty<string>();

			var defaultPrinter = GetDefaultPrinter();
			// The default printer is left out by a case-insensitive match, and the rest are sorted
			// ignoring case.
			return printers
				.Where(p => !string.Equals(p, defaultPrinter, StringComparison.OrdinalIgnoreCase))
				.OrderBy(p => p, StringComparer.OrdinalIgnoreCase)
				.ToArray();
		}

		public static List<DesignPaperSizeDescriptor> GetPrinterPaperSizes(string printerName)
		{
			// An empty name gives a new empty list and is not cached.
			if (string.IsNullOrEmpty(printerName))
				return new List<DesignPaperSizeDescriptor>();

			if (_printerPaperSizesCache.TryGetValue(printerName, out var cached))
				return cached;

			var descriptors = PrinterPaperSizeProvider.GetPaperSizesForPrinter(printerName);

			// Whatever the provider returns, empty lists included, is stored, so later calls for
			// that name return the same list object.
			if (!_printerPaperSizesCache.ContainsKey(printerName))
				_printerPaperSizesCache[printerName] = descriptors;

			return descriptors;
		}

		public static DesignPaperSize[] GetPrinterSupportedPaperSizes(string printerName)
		{
			// Unlike GetPrinterPaperSizes this skips the cache and queries the provider on every
			// call; no sizes gives null, not an empty array.
			var descriptors = PrinterPaperSizeProvider.GetPaperSizesForPrinter(printerName);
			if (descriptors == null || descriptors.Count == 0)
			{
				return null;
			}

			return descriptors
				.Select(d => ToInfo(d).ToDesignPaperSize())
				.ToArray();
		}

		public static DesignPaperSize[] GetStandardPaperSizes()
		{
			// Safe to insert into because GetPaperSizes returns a copy; dividing by 100 gives
			// inches, so 850 becomes 8.5 in, and lengths stay in inches.
			var descriptors = PaperSizesDesignerContext.GetPaperSizes(false);
			descriptors.Insert(0, GetCustomDescriptor());
			return descriptors
				.Select(d => new DesignPaperSize(d.PaperName,
					new Length(Convert.ToDouble(d.Width) / 100, LengthUnit.Inches),
					new Length(Convert.ToDouble(d.Height) / 100, LengthUnit.Inches),
					d.PaperKind))
				.ToArray();
		}

		public static DesignPaperSize[] GetStandardPaperSizesWithCustom(bool customFirst = true, string customPaperName = null)
		{
			var descriptors = PaperSizesDesignerContext.GetPaperSizes(false);

			var customSize = GetCustomDescriptor();
			if (!string.IsNullOrEmpty(customPaperName))
			{
				// A custom name only renames the entry; it keeps 850 x 1100 and kind Custom.
				customSize = new DesignPaperSizeDescriptor(customPaperName, customSize.Width, customSize.Height, customSize.PaperKind);
			}

			if (customFirst)
				descriptors.Insert(0, customSize);
			else
				descriptors.Add(customSize);

			// Unlike GetStandardPaperSizes, lengths are converted from inches into the global
			// units.
			return descriptors
				.Select(d => new DesignPaperSize(
					d.PaperName,
					UnitConverter.ConvertToGlobalUnits(new Length(Convert.ToDouble(d.Width) / 100, LengthUnit.Inches)),
					UnitConverter.ConvertToGlobalUnits(new Length(Convert.ToDouble(d.Height) / 100, LengthUnit.Inches)),
					d.PaperKind))
				.ToArray();
		}

		public static DesignPaperSize[] GetPrinterPaperSizesWithCustom(string printerName, bool customFirst = true, string customPaperName = null)
		{
			var descriptors = GetPrinterPaperSizes(printerName);

			// A printer with no sizes yields an empty array, without even the custom entry.
			if (descriptors == null || descriptors.Count == 0)
				return Array.Empty<DesignPaperSize>();

			var customSizeDescriptor = GetCustomDescriptor();
			if (!string.IsNullOrEmpty(customPaperName))
			{
				customSizeDescriptor = new DesignPaperSizeDescriptor(customPaperName, customSizeDescriptor.Width, customSizeDescriptor.Height, customSizeDescriptor.PaperKind);
			}
			var sizes = descriptors
				.Select(d => new DesignPaperSize(
					d.PaperName,
					UnitConverter.ConvertToGlobalUnits(new Length(Convert.ToDouble(d.Width) / 100, LengthUnit.Inches)),
					UnitConverter.ConvertToGlobalUnits(new Length(Convert.ToDouble(d.Height) / 100, LengthUnit.Inches)),
					d.PaperKind))
				.ToList();

			// The custom entry is built through ToInfo rather than from global-unit lengths like
			// the printer's own sizes.
			var customSize = ToInfo(customSizeDescriptor).ToDesignPaperSize();

			if (customFirst)
				sizes.Insert(0, customSize);
			else
				sizes.Add(customSize);

			return sizes.ToArray();
		}

		public static PaperKind? FindPaperKind(string paperName, DesignPaperSize[] paperSizes)
		{
			// Matches the name exactly and case-sensitively; the first match wins and no match
			// gives null.
			if (string.IsNullOrEmpty(paperName) || paperSizes == null || paperSizes.Length == 0)
				return null;
			var found = paperSizes.FirstOrDefault(x => x.Name == paperName);
			return found?.PaperKind;
		}

		#endregion
	}

	internal static class PaperSizeComparer
	{
		/// <summary>
		/// Comparison keys: whole millimeters, or whole hundredths of an inch; 8.5 in gives 850.
		/// </summary>
		private static readonly Func<Length, int> MmComparable = (Length l) => (int)Math.Round(l.ToMillimeters());
		private static readonly Func<Length, int> InchComparable = (Length l) => (int)Math.Round(l.ToInches() * 100f);

		public static bool CompareSizes(string designPaperSizeName, DesignPaperSize paperSize, Length width, Length height)
		{
			// An empty name turns off the name check.
			var namesComparable = string.IsNullOrEmpty(designPaperSizeName) || (paperSize.Name == designPaperSizeName);
			// The catalog entry's original unit picks the precision; for a 210 mm entry, a width
			// of 8.27 in is 210.058 mm, which rounds to 210 and matches.
			Func<Length, int> comparable = paperSize.Width.OriginalUnit == LengthUnit.Millimeters ? MmComparable : InchComparable;
			return comparable(paperSize.Width) == comparable(width) && comparable(paperSize.Height) == comparable(height)
					 && namesComparable;
		}
	}
	
	internal static class PaperDescriptorConverter
	{
		/// <summary>
		/// A null array gives an empty list; otherwise order is kept, one descriptor per entry.
		/// </summary>
		internal static List<DesignPaperSizeDescriptor> ConvertToPaperSizes(PaperDescriptor[] paperSizes)
		{
			var result = new List<DesignPaperSizeDescriptor>();
			if (paperSizes == null)
				return result;
			for (int i = 0; i < paperSizes.Length; i++)
			{
				var paperSizeDescriptor = ConvertDescriptor(paperSizes[i]);
				result.Add(paperSizeDescriptor);
			}
			return result;
		}
		
		internal static DesignPaperSizeDescriptor ConvertDescriptor(PaperDescriptor descriptor)
		{
			// Converts to inches, rounds to 4 places and then to 2, then scales to hundredths; 210
			// mm is 8.267716 in, then 8.2677, then 8.27, stored as 827.
			var width = RoundValue(Math.Round(descriptor.Width.ToInches(), 4));
			var height = RoundValue(Math.Round(descriptor.Height.ToInches(), 4));
			return new DesignPaperSizeDescriptor(descriptor.PaperName, width * 100, height * 100, descriptor.PaperKind);
		}

		internal static decimal RoundValue(double value)
		{
			// Rounds midpoints away from zero on the decimal value, so 8.125 becomes 8.13.
			return Math.Round(Convert.ToDecimal(value), 2, MidpointRounding.AwayFromZero);
		}
	}
}
