/*
 * Applies report page settings to a wrapped Printer: paper size, paper source, duplex, collate and
 * orientation. It then returns the orientation and paper size the printer ends up with. Init must
 * supply a Printer first, or _printer stays null. Virtual printers match paper by kind through
 * DDPaperSize and skip the source, duplex and collate steps. The static constructor injects the
 * printing resources used for names and error text.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Win.Printing;
using GDI = System.Drawing.Printing;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Win.Internal;
using System.Globalization;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// Implementation of <see cref="IPrinterService"/> interface
	/// </summary>
	/// <remarks>
	/// This class is designed to be used via a DI container.
	/// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class PrinterService : IWinPrinterService
	{
		/// <summary>
		/// Assigned only by Init. It is null if the supplied printer is not a Printer.
		/// </summary>
		private Printer _printer;

		static PrinterService()
		{
			EmbeddedResourceManager.InjectTo(typeof(PrintingResources));
		}

		/// <summary>
		/// ctor
		/// </summary>
		public PrinterService()
		{
			// Add this reference to keep System.Drawing.Primitives dll in the output folder
			var _ = typeof(System.Drawing.Imaging.Metafile).AssemblyQualifiedName;
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		/// <param name="winPrinter"></param>
		public void Init(IWinPrinter winPrinter)
		{
			// The `as` cast yields null for any other IWinPrinter implementation.
			_printer = winPrinter as Printer;
		}

		/// <summary>
		/// Applies the printer settings.
		/// </summary>
		/// <param name="pageSettings">The page settings.</param>
		/// <returns></returns>
		public PrinterPageSettings ApplyPrinterSettings(PageSettings pageSettings)
		{
			var isVirtualPrinter = _printer.IsVirtual;
			// When the default paper size is requested, the printer's paper is left untouched.
			if (!pageSettings.DefaultPaperSize)
			{
				if (pageSettings.PaperKind == PaperKind.Custom)
				{
					DDPaperSize custom = null;
					// A null name leaves custom null. An empty name, the localised custom-paper
					// name (case-insensitive) or ARCustomForm is normalised to ARCustomForm, and a
					// custom size is built for it.
					if (pageSettings.PaperName != null &&
						(pageSettings.PaperName.Length == 0 ||
						 string.Compare(pageSettings.PaperName, PrintingResources.CUSTOMPAPER, true, CultureInfo.InvariantCulture) == 0 ||
						 pageSettings.PaperName == "ARCustomForm"))
					{
						pageSettings.PaperName = "ARCustomForm";
						// Inches become hundredths with rounding. For example, 8.5 gives 850 and
						// 8.505 gives 851.
						if (isVirtualPrinter)
							custom = new DDPaperSize(GDI.PaperKind.Custom, "ARCustomForm",
								(int)(pageSettings.PaperWidth * 100 + .5), (int)(pageSettings.PaperHeight * 100 + .5));
						else
							custom = new DDPaperSize(_printer.PrinterName, "ARCustomForm", pageSettings.PaperWidth, pageSettings.PaperHeight);
					}

					// Looks for a custom paper whose name matches, ignoring case.
					bool paperSizeFound = false;
					foreach (GDI.PaperSize paperSize in _printer.PaperSizes)
					{
						if (paperSize.Kind == GDI.PaperKind.Custom &&
							string.Compare(paperSize.PaperName, pageSettings.PaperName, true, CultureInfo.InvariantCulture) == 0)
						{
							paperSizeFound = true;
							if (isVirtualPrinter)
							{
								// On a virtual printer, the matching entry takes the custom
								// dimensions before its kind is selected.
								if (custom != null)
								{
									paperSize.Width = custom.Width;
									paperSize.Height = custom.Height;
								}
								_printer.PaperKind = ((DDPaperSize)paperSize).Kind;
							}
							else
							{
								_printer.PaperSize = paperSize;
							}

							// With a custom size, the page keeps its own dimensions. Otherwise the
							// page adopts the found paper's size, converted from hundredths to
							// inches, so 850 becomes 8.5.
							if (custom != null)
							{
								break;
							}

							// Setting page size to the paper size found in printer paper sizes
							pageSettings.PaperWidth = paperSize.Width / 100f;
							pageSettings.PaperHeight = paperSize.Height / 100f;
							break;
						}
					}

					// With no match and no custom size, the paper stays as it was.
					if (!paperSizeFound && custom != null)
					{
						if (isVirtualPrinter)
							_printer.PaperKind = custom.Kind;
						else
							_printer.PaperSize = custom;
					}
				}
				else
				{
					// This is a linear search. Virtual printers compare GDI kinds, while physical
					// printers compare converted kinds.
					var sizes = _printer.PaperSizes;
					var sizeCount = sizes.Count;
					int pos;
					for (pos = 0; pos < sizeCount; pos++)
					{
						var size = sizes[pos];
						if (isVirtualPrinter)
						{
							if (((DDPaperSize)size).Kind != pageSettings.PaperKind.ToGdi())
								continue;
							break;
						}
						if (size.Kind.ToCommon() == pageSettings.PaperKind)
							break;
					}
					// If the search ran to the end, the kind is unsupported. Setting the kind can
					// also fail, and both cases raise PrinterNotSupport.
					if (pos != sizeCount)
					{
						try
						{
							if (isVirtualPrinter)
								_printer.PaperKind = ((DDPaperSize)sizes[pos]).Kind;
							else
								_printer.PaperKind = sizes[pos].Kind;
						}
						catch (Exception)
						{
							throw new ReportException(string.Format(PrintingResources.PrinterNotSupportException, pageSettings.PaperKind.ToString()))
							{
								ErrorCode = ReportProcessingError.PrinterNotSupport
							};
						}
					}
					else
					{
						throw new ReportException(string.Format(PrintingResources.PrinterNotSupportException, pageSettings.PaperKind.ToString()))
						{
							ErrorCode = ReportProcessingError.PrinterNotSupport
						};
					}
				}
			}

			// The source is chosen only for physical printers and only when it is not the default.
			// A UserDefined source must also match by name, and if nothing matches the source is
			// left unchanged.
			if (!pageSettings.DefaultPaperSource && !isVirtualPrinter)
			{
				var paperSources = _printer.PrinterSettings.PaperSources;
				int j;
				int paperSourceCount = paperSources.Count;
				for (j = 0; j < paperSourceCount; j++)
				{
					if (paperSources[j].Kind.ToCommon() == pageSettings.PaperSource &&
						(PaperSource.UserDefined != pageSettings.PaperSource ||
						paperSources[j].SourceName == pageSettings.PaperSourceName))
						break;
				}
				if (j != paperSourceCount)
					_printer.DefaultPageSettings.PaperSource = paperSources[j];
			}

			if (!isVirtualPrinter)
			{
				// A value of -1 means "not set", so the printer's duplex setting is kept.
				if (((int)(pageSettings.Duplex)) != -1)
					_printer.DefaultPageSettings.PrinterSettings.Duplex = pageSettings.Duplex.ToGdi();

				if (pageSettings.Collate != PageSettings.PrinterCollate.Default)
					_printer.DefaultPageSettings.PrinterSettings.Collate = pageSettings.Collate == PageSettings.PrinterCollate.Collated;
			}

			// When the orientation is unset, a physical printer takes its default page setting. A
			// virtual printer keeps its current orientation.
			if (((int)(pageSettings.Orientation)) != -1)
				_printer.Landscape = pageSettings.Orientation == PageOrientation.Landscape;
			else if (!isVirtualPrinter)
				_printer.Landscape = _printer.DefaultPageSettings.Landscape;

			// The result is read back from the printer, so it reflects what was actually applied.
			return new PrinterPageSettings(_printer.Landscape, _printer.PaperWidth, _printer.PaperHeight);
		}

		/// <summary>
		/// Returns a bool indicating whether the page orientation is Landscape.
		/// </summary>
		/// <param name="pageSettings">The page settings.</param>
		/// <returns></returns>
		public bool IsLandscape(PageSettings pageSettings)
		{
			// The argument is not read. The result is simply the printer's current orientation.
			return _printer.Landscape;
		}
	}
}
