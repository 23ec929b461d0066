/*
 * Translates between .NET PrinterSettings/PageSettings and the native print dialog structure, in
 * both directions. CreatePrintDlgSettings fills the structure from the current settings, makes a
 * working clone in PrinterSettingsTemp and caches each installed printer's default paper source.
 * After the dialog closes, UpdatePrinterSettings writes the chosen device, range, copies, paper
 * size and cached paper source back. The PrinterSettings and Document setters keep the two linked:
 * setting one replaces or discards the other.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;
using static GrapeCity.ActiveReports.Viewer.Common.Controls.WinPrintDialog;

namespace GrapeCity.ActiveReports.Viewer.Common.Controls
{
    internal class CustomPrinterSettings
    {
        private const int PrintRangeMask = 0x00400003;
        private PrintDocument? _document;
        private PrinterSettings? _printerSettings;

        /// <summary>
        /// Set by CreatePrintDlgSettings; reading it before that gives null despite the
        /// non-nullable type.
        /// </summary>
        public PrinterSettings PrinterSettingsTemp { get; set; } = default!;

        public bool AllowSomePages { get; set; }

        public bool AllowSelection { get; set; }

        public bool ShrinkOutputToFitOnOnePage { get; set; }

        public bool AllowPrintToFile { get; set; }

        public bool ShowNetwork { get; set; }

        public bool PrintToFile { get; set; }
        public PrinterSettings PrinterSettings
        {
            // Created lazily, so the getter always returns an instance.
            get => _printerSettings ??= new PrinterSettings();
            set
            {
                // Assigning the same instance does nothing; any other value detaches the current
                // document.
                if (ReferenceEquals(value, PrinterSettings))
                    return;

                _printerSettings = value;
                _document = null;
            }
        }
        public PrintDocument? Document
        {
            get => _document;
            set
            {
                _document = value;
                // Clearing the document also replaces the settings with a new default
                // PrinterSettings.
                _printerSettings = (_document == null) ? new PrinterSettings() : _document.PrinterSettings;
            }
        }

        /// <summary>
        /// Maps each printer name to a paper source; filled concurrently, so a thread-safe
        /// dictionary is used.
        /// </summary>
        internal readonly ConcurrentDictionary<string, PaperSource> PaperSources = new();

        /// <summary>
        /// Prefers the document's page settings over the printer's own.
        /// </summary>
        private PageSettings? PageSettings
        {
            get
            {
                if (Document != null)
                    return Document.DefaultPageSettings;

                return PrinterSettings.DefaultPageSettings;
            }
        }

        internal IPrintDlgSettings CreatePrintDlgSettings()
        {
            var pdlg = WinPrintDialog.CreatePrintDlgSettings();

            pdlg.DevMode = PageSettings == null ? PrinterSettings.GetHdevmode() : PrinterSettings.GetHdevmode(PageSettings);
            pdlg.DevNames = PrinterSettings.GetHdevnames();
            pdlg.MinPage = (short)PrinterSettings.MinimumPage;
            pdlg.MaxPage = (short)PrinterSettings.MaximumPage;
            // Clamps a page into MinPage..MaxPage. Example: with a range of 1 to 10, page 15
            // becomes 10 and page −3 becomes 1.
            Func<short, short> between = (page) => (short)Math.Min(pdlg.MaxPage, Math.Max(page, pdlg.MinPage));
            if (PrinterSettings.PrintRange == PrintRange.AllPages)
            {
                pdlg.FromPage = pdlg.MinPage;
                pdlg.ToPage = pdlg.MaxPage;
            }
            else if (PrinterSettings.PrintRange == PrintRange.SomePages)
            {
                // A stored page of 0 means unset and falls back to the matching end of the range.
                pdlg.FromPage = ((short)PrinterSettings.FromPage == 0) ? pdlg.MinPage : between((short)PrinterSettings.FromPage);
                pdlg.ToPage = ((short)PrinterSettings.ToPage == 0) ? pdlg.MaxPage : between((short)PrinterSettings.ToPage);
            }

            pdlg.Copies = PrinterSettings.Copies;
            if (PrinterSettings.Collate)
                pdlg.Flags |= PD_COLLATE;

            if (PrinterSettings.PrintRange == PrintRange.AllPages)
                pdlg.Flags |= PD_ALLPAGES;
            else if (PrinterSettings.PrintRange == PrintRange.SomePages)
                pdlg.Flags |= PD_PAGENUMS;

            // AllowSelection = false sets the "Selection" radio button to be disabled in the print dialog.
            if (!AllowSelection)
                pdlg.Flags |= PD_NOSELECTION;

            if (!AllowSomePages)
                pdlg.Flags |= PD_NOPAGENUMS;
            if (!AllowPrintToFile)
                pdlg.Flags |= PD_DISABLEPRINTTOFILE;
            if (!ShowNetwork)
                pdlg.Flags |= PD_NONETWORKBUTTON;
            if (PrintToFile)
                pdlg.Flags |= PD_PRINTTOFILE;

            // The dialog edits a clone, and its page settings are pointed back at that clone so
            // that both describe the same printer.
            PrinterSettingsTemp = (PrinterSettings) PrinterSettings.Clone();
            PrinterSettingsTemp.DefaultPageSettings.PrinterSettings = PrinterSettingsTemp;

            PaperSources.Clear();
            
            // Queries every installed printer in parallel and skips any that are not valid.
            Parallel.ForEach(
                PrinterSettings.InstalledPrinters.Cast<string>().ToList(),
                printerName =>
                {
                    var settings = new PrinterSettings();
                    settings.PrinterName = printerName;
                    if (settings.IsValid) PaperSources.TryAdd(printerName, settings.DefaultPageSettings.PaperSource);
                });
                
            // The current printer's own paper source overrides its default from the scan.
            PaperSources[PrinterSettingsTemp.PrinterName] = PrinterSettingsTemp.DefaultPageSettings.PaperSource;
            return pdlg;
        }

        internal void UpdatePrinterSettings(IPrintDlgSettings pdlg)
        {
            var hDevMode = pdlg.DevMode;
            var hDevNames = pdlg.DevNames;

            PrinterSettings.SetHdevmode(hDevMode);
            PrinterSettings.SetHdevnames(hDevNames);

            if (PageSettings != null)
            {
                // The page settings take the dialog's device mode, then the working copy's paper
                // size and the cached source of the printer that was finally selected.
                PageSettings.SetHdevmode(hDevMode);
                
                PageSettings.PaperSize = PrinterSettingsTemp.DefaultPageSettings.PaperSize;
                if (PaperSources.ContainsKey(PrinterSettings.PrinterName))
                {
                    PageSettings.PaperSource = PaperSources[PrinterSettings.PrinterName];
                }
            }

            // The cast works only because PrintRange values equal the dialog's range flag bits.
            PrinterSettings.PrintRange = (PrintRange) (pdlg.Flags & PrintRangeMask);
            PrintToFile = (pdlg.Flags & PD_PRINTTOFILE) != 0;
            PrinterSettings.PrintToFile = PrintToFile;
            // The page numbers are copied only when page ranges were allowed.
            if (AllowSomePages)
            {
                PrinterSettings.FromPage = pdlg.FromPage;
                PrinterSettings.ToPage = pdlg.ToPage;
            }

            // Copies and collate come from the dialog structure only when this flag is clear.
            var usesDevModeCopiesAndCollate = (pdlg.Flags & 0x00040000) != 0;
            if (usesDevModeCopiesAndCollate == false)
            {
                if (Environment.OSVersion.Version.Major >= 6)
                {
                    PrinterSettings.Copies = pdlg.Copies;
                    PrinterSettings.Collate = (pdlg.Flags & PD_COLLATE) == PD_COLLATE;
                }
                else
                {
                    // workaround for Windows XP
                    var printerSettings = new PrinterSettings();
                    printerSettings.SetHdevmode(hDevMode);
                    printerSettings.SetHdevnames(hDevNames);
                    // Takes the larger of the copies reported by the dialog and by the device
                    // mode; Collate is left unchanged on this path.
                    PrinterSettings.Copies = Math.Max(pdlg.Copies, printerSettings.Copies);
                }
            }
        }
    }
}
