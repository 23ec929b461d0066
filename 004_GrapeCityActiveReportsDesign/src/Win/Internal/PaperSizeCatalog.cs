/*
 * Builds the paper size lists shown by the designer and picks the default paper size. Standard
 * sizes are read once from PaperSizeProvider, converted to PaperSizeInfo values in hundredths of
 * an inch, and cached. Each request copies that cache and wraps the entries as DesignPaperSize, in
 * the designer's current length unit or in global units, optionally adding a custom entry. The
 * default paper size is read once, under a lock, from the printer's default page settings and then
 * reused. Sizes for a given printer come from PrinterHelper and are cached by printer name,
 * ignoring case. The alias PaperSizeService refers to this class across the project.
 */
global using PaperSizeService = GrapeCity.ActiveReports.Design.Win.Internal.PaperSizeCatalog;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Printing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class PaperSizeCatalog
    {
        /// <summary>
        /// Standard sizes, filled on the first GetPaperSizes call and not refreshed afterwards.
        /// </summary>
        private static List<PaperSizeInfo> _paperSizeDescriptors;
        /// <summary>
        /// Default size, set once by DefaultPaperSize and then returned on every read.
        /// </summary>
        private static DesignPaperSize _paperSize;

        public static DesignPaperSize DefaultPaperSize
        {
            get
            {
                // Double-checked lock: the unlocked read skips locking once the value exists, and
                // the second check inside the lock keeps two threads from both building it.
                if (_paperSize != null)
                    return _paperSize;
                lock (_mutex)
                {
                    if (_paperSize != null)
                        return _paperSize;
                    IPageSettings settings = null;
                    // A temporary report and document are created only to reach the printer's
                    // default page settings; both are disposed before the size is built.
                    using (PageReport pageReport = new PageReport())
                    {
                        using (PageDocument pageDocument = new PageDocument(pageReport))
                        {
                            // Any exception while reading the printer settings leaves settings
                            // null, and GetPaperSize then builds the fallback size.
                            try
                            {
                                settings = pageDocument.Printer.DefaultPageSettings;
                            }
                            catch
                            {
                            }
                        }
                    }

                    // The result is cached even when it is the fallback, so printer changes made
                    // later are not picked up.
                    _paperSize = GetPaperSize(settings);
                }

                return _paperSize;
            }
        }

        /// <summary>
        /// A printer size whose kind appears in the standard list returns that entry in the current
        /// unit. Otherwise a size is built from the printer's own name and dimensions, or from the
        /// fallback when settings are null.
        /// </summary>
        private static DesignPaperSize GetPaperSize(IPageSettings printerSettings)
        {
            DesignPaperSize paperSize = null;
            if (printerSettings?.PaperSize != null)
            {
                // a descriptor with paperKind = 0 shouldn't be used;
                if (printerSettings?.PaperSize?.Kind != PaperKind.Custom)
                    paperSize = PaperSizes.FirstOrDefault(x => x.PaperKind == printerSettings.PaperSize.Kind);
            }
            if (paperSize != null)
                return paperSize;

            var descriptor = GetDefaultPaperSize(printerSettings);
            var unit = GetCurrentLengthUnit();
            return new DesignPaperSize(descriptor, unit, descriptor.PaperKind);
        }

        /// <summary>
        /// With null settings, returns a Custom size of 850 by 1100 hundredths of an inch (8.5 by
        /// 11 in), named for the printer default. Otherwise it copies the printer's paper name,
        /// width, height and raw kind. If that throws, it copies the first standard size, and if
        /// the standard list is empty it returns the same 8.5 by 11 default.
        /// </summary>
        internal static PaperSizeInfo GetDefaultPaperSize(IPageSettings printerDefaultPageSettings)
        {
            if (printerDefaultPageSettings == null)
                return CreateDefaultPaperSize();
            try
            {
                var descriptor = new PaperSizeInfo(printerDefaultPageSettings.PaperSize.PaperName, (decimal)printerDefaultPageSettings.PaperSize.Width, (decimal)printerDefaultPageSettings.PaperSize.Height, (PaperKind)printerDefaultPageSettings.PaperSize.RawKind);
                return descriptor;
            }
            catch
            {
            }
            var standardPaperDescriptor = GetPaperSizes(false).FirstOrDefault();
            if (standardPaperDescriptor == null)
                return CreateDefaultPaperSize();
            return new PaperSizeInfo(standardPaperDescriptor.PaperName, standardPaperDescriptor.Width, standardPaperDescriptor.Height, standardPaperDescriptor.PaperKind);
        }

        private static PaperSizeInfo CreateDefaultPaperSize()
        {
            return new PaperSizeInfo(PrinterDefaultString, 850, 1100, PaperKind.Custom);
        }

        /// <summary>
        /// Reads the property value as a PaperKind name; a null or unparsable value returns null.
        /// The search includes the custom entry, so the value Custom maps to it unless a standard
        /// size has that kind. The found size is wrapped in the current length unit.
        /// </summary>
        internal static DesignPaperSize GetPredefinedPaperSize(CustomPropertyDefinition paperKindCustomProperty)
        {
            var pageName = (string)paperKindCustomProperty?.Value;
            if (!Enum.TryParse<PaperKind>(pageName, out var paperKind))
                return null;
            var size = GetPaperSizes(true).FirstOrDefault(x => x.PaperKind == paperKind);
            return size == null ? null : new DesignPaperSize(size, GetCurrentLengthUnit(), paperKind);
        }

        public static DesignPaperSize GetPaperSize(Length width, Length height)
        {
            // An empty name makes the comparer ignore names, so the first standard size with
            // matching width and height wins whatever it is called.
            var paperSize = PaperSizes.FirstOrDefault(ps => PaperSizeComparer.CompareSizes(string.Empty, ps, width, height));
            // With no match, the result is a Custom size with the requested dimensions and the
            // name resolved for Custom.
            if (paperSize == null)
                paperSize = new DesignPaperSize(PaperSizeNameResolver.ResolvePaperName(PaperKind.Custom), width, height, PaperKind.Custom);
            return paperSize;
        }

        /// <summary>
        /// Uses the designer culture service's unit when one is registered; otherwise the static
        /// DefaultLengthUnit, which is inches unless reassigned.
        /// </summary>
        private static Length.Unit GetCurrentLengthUnit()
        {
            if (!(GlobalServices.Instance.GetService(typeof(DesignerCultureService)) is DesignerCultureService designerCultureService))
            {
                return DefaultLengthUnit;
            }
            return designerCultureService.DefaultLengthUnit;
        }

        public static readonly string PrinterDefaultString = CommonResources.PRINTERDEFAULT;

        public static readonly string CustomPaperString = CommonResources.CustomPageSize;

        public static Length.Unit DefaultLengthUnit = Length.Unit.Inches;

        /// <summary>
        /// CustomWidth and CustomHeight are in hundredths of an inch and are read each time a
        /// custom descriptor is built, so changes affect only later calls.
        /// </summary>
        public static decimal CustomWidth = 850;

        public static decimal CustomHeight = 1100;

        /// <summary>
        /// Guards only the initialization inside DefaultPaperSize.
        /// </summary>
        private static object _mutex = new object();

        /// <summary>
        /// A new list is built on every read, and it has no custom entry.
        /// </summary>
        public static List<DesignPaperSize> PaperSizes
        {
            get
            {
                var unit = GetCurrentLengthUnit();
                var sizes = GetPaperSizes(false).Select(ps => new DesignPaperSize(ps, unit, ps.PaperKind)).ToList();
                return sizes;
            }
        }

        /// <summary>
        /// Returns a copy of the cache, so callers can insert or add entries without changing it.
        /// The custom entry is appended only when addCustom is true and onlyOne is false.
        /// </summary>
        public static List<PaperSizeInfo> GetPaperSizes(bool addCustom, bool onlyOne = false)
        {
            // cache user sizes.
            if (_paperSizeDescriptors == null)
            {
                var descriptors = new PaperSizeProvider().GetPaperSizes();
                _paperSizeDescriptors = PaperSizeConverter.ConvertToPaperSizes(descriptors);
            }
            
            var list = new List<PaperSizeInfo>(_paperSizeDescriptors);
            if (addCustom && !onlyOne)
                list.Add(GetCustomDescriptor());
            return list;
        }

        internal static PaperSizeInfo GetCustomDescriptor()
        {
            return new PaperSizeInfo(CustomPaperString, CustomWidth, CustomHeight, PaperKind.Custom);
        }

        #region Printer paper sizes
        /// <summary>
        /// Holds each printer's size list under its name, ignoring case; nothing here removes
        /// entries.
        /// </summary>
        private static readonly Dictionary<string, List<PaperSizeInfo>> _printerPaperSizesCache = new(StringComparer.OrdinalIgnoreCase);

        public static string GetDefaultPrinter()
        {
            return PrinterHelper.GetDefaultPrinter();
        }

        public static bool IsDefaultPrinterExists
        {
            get
            {
                // Checks the full installed-printer list, which includes the default printer.
                var installedPrinters = PrinterHelper.GetInstalledPrinters();
                // True only when a default printer name is reported and the installed list is
                // non-empty; it does not check that the default name appears in that list.
                return !string.IsNullOrEmpty(GetDefaultPrinter()) && installedPrinters != null && installedPrinters.Count > 0;
            }
        }

        /// <summary>
        /// Returns the installed printers other than the default, sorted by name ignoring case, or
        /// an empty array when none are installed.
        /// </summary>
        public static string[] GetInstalledPrinters()
        {
            var printers = PrinterHelper.GetInstalledPrinters();
            if (printers == null || printers.Count == 0)
                return Array.Empty<string>();

            var defaultPrinter = GetDefaultPrinter();

            return printers.Where(p => !string.Equals(p, defaultPrinter, StringComparison.OrdinalIgnoreCase))
                .OrderBy(p => p, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        public static List<PaperSizeInfo> GetPrinterPaperSizes(string printerName)
        {
            // An empty or null name returns a new empty list that is not cached.
            if (string.IsNullOrEmpty(printerName))
                return new List<PaperSizeInfo>();

            if (_printerPaperSizesCache.TryGetValue(printerName, out var cached))
                return cached;

            // Whatever PrinterHelper returns, including null or an empty list, is stored. Later
            // calls for that name return the same list instance, so changes a caller makes to it
            // are seen by later callers.
            var result = PrinterHelper.GetPaperSizesForPrinter(printerName);
            if (!_printerPaperSizesCache.ContainsKey(printerName))
                _printerPaperSizesCache[printerName] = result;

            return result;
        }

        /// <summary>
        /// Unlike GetPrinterPaperSizes, this queries the printer on every call and returns null,
        /// not an empty array, when it reports no sizes.
        /// </summary>
        public static DesignPaperSize[] GetPrinterSupportedPaperSizes(string printerName)
        {
            var sizes = PrinterHelper.GetPaperSizesForPrinter(printerName);
            return sizes?.Count > 0 ? sizes.Select(d => d.ToDesignPaperSize()).ToArray() : null;
        }
        #endregion

        /// <summary>
        /// Sizes are converted from hundredths to inches, so a width of 850 becomes 8.5 in. The
        /// custom entry is always first.
        /// </summary>
        public static DesignPaperSize[] GetStandardPaperSizes()
        {
            var sizes = GetPaperSizes(false);
            sizes.Insert(0, GetCustomDescriptor());

            return sizes.Select(d => new DesignPaperSize(d.PaperName,
                new Length(Convert.ToDouble(d.Width) / 100, Length.Unit.Inches),
                new Length(Convert.ToDouble(d.Height) / 100, Length.Unit.Inches),
                d.PaperKind)).ToArray();
        }

        /// <summary>
        /// Same entries as GetStandardPaperSizes but converted to the global unit, with the custom
        /// entry placed first or last. A given custom name renames that entry but keeps its width,
        /// height and kind.
        /// </summary>
        public static DesignPaperSize[] GetStandardPaperSizesWithCustom(bool customFirst = true, string customPaperName = null)
        {
            var sizes = GetPaperSizes(false);
            PaperSizeInfo customPaperDescriptor = GetCustomDescriptor();
            if (!string.IsNullOrEmpty(customPaperName))
                customPaperDescriptor = new PaperSizeInfo(customPaperName, customPaperDescriptor.Width, customPaperDescriptor.Height, customPaperDescriptor.PaperKind);
            if (customFirst)
                sizes.Insert(0, customPaperDescriptor);
            else
                sizes.Add(customPaperDescriptor);
            return sizes.Select(d => new DesignPaperSize(d.PaperName,
                LengthUnitConverter.ConvertToGlobalUnits(new Length(Convert.ToDouble(d.Width) / 100, Length.Unit.Inches)),
                LengthUnitConverter.ConvertToGlobalUnits(new Length(Convert.ToDouble(d.Height) / 100, Length.Unit.Inches)),
                d.PaperKind)).ToArray();
        }

        /// <summary>
        /// Returns an empty array, with no custom entry, when the printer has no sizes. The
        /// printer's sizes are converted to global units, while the custom entry is converted
        /// through ToDesignPaperSize.
        /// </summary>
        public static DesignPaperSize[] GetPrinterPaperSizesWithCustom(string printerName, bool customFirst = true, string customPaperName = null)
        {
            var sizes = GetPrinterPaperSizes(printerName);
            if (sizes == null || sizes.Count == 0)
                return Array.Empty<DesignPaperSize>();

            PaperSizeInfo customPaperDescriptor = GetCustomDescriptor();
            if (!string.IsNullOrEmpty(customPaperName))
                customPaperDescriptor = new PaperSizeInfo(customPaperName, customPaperDescriptor.Width, customPaperDescriptor.Height, customPaperDescriptor.PaperKind);

            var designSizes = sizes.Select(d => new DesignPaperSize(d.PaperName,
                LengthUnitConverter.ConvertToGlobalUnits(new Length(Convert.ToDouble(d.Width) / 100, Length.Unit.Inches)),
                LengthUnitConverter.ConvertToGlobalUnits(new Length(Convert.ToDouble(d.Height) / 100, Length.Unit.Inches)),
                d.PaperKind)).ToList();

            var customDesignSize = customPaperDescriptor.ToDesignPaperSize();
            if (customFirst)
                designSizes.Insert(0, customDesignSize);
            else
                designSizes.Add(customDesignSize);

            return designSizes.ToArray();
        }

        // paperName can be null
        public static PaperKind? FindPaperKind(string paperName, DesignPaperSize[] paperSizes)
        {
            if (string.IsNullOrEmpty(paperName) || paperSizes == null || paperSizes.Length == 0)
                return null;
            // Takes the first size whose name matches exactly, case included, and returns null
            // when none matches.
            var designPaperSize = paperSizes.FirstOrDefault(x => x.Name == paperName);

            return designPaperSize?.PaperKind;
        }
    }
}
