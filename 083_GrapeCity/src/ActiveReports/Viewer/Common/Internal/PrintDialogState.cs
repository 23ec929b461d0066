/*
 * Holds print dialog options and printer settings, and converts them to and from the native print
 * dialog structure. CreatePrintDlgSettings must run before the dialog opens. It fills the
 * structure's range, copies and flag bits, makes the PrinterSettingsTemp clone, and caches each
 * installed printer's default paper source. UpdatePrinterSettings runs afterwards and copies the
 * dialog's device data, range, copies and cached paper choices back into PrinterSettings and the
 * page settings. PrinterSettings and Document are linked: setting a document adopts its settings,
 * and assigning other settings drops the document.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	using System;
	using System.Collections.Concurrent;
	using System.Drawing.Printing;
	using System.Linq;
	using System.Threading.Tasks;

	internal class PrintDialogState
	{
		private const int PD_ALLPAGES = 0x00000000;
		private const int PD_SELECTION = 0x00000001;
		private const int PD_PAGENUMS = 0x00000002;
		private const int PD_NOSELECTION = 0x00000004;
		private const int PD_NOPAGENUMS = 0x00000008;
		private const int PD_COLLATE = 0x00000010;
		private const int PD_PRINTTOFILE = 0x00000020;
		private const int PD_USEDEVMODECOPIES = 0x00040000;
		private const int PD_DISABLEPRINTTOFILE = 0x00080000;
		private const int PD_NONETWORKBUTTON = 0x00200000;
		private const int PD_CURRENTPAGE = 0x00400000;

		/// <summary>
		/// These bits have the same values as the PrintRange members, so masking the flags and
		/// casting yields the range: flags 0x1012 give 2, SomePages.
		/// </summary>
		private const int PrintRangeMask = PD_PAGENUMS | PD_SELECTION | PD_CURRENTPAGE;

		private PrintDocument _document;
		private PrinterSettings _printerSettings;

		/// <summary>
		/// Gets or sets the latest printer settings.
		/// </summary>
		public PrinterSettings PrinterSettingsTemp { get; set; }

		public bool AllowSomePages { get; set; }

		public bool AllowSelection { get; set; }

		public bool ShrinkOutputToFitOnOnePage { get; set; }

		public bool AllowPrintToFile { get; set; }

		public bool ShowNetwork { get; set; }

		public bool PrintToFile { get; set; }

		/// <summary>
		/// Gets or sets the printer settings that are selected in the PrintDialog.
		/// </summary>
		public PrinterSettings PrinterSettings
		{
			// Created on first read, so the getter never returns null.
			get => _printerSettings ?? (_printerSettings = new PrinterSettings());
			set
			{
				// Assigning the same instance keeps the document link; any other value detaches
				// the document.
				if (ReferenceEquals(value, this.PrinterSettings))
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
				// The document's settings object is adopted by reference, not copied.
				_printerSettings = _document == null ? new PrinterSettings() : _document.PrinterSettings;
			}
		}

		private PageSettings PageSettings => Document != null ? Document.DefaultPageSettings : PrinterSettings.DefaultPageSettings;

		internal NativeMethods.IPrintDlgSettings CreatePrintDlgSettings()
		{
			NativeMethods.IPrintDlgSettings pdlg = NativeMethods.CreatePrintDlgSettings();
			// Building DevMode from the page settings carries their paper and orientation into the
			// dialog.
			pdlg.DevMode = PageSettings == null ? PrinterSettings.GetHdevmode() : PrinterSettings.GetHdevmode(PageSettings);
			pdlg.DevNames = PrinterSettings.GetHdevnames();
			pdlg.MinPage = (short)PrinterSettings.MinimumPage;
			pdlg.MaxPage = (short)PrinterSettings.MaximumPage;
			// Clamps a page into MinPage..MaxPage: with 1..20, 25 becomes 20 and −3 becomes 1.
			Func<short, short> checkPageNumberBorder = page => Math.Min(pdlg.MaxPage, Math.Max(page, pdlg.MinPage));

			if (PrinterSettings.PrintRange == PrintRange.AllPages)
			{
				pdlg.FromPage = pdlg.MinPage;
				pdlg.ToPage = pdlg.MaxPage;
			}
			else if (PrinterSettings.PrintRange == PrintRange.SomePages)
			{
				// A stored page of zero means unset and falls back to the full range.
				pdlg.FromPage = (short)PrinterSettings.FromPage == 0 ? pdlg.MinPage : checkPageNumberBorder((short)PrinterSettings.FromPage);
				pdlg.ToPage = (short)PrinterSettings.ToPage == 0 ? pdlg.MaxPage : checkPageNumberBorder((short)PrinterSettings.ToPage);
			}

			pdlg.Copies = PrinterSettings.Copies;
			if (PrinterSettings.Collate)
				pdlg.Flags |= PD_COLLATE;

			if (PrinterSettings.PrintRange == PrintRange.AllPages)
			{
				// PD_ALLPAGES is zero, so this adds no bit; all pages is what the dialog assumes
				// when no range bit is set.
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
				pdlg.Flags |= PD_PRINTTOFILE;
			// The clone is edited while the dialog is open; its page settings are pointed at the
			// clone rather than at the original.
			PrinterSettingsTemp = (PrinterSettings)PrinterSettings.Clone();
			PrinterSettingsTemp.DefaultPageSettings.PrinterSettings = PrinterSettingsTemp;
			PaperSources.Clear();
			// Printers are queried in parallel, hence the concurrent dictionary. Invalid printers
			// and ones that throw InvalidPrinterException are skipped.
			Parallel.ForEach(PrinterSettings.InstalledPrinters.Cast<string>().ToList(), (printerName) =>
			{
				try
				{
					var settings = new PrinterSettings();
					settings.PrinterName = printerName;
					if (settings.IsValid)
					{
						PaperSources.TryAdd(printerName, settings.DefaultPageSettings.PaperSource);
					}
				}
				catch (InvalidPrinterException)
				{
				}
			});
			// Written after the loop so the working copy's paper source replaces the default found
			// for that printer.
			PaperSources[PrinterSettingsTemp.PrinterName] = PrinterSettingsTemp.DefaultPageSettings.PaperSource;

			return pdlg;
		}

		internal readonly ConcurrentDictionary<string, System.Drawing.Printing.PaperSource> PaperSources = new ConcurrentDictionary<string, System.Drawing.Printing.PaperSource>();

		internal void UpdatePrinterSettings(NativeMethods.IPrintDlgSettings pdlg)
		{
			var devMode = pdlg.DevMode;
			var devNames = pdlg.DevNames;

			PrinterSettings.SetHdevmode(devMode);
			PrinterSettings.SetHdevnames(devNames);

			if (PageSettings != null)
			{
				PageSettings.SetHdevmode(devMode);
				// Paper size comes from the working copy and paper source from the cache, carrying
				// over choices made through the properties button.
				PageSettings.PaperSize = PrinterSettingsTemp.DefaultPageSettings.PaperSize;
				if (PaperSources.ContainsKey(PrinterSettings.PrinterName))
				{
					PageSettings.PaperSource = PaperSources[PrinterSettings.PrinterName];
				}
			}

			PrinterSettings.PrintRange = (PrintRange)(pdlg.Flags & PrintRangeMask);
			PrintToFile = (pdlg.Flags & PD_PRINTTOFILE) != 0;
			PrinterSettings.PrintToFile = PrintToFile;

			// The page range is copied back only when page selection was allowed.
			if (AllowSomePages)
			{
				PrinterSettings.FromPage = pdlg.FromPage;
				PrinterSettings.ToPage = pdlg.ToPage;
			}

			// When this bit is clear, copies are read from the structure. On major version 6 or
			// later, Copies and Collate are taken directly. Otherwise the larger of the
			// structure's copies and the DEVMODE's copies is kept: 1 and 3 give 3.
			if ((pdlg.Flags & PD_USEDEVMODECOPIES) == 0)
			{
				if (Environment.OSVersion.Version.Major >= 6)
				{
					PrinterSettings.Copies = pdlg.Copies;
					PrinterSettings.Collate = (pdlg.Flags & PD_COLLATE) == PD_COLLATE;
				}
				else
				{
					var settings = new PrinterSettings();
					settings.SetHdevmode(devMode);
					settings.SetHdevnames(devNames);

					PrinterSettings.Copies = Math.Max(pdlg.Copies, settings.Copies);
				}
			}
		}
	}
}
