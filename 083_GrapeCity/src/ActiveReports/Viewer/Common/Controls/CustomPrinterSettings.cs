/*
 * Bridges .NET printer settings and the native print dialog's settings object.
 * CreatePrintDlgSettings copies the current PrinterSettings, page settings and option flags into a
 * new dialog settings object. It also stores a clone in PrinterSettingsTemp and records the
 * default paper source of each valid installed printer. UpdatePrinterSettings then writes the
 * dialog's results back and reads both PrinterSettingsTemp and PaperSources, so
 * CreatePrintDlgSettings must run first on the same instance. PrinterSettings and Document share
 * state: setting either one resets or replaces the other.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Viewer.Common.Model;
using static GrapeCity.ActiveReports.Viewer.Common.Controls.WinPrintDialog;

namespace GrapeCity.ActiveReports.Viewer.Common.Controls
{
	internal class CustomPrinterSettings
	{
		/// <summary>
		/// UpdatePrinterSettings applies this to the dialog flags and casts the remaining bits
		/// straight to PrintRange.
		/// </summary>
		private const int PrintRangeMask = 0x400003;

		/// <summary>
		/// Maps a printer name to its default paper source; it is concurrent because
		/// CreatePrintDlgSettings fills it from parallel workers.
		/// </summary>
		internal readonly ConcurrentDictionary<string, PaperSource> PaperSources = new ConcurrentDictionary<string, PaperSource>();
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
			get
			{
				return _printerSettings ?? (_printerSettings = new PrinterSettings());
			}

			set
			{
				// Reading PrinterSettings here may create the default instance. A different value
				// drops the document, so page settings then come from the new printer settings.
				if (value == PrinterSettings) return;

				_printerSettings = value;
				_document = null;
			}
		}

		public PrintDocument Document
		{
			get
			{
				return _document;
			}

			set
			{
				_document = value;
				// The document's own PrinterSettings instance is shared, so later changes made
				// through PrinterSettings reach the document.
				_printerSettings = _document == null ? new PrinterSettings() : _document.PrinterSettings;
			}
		}

		private PageSettings PageSettings => Document != null ? Document.DefaultPageSettings : PrinterSettings.DefaultPageSettings;

		internal IPrintDlgSettings CreatePrintDlgSettings()
		{
			IPrintDlgSettings pdlg = WinPrintDialog.CreatePrintDlgSettings();
			pdlg.DevMode = PageSettings == null
				? PrinterSettings.GetHdevmode()
				: PrinterSettings.GetHdevmode(PageSettings);
			pdlg.DevNames = PrinterSettings.GetHdevnames();
			pdlg.MinPage = (short)PrinterSettings.MinimumPage;
			pdlg.MaxPage = (short)PrinterSettings.MaximumPage;
			// Clamps a page into MinPage..MaxPage; with 1 and 10, page 15 gives 10 and page -2
			// gives 1.
			Func<short, short> normalizePage = (page) => (short)Math.Min(pdlg.MaxPage, Math.Max(page, pdlg.MinPage));

			if (PrinterSettings.PrintRange == PrintRange.AllPages)
			{
				pdlg.FromPage = pdlg.MinPage;
				pdlg.ToPage = pdlg.MaxPage;
			}
			else if (PrinterSettings.PrintRange == PrintRange.SomePages)
			{
				// Zero means no page was set and maps to the end of the range; other values are
				// clamped.
				pdlg.FromPage = (short)PrinterSettings.FromPage == 0 ? pdlg.MinPage : normalizePage((short)PrinterSettings.FromPage);
				pdlg.ToPage = (short)PrinterSettings.ToPage == 0 ? pdlg.MaxPage : normalizePage((short)PrinterSettings.ToPage);
			}

			pdlg.Copies = PrinterSettings.Copies;

			if (PrinterSettings.Collate) pdlg.Flags |= PrintDlgFlags.PD_COLLATE;
			if (PrinterSettings.PrintRange == PrintRange.AllPages) pdlg.Flags |= PrintDlgFlags.PD_ALLPAGES;
			else if (PrinterSettings.PrintRange == PrintRange.SomePages) pdlg.Flags |= PrintDlgFlags.PD_PAGENUMS;
			if (!AllowSelection) pdlg.Flags |= PrintDlgFlags.PD_NOSELECTION;
			if (!AllowSomePages) pdlg.Flags |= PrintDlgFlags.PD_NOPAGENUMS;
			if (!AllowPrintToFile) pdlg.Flags |= PrintDlgFlags.PD_DISABLEPRINTTOFILE;
			if (!ShowNetwork) pdlg.Flags |= PrintDlgFlags.PD_NONETWORKBUTTON;
			if (PrintToFile) pdlg.Flags |= PrintDlgFlags.PD_PRINTTOFILE;

			PrinterSettingsTemp = (PrinterSettings)PrinterSettings.Clone();
			// Points the clone's page settings at the clone, so the copy does not refer back to
			// the live settings.
			PrinterSettingsTemp.DefaultPageSettings.PrinterSettings = PrinterSettingsTemp;

			PaperSources.Clear();

			// Each installed printer is probed in parallel; invalid printers and those that throw
			// InvalidPrinterException get no entry.
			Parallel.ForEach(PrinterSettings.InstalledPrinters.Cast<string>().ToList(), (printerName) =>
			{
				try
				{
					var currentPrinterSettings = new PrinterSettings {PrinterName = printerName};

					if (currentPrinterSettings.IsValid)
					{
						PaperSources.TryAdd(printerName, currentPrinterSettings.DefaultPageSettings.PaperSource);
					}
				}
				catch (InvalidPrinterException) { } //This printer was not found.
			});

			// The selected printer's entry is overwritten with the copy's paper source instead of
			// that printer's default.
			PaperSources[PrinterSettingsTemp.PrinterName] = PrinterSettingsTemp.DefaultPageSettings.PaperSource;
			
			return pdlg;
		}
		
		internal void UpdatePrinterSettings(IPrintDlgSettings pdlg)
		{
			IntPtr allocated1 = pdlg.DevMode;
			IntPtr allocated2 = pdlg.DevNames;
			PrinterSettings.SetHdevmode(allocated1);
			PrinterSettings.SetHdevnames(allocated2);
			// Paper size comes from the copy made before the dialog. Paper source comes from
			// PaperSources under the printer chosen in the dialog, which may differ from the
			// printer used before.
			if (PageSettings != null)
			{
				PageSettings.SetHdevmode(allocated1);
				PageSettings.PaperSize = PrinterSettingsTemp.DefaultPageSettings.PaperSize;
				//workaround for ARNET-32754: Wrong paper tray is used for printing after user sets printer settings
				if (PaperSources.ContainsKey(PrinterSettings.PrinterName))
				{
					// https://stackoverflow.com/questions/3272313/cant-set-paper-source-to-pagesettings
					// PageSettings.Dispose() method doesn't clean HDEVMODE.
					PageSettings.PaperSource = PaperSources[PrinterSettings.PrinterName];
				}
			}
			PrinterSettings.PrintRange = (PrintRange)((int)pdlg.Flags & PrintRangeMask);
			PrintToFile =  (pdlg.Flags & PrintDlgFlags.PD_PRINTTOFILE) != 0;
			PrinterSettings.PrintToFile = PrintToFile;
			if (AllowSomePages)
			{
				PrinterSettings.FromPage = pdlg.FromPage;
				PrinterSettings.ToPage = pdlg.ToPage;
			}
			// When this flag is clear, copies and collate come from the dialog's own fields;
			// otherwise the block is skipped and the values from the device mode handles stay.
			if ((pdlg.Flags & PrintDlgFlags.PD_USEDEVMODECOPIESANDCOLLATE) == 0)
			{
				if (Environment.OSVersion.Version.Major >= 6)
				{
					PrinterSettings.Copies = pdlg.Copies;
					PrinterSettings.Collate = (pdlg.Flags & PrintDlgFlags.PD_COLLATE) == PrintDlgFlags.PD_COLLATE;
				}
				else
				{
					// Before OS major version 6, copies are also read from the device mode and the
					// larger count wins: a dialog value of 1 and a device mode value of 3 give 3.
					var tempSetting = new PrinterSettings();
					tempSetting.SetHdevmode(allocated1);
					tempSetting.SetHdevnames(allocated2);
					PrinterSettings.Copies = Math.Max(pdlg.Copies, tempSetting.Copies);
				}
			}
		}
	}
}
