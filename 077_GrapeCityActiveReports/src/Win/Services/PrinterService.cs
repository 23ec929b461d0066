using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Win.Printing;
using GrapeCity.ActiveReports.Win.Internal;
using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Globalization;
using System.Drawing.Imaging;

namespace GrapeCity.ActiveReports.Win.Services
{
    /// <summary>
    /// Manages Windows Printer.
    /// </summary>
#if !DEBUG    // hide in release version
    [EditorBrowsable(EditorBrowsableState.Never)]
#endif
    public sealed class PrinterService : IWinPrinterService, IPrinterService
    {
        private const string CustomFormName = "ARCustomForm";

        private Printer _printer;

        static PrinterService()
        {
            Tools.EmbeddedResourceManager.InjectTo(typeof(Printing.PrintingResources));
        }

        public PrinterService()
        {
            //Loading the assemblies at an early stage (BEFORE using "ImageRendererFactory.CreateRenderer(mimeType)" in an external assembly module and AFTER giving the library to the developer)
            //Assists to avoid performance issues when using dynamic load assembly (
            var t = typeof(Metafile).AssemblyQualifiedName;
        }

        public void Init(IWinPrinter winPrinter)
        {
            _printer = winPrinter as Printer;
        }

        /// <summary>
        /// Apply the print job parameters set via Document
        /// </summary>
        /// <param name="pageSettings">The page settings of the print job.</param>
        public PrinterPageSettings ApplyPrinterSettings(PageSettings pageSettings)
        {
            var isVirtual = _printer.IsVirtual;

            if (!pageSettings.DefaultPaperSize)
            {
                if (pageSettings.PaperKind == GrapeCity.ActiveReports.Printing.PaperKind.Custom)
                {
                    DDPaperSize customPaper = null;
                    if (pageSettings.PaperName != null)
                    {
                        if (pageSettings.PaperName.Length == 0
                            || string.Compare(pageSettings.PaperName, PrintingResources.CUSTOMPAPER, true, CultureInfo.InvariantCulture) == 0
                            || pageSettings.PaperName == CustomFormName)
                        {
                            pageSettings.PaperName = CustomFormName;
                            if (isVirtual)
                            {
                                customPaper = new DDPaperSize(System.Drawing.Printing.PaperKind.Custom, CustomFormName, (int)(pageSettings.PaperWidth * 100f + 0.5f), (int)(pageSettings.PaperHeight * 100f + 0.5f));
                            }
                            else
                            {
                                customPaper = new DDPaperSize(_printer.PrinterName, CustomFormName, pageSettings.PaperWidth, pageSettings.PaperHeight);
                            }
                        }
                    }

                    var found = false;
                    foreach (System.Drawing.Printing.PaperSize paperSize in _printer.PaperSizes)
                    {
                        if (paperSize.Kind == System.Drawing.Printing.PaperKind.Custom
                            && string.Compare(paperSize.PaperName, pageSettings.PaperName, true, CultureInfo.InvariantCulture) == 0)
                        {
                            found = true;
                            if (isVirtual)
                            {
                                if (customPaper != null)
                                {
                                    paperSize.Width = customPaper.Width;
                                    paperSize.Height = customPaper.Height;
                                }
                                _printer.PaperKind = ((DDPaperSize)paperSize).Kind;
                            }
                            else
                            {
                                _printer.PaperSize = paperSize;
                            }
                            if (customPaper == null)
                            {
                                pageSettings.PaperWidth = paperSize.Width / 100f;
                                pageSettings.PaperHeight = paperSize.Height / 100f;
                            }
                            break;
                        }
                    }

                    if (!found && customPaper != null)
                    {
                        if (isVirtual)
                            _printer.PaperKind = customPaper.Kind;
                        else
                            _printer.PaperSize = customPaper;
                    }
                }
                else
                {
                    var paperSizes = _printer.PaperSizes;
                    var count = paperSizes.Count;
                    var index = 0;
                    for (; index < count; index++)
                    {
                        var paperSize = paperSizes[index];
                        if (isVirtual)
                        {
                            if (((DDPaperSize)paperSize).Kind == PrintTypeConverter.ToGdi(pageSettings.PaperKind))
                                break;
                        }
                        else if (PrintTypeConverter.ToCommon(paperSize.Kind) == pageSettings.PaperKind)
                        {
                            break;
                        }
                    }

                    if (index != count)
                    {
                        try
                        {
                            if (isVirtual)
                                _printer.PaperKind = ((DDPaperSize)paperSizes[index]).Kind;
                            else
                                _printer.PaperKind = paperSizes[index].Kind;
                        }
                        catch (Exception)
                        {
                            throw new ReportException(string.Format(PrintingResources.PrinterNotSupportException, pageSettings.PaperKind.ToString())) { ErrorCode = ReportProcessingError.InvalidReport };
                        }
                    }
                    else
                    {
                        throw new ReportException(string.Format(PrintingResources.PrinterNotSupportException, pageSettings.PaperKind.ToString())) { ErrorCode = ReportProcessingError.InvalidReport };
                    }
                }
            }

            if (!pageSettings.DefaultPaperSource && !isVirtual)
            {
                var paperSources = _printer.PrinterSettings.PaperSources;
                var count = paperSources.Count;
                int index;
                for (index = 0; index < count; index++)
                {
                    if (PrintTypeConverter.ToCommon(paperSources[index].Kind) == pageSettings.PaperSource
                        && (GrapeCity.ActiveReports.Printing.PaperSourceKind.Custom != pageSettings.PaperSource || paperSources[index].SourceName == pageSettings.PaperSourceName))
                    {
                        break;
                    }
                }
                if (index != count)
                    _printer.DefaultPageSettings.PaperSource = paperSources[index];
            }

            if (!isVirtual)
            {
                if (pageSettings.Duplex != GrapeCity.ActiveReports.Printing.Duplex.Default)
                    _printer.DefaultPageSettings.PrinterSettings.Duplex = PrintTypeConverter.ToGdi(pageSettings.Duplex);
                if (pageSettings.Collate != PageSettings.PrinterCollate.Default)
                    _printer.DefaultPageSettings.PrinterSettings.Collate = pageSettings.Collate == PageSettings.PrinterCollate.Collate;
            }

            if (pageSettings.Orientation != PageOrientation.Default)
                _printer.Landscape = pageSettings.Orientation == PageOrientation.Landscape;
            else if (!isVirtual)
                _printer.Landscape = _printer.DefaultPageSettings.Landscape;

            return new PrinterPageSettings(_printer.Landscape, _printer.PaperWidth, _printer.PaperHeight);
        }

        /// <summary>
        /// Gets a value indicating whether to print the document in landscape.
        /// </summary>
        public bool IsLandscape(PageSettings pageSettings)
        {
            return _printer.Landscape;
        }
    }
}
