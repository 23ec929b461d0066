/*
 * Holds the print dialog options and converts them to and from the native dialog structure.
 * CreatePrintDlgSettings builds that structure from PrinterSettings, or from the Document's
 * settings, and the Allow flags; it also clones a working copy into PrinterSettingsTemp and caches
 * each valid installed printer's default paper source. UpdatePrinterSettings copies the dialog's
 * results back into PrinterSettings and the page settings. Document and PrinterSettings are
 * linked: setting one replaces the other.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using static GrapeCity.ActiveReports.Viewer.Common.Internal.emc;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal class PrintDialogState
	{
		private const int PrintRangeMask = PD_SELECTION | PD_PAGENUMS | PD_CURRENTPAGE;
		private PrintDocument _document;
		private PrinterSettings _printerSettings;

		public PrinterSettings PrinterSettingsTemp { get; set; }

		public bool AllowSomePages { get; set; }
		public bool AllowSelection { get; set; }
		public bool ShrinkOutputToFitOnOnePage { get; set; }
		public bool AllowPrintToFile { get; set; }
		public bool ShowNetwork { get; set; }
		public bool PrintToFile { get; set; }

		public PrinterSettings PrinterSettings
		{
			// Created on first read, so the getter never returns null.
			get => _printerSettings ?? (_printerSettings = new PrinterSettings());
			set
			{
				// Assigning the current instance keeps Document; any other value clears it, so
				// PageSettings then falls back to the printer's defaults.
				if (ReferenceEquals(value, PrinterSettings))
				{
					return;
				}

				_printerSettings = value;
				_document = null;
			}
		}

		public PrintDocument Document
		{
			get => _document;
			set
			{
				_document = value;
				// Adopting the document's own PrinterSettings means the dialog changes land on the
				// document.
				_printerSettings = _document == null ? new PrinterSettings() : _document.PrinterSettings;
			}
		}

		private PageSettings PageSettings => Document != null ? Document.DefaultPageSettings : PrinterSettings.DefaultPageSettings;

		internal PrintDlgSettings CreatePrintDlgSettings()
		{
			var pdlg = emc.CreatePrintDlgSettings();

			pdlg.DevMode = PageSettings == null ? PrinterSettings.GetHdevmode() : PrinterSettings.GetHdevmode(PageSettings);
			pdlg.DevNames = PrinterSettings.GetHdevnames();
			pdlg.MinPage = (short) PrinterSettings.MinimumPage;
			pdlg.MaxPage = (short) PrinterSettings.MaximumPage;
			// Clamps into MinPage..MaxPage. Example: with 1..10, page 15 becomes 10 and page -3
			// becomes 1.
			short TrimPage(short page) => (short)Math.Min(pdlg.MaxPage, Math.Max(page, pdlg.MinPage));

			if (PrinterSettings.PrintRange == PrintRange.AllPages)
			{
				pdlg.FromPage = pdlg.MinPage;
				pdlg.ToPage = pdlg.MaxPage;
			}
			else if (PrinterSettings.PrintRange == PrintRange.SomePages)
			{
				// A page of zero counts as unset and selects the end of the full range.
				pdlg.FromPage = (short) PrinterSettings.FromPage == 0 ? pdlg.MinPage : TrimPage((short) PrinterSettings.FromPage);
				pdlg.ToPage = (short) PrinterSettings.ToPage == 0 ? pdlg.MaxPage : TrimPage((short) PrinterSettings.ToPage);
			}

			pdlg.Copies = PrinterSettings.Copies;

			if (PrinterSettings.Collate)
			{
				pdlg.Flags |= PD_COLLATE;
			}

			if (PrinterSettings.PrintRange == PrintRange.AllPages)
			{
				pdlg.Flags |= PD_ALLPAGES;
			}
			else if (PrinterSettings.PrintRange == PrintRange.SomePages)
			{
				pdlg.Flags |= PD_PAGENUMS;
			}

			if (!AllowSelection)
			{
				pdlg.Flags |= PD_NOSELECTION;
			}

			if (!AllowSomePages)
			{
				pdlg.Flags |= PD_NOPAGENUMS;
			}

			if (!AllowPrintToFile)
			{
				pdlg.Flags |= PD_DISABLEPRINTTOFILE;
			}

			if (!ShowNetwork)
			{
				pdlg.Flags |= PD_NONETWORKBUTTON;
			}

			if (PrintToFile)
			{
				pdlg.Flags |= PD_PRINTTOFILE;
			}

			PrinterSettingsTemp = (PrinterSettings) PrinterSettings.Clone();
			// Points the clone's page settings at the clone itself, so changes to the working copy
			// do not reach the original.
			PrinterSettingsTemp.DefaultPageSettings.PrinterSettings = PrinterSettingsTemp;

			PaperSources.Clear();
			// Printers are queried in parallel, so the thread-safe dictionary is needed; TryAdd
			// skips a name that is already present, and invalid printers are left out.
			Parallel.ForEach(PrinterSettings.InstalledPrinters.Cast<string>().ToList(), printerName =>
			{
				var printerSettings = new PrinterSettings { PrinterName = printerName };
				if (printerSettings.IsValid)
				{
					PaperSources.TryAdd(printerName, printerSettings.DefaultPageSettings.PaperSource);
				}
			});

			// Written after the loop, so the current printer's entry always shows the working
			// copy's source.
			PaperSources[PrinterSettingsTemp.PrinterName] = PrinterSettingsTemp.DefaultPageSettings.PaperSource;

			return pdlg;
		}

		internal void UpdatePrinterSettings(PrintDlgSettings pdlg)
		{
			var hDevMode = pdlg.DevMode;
			var hDevNames = pdlg.DevNames;

			PrinterSettings.SetHdevmode(hDevMode);
			PrinterSettings.SetHdevnames(hDevNames);

			if (PageSettings != null)
			{
				PageSettings.SetHdevmode(hDevMode);
				// The paper size comes from the working copy, not from the returned devmode.
				PageSettings.PaperSize = PrinterSettingsTemp.DefaultPageSettings.PaperSize;

				if (PaperSources.ContainsKey(PrinterSettings.PrinterName))
				{
					PageSettings.PaperSource = PaperSources[PrinterSettings.PrinterName];
				}
			}

			// Only the selection, page-number and current-page bits are kept; System.Drawing's
			// PrintRange values equal these flags, and no bit set means AllPages.
			PrinterSettings.PrintRange = (PrintRange) (pdlg.Flags & PrintRangeMask);

			PrintToFile = (pdlg.Flags & PD_PRINTTOFILE) != 0;
			PrinterSettings.PrintToFile = PrintToFile;

			// Page numbers are copied back only when the dialog allowed entering them.
			if (AllowSomePages)
			{
				PrinterSettings.FromPage = pdlg.FromPage;
				PrinterSettings.ToPage = pdlg.ToPage;
			}

			// With this flag clear, copies and collate come from the structure. On older systems
			// the larger of the structure and devmode counts wins: 1 and 3 give 3.
			if ((pdlg.Flags & PD_USEDEVMODECOPIESANDCOLLATE) == 0)
			{
				if (Environment.OSVersion.Version.Major >= 6)
				{
					PrinterSettings.Copies = pdlg.Copies;
					PrinterSettings.Collate = (pdlg.Flags & PD_COLLATE) == PD_COLLATE;
				}
				else
				{
					var printerSettings = new PrinterSettings();
					printerSettings.SetHdevmode(hDevMode);
					printerSettings.SetHdevnames(hDevNames);
					PrinterSettings.Copies = Math.Max(pdlg.Copies, printerSettings.Copies);
				}
			}
		}

		/// <summary>
		/// Keyed by printer name; filled by CreatePrintDlgSettings and updated by the dialog hook
		/// and the Properties button.
		/// </summary>
		internal readonly ConcurrentDictionary<string, PaperSource> PaperSources = new ConcurrentDictionary<string, PaperSource>();
	}
}
