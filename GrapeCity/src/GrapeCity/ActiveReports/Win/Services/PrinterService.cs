/*
 * Applies report PageSettings to a Windows Printer: paper size (custom or standard kind), paper
 * source, duplex, collation and orientation. It then returns the orientation and paper size that
 * the printer ends up with. Init must run before the other methods, or _printer is null. Virtual
 * printers follow a separate path: paper is chosen through DDPaperSize kinds, and source, duplex
 * and collation are not applied.
 */
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Globalization;
using GrapeCity.ActiveReports.Tools;
using PaperSourceKind = GrapeCity.ActiveReports.Printing.PaperSourceKind;
using GrapeCity.ActiveReports.Win.Internal;
using GrapeCity.ActiveReports.Win.Printing;
using GrapeCity.ActiveReports.Document.Section;
using IWinPrinter = GrapeCity.ActiveReports.Printing.IWinPrinter;
using Printer= GrapeCity.ActiveReports.Win.Printing.Printer;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// Applies report page settings to a Windows printer.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	#pragma warning disable CS1591
	public sealed class PrinterService: IWinPrinterService, IPrinterService
	{
		private Printer _printer;

		static PrinterService()
		{
			// Runs once before the type is first used, passing PrintingResources to
			// EmbeddedResourceManager.InjectTo; this class reads its CUSTOMPAPER and
			// PrinterNotSupportException strings.
			EmbeddedResourceManager.InjectTo(typeof(PrintingResources));
		}


		public PrinterService()
		{
			// ReSharper disable once UnusedVariable
			var dummy = typeof(Metafile).AssemblyQualifiedName;//force reference to GDI+
		}

		public void Init(IWinPrinter winPrinter)
		{
			// The "as" cast leaves _printer null when the argument is not a Printer.
			_printer = winPrinter as Printer;
		}

		public PrinterPageSettings ApplyPrinterSettings(PageSettings pageSettings)
		{
			var isVirtual = _printer.IsVirtual;
			#region Apply printer settings
			if (!pageSettings.DefaultPaperSize) 
			{
				if (pageSettings.PaperKind == GrapeCity.ActiveReports.Printing.PaperKind.Custom) 
				{
					DDPaperSize paperSizeCustom = null;
					// A null PaperName creates no custom size. An empty name, the localized
					// custom-paper name (compared case-insensitively), or "ARCustomForm" is
					// normalized to "ARCustomForm".
					if (pageSettings.PaperName != null && (pageSettings.PaperName.Length == 0 || string.Compare(pageSettings.PaperName, PrintingResources.CUSTOMPAPER, true, CultureInfo.InvariantCulture) == 0 || (pageSettings.PaperName == "ARCustomForm"))) 
					{
						pageSettings.PaperName = "ARCustomForm";
						if (isVirtual)
						{
							// Converts inches to hundredths of an inch, rounded: 8.5 becomes 850.5
							// and truncates to 850.
							paperSizeCustom = new DDPaperSize(System.Drawing.Printing.PaperKind.Custom, "ARCustomForm", (int)((pageSettings.PaperWidth * 100) + 0.5f), (int)((pageSettings.PaperHeight * 100) + 0.5f));
						}
						else
						{
							paperSizeCustom = new DDPaperSize(_printer.PrinterName, "ARCustomForm", pageSettings.PaperWidth, pageSettings.PaperHeight);
						}
					}
					var found = false;
					foreach (System.Drawing.Printing.PaperSize size in _printer.PaperSizes) 
					{
						// Finds a custom entry on the printer with the same name, ignoring case.
						if (size.Kind == System.Drawing.Printing.PaperKind.Custom && string.Compare(size.PaperName, pageSettings.PaperName, true, CultureInfo.InvariantCulture) == 0) 
						{
							found = true;
							if (isVirtual)
							{
								if (paperSizeCustom != null)
								{
									size.Width = paperSizeCustom.Width;
									size.Height = paperSizeCustom.Height;
								}
								_printer.PaperKind = ((DDPaperSize)size).Kind;
							}
							else
							{
								_printer.PaperSize = size;
							}
							// When a custom size was built, the page settings keep their own
							// dimensions. Otherwise the printer entry's size is copied back in
							// inches, e.g. 850 becomes 8.5.
							if (paperSizeCustom != null) 
							{
								break;
							}
							pageSettings.PaperWidth = size.Width / 100.0f;
							pageSettings.PaperHeight = size.Height / 100.0f;
							break;
						}
					}
					// The printer has no entry with this name, so the newly built size is applied
					// directly.
					if (!found && paperSizeCustom != null) 
					{
						if (isVirtual)
						{
							_printer.PaperKind = paperSizeCustom.Kind;
						}
						else
						{
							_printer.PaperSize = paperSizeCustom;
						}
					}
				} 
				else 
				{
					var paperSizeCollection = _printer.PaperSizes;
					int sizeCount = paperSizeCollection.Count;
					int sizeIndex;
					// Linear search. Virtual printers compare the DDPaperSize kind with the
					// GDI-converted kind; real printers compare the converted common kind.
					for (sizeIndex = 0; sizeIndex < sizeCount; sizeIndex++) 
					{
						var size = paperSizeCollection[sizeIndex];
						if (isVirtual)
						{
							if (((DDPaperSize)size).Kind != PrinterConversions.ToGdi(pageSettings.PaperKind))
							{
								continue;
							}
							break;
						}
						if (PrinterConversions.ToCommon(size.Kind) == pageSettings.PaperKind) 
						{
							break;
						}
					}
					// sizeIndex equals the count when no size matched, which means the printer lacks
					// this paper kind.
					if (sizeIndex != sizeCount) 
					{
						try 
						{
							if (isVirtual)
							{
								_printer.PaperKind = ((DDPaperSize)paperSizeCollection[sizeIndex]).Kind;
							}
							else
							{
								_printer.PaperKind = paperSizeCollection[sizeIndex].Kind;
							}
						} 
						catch (Exception) 
						{
							// A printer that rejects the kind raises the same InvalidReport error
							// as a kind that is not found.
							throw new ReportException(string.Format(PrintingResources.PrinterNotSupportException, pageSettings.PaperKind.ToString())) 
							{
								ErrorCode = ReportProcessingError.InvalidReport
							};
						}
					} 
					else 
					{
						throw new ReportException(string.Format(PrintingResources.PrinterNotSupportException, pageSettings.PaperKind.ToString()))
						{
							ErrorCode = ReportProcessingError.InvalidReport
						};
					}
				}
			}
			if (!pageSettings.DefaultPaperSource && !isVirtual)
			{
				var paperSourceCollection = _printer.PrinterSettings.PaperSources;
				var sourceCount = paperSourceCollection.Count;
				int sourceIndex;
				for (sourceIndex = 0; sourceIndex < sourceCount; sourceIndex++) 
				{
					// The source kind must match. For a Custom source, the source name must match
					// as well.
					if (PrinterConversions.ToCommon(paperSourceCollection[sourceIndex].Kind) == pageSettings.PaperSource && (PaperSourceKind.Custom != pageSettings.PaperSource || paperSourceCollection[sourceIndex].SourceName == pageSettings.PaperSourceName)) 
					{
						break;
					}
				}
				// No match leaves the printer's current paper source in place.
				if (sourceIndex != sourceCount) 
				{
					_printer.DefaultPageSettings.PaperSource = paperSourceCollection[sourceIndex];
				}
			}
			if (!isVirtual)
			{
				if (pageSettings.Duplex != GrapeCity.ActiveReports.Printing.Duplex.Default) 
				{
					_printer.DefaultPageSettings.PrinterSettings.Duplex = PrinterConversions.ToGdi(pageSettings.Duplex);
				}
				if (pageSettings.Collate != PageSettings.PrinterCollate.Default) 
				{
					_printer.DefaultPageSettings.PrinterSettings.Collate = pageSettings.Collate == PageSettings.PrinterCollate.Collate;
				}
			}
			// An explicit orientation wins. On a real printer, Default restores the printer's
			// default landscape setting; on a virtual printer, Default changes nothing.
			if (pageSettings.Orientation != PageOrientation.Default) 
			{
				_printer.Landscape = pageSettings.Orientation == PageOrientation.Landscape;
			} 
			else if (!isVirtual)
			{
				_printer.Landscape = _printer.DefaultPageSettings.Landscape;
			}
			#endregion
			// Values are read back from the printer, so they reflect what it accepted, not only
			// what was requested.
			return new PrinterPageSettings(_printer.Landscape, _printer.PaperWidth, _printer.PaperHeight);
		}

		public bool IsLandscape(PageSettings pageSettings)
		{
			// The pageSettings argument is ignored; this reports the printer's current
			// orientation.
			return _printer.Landscape;
		}
		#pragma warning restore CS1591
	}
}
