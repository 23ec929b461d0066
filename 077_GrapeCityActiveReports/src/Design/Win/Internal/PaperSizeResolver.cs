/*
 * Builds the list of paper sizes that the designer offers and answers lookups by name or by paper
 * kind. The list comes from PaperSizeService without its printer default entry, with a custom
 * entry put first and sized like the service's default paper. Both GetPaperSize overloads return
 * clones. This lets callers such as the page settings model resize a sheet without changing the
 * shared list. The static GetPaperKind searches the service's own listing instead of this list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Printing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    class PaperSizeResolver
    {
        internal static string CustomPaperName = CommonResources.CustomPageSize;
        internal const PaperKind DefaultEnPaper = PaperKind.Letter;

        private IReadOnlyCollection<DesignPaperSize> _paperSizes;

        public PaperSizeResolver()
        {
            InitializePaperNames();
        }

        private void InitializePaperNames()
        {
            // Drops the printer default entry and inserts the custom entry at index 0. PaperNames
            // keeps this order.
            var paperSizes = PaperSizeService.PaperSizes.Where(a => !string.Equals(a.Name, PaperSizeService.PrinterDefaultString)).ToList();
            var customPagePaperSize = new DesignPaperSize(CustomPaperName,
                                                        PaperSizeService.DefaultPaperSize.Width,
                                                        PaperSizeService.DefaultPaperSize.Height,
                                                        PaperKind.Custom);
            paperSizes.Insert(0, customPagePaperSize);

            _paperSizes = paperSizes;
        }

        public string[] PaperNames { get { return this._paperSizes.Select(a => a.Name).ToArray(); } }

        /// <summary>
        /// Blank names are never custom. Any name that GetPaperKind cannot find counts as custom.
        /// </summary>
        public static bool IsCustomPaper(string paperName)
        {
            if (string.IsNullOrWhiteSpace(paperName))
                return false;

            return GetPaperKind(paperName) == PaperKind.Custom;
        }

        /// <summary>
        /// Returns null when no name matches exactly. On a match it returns a clone, so callers can
        /// change its sides safely.
        /// </summary>
        public DesignPaperSize GetPaperSize(string paperSizeName)
        {
            var name = paperSizeName;
            var val = this._paperSizes.FirstOrDefault(b => b.Name == name);
            if (val == null)
                return null;
            return val.Clone() as DesignPaperSize;
        }

        /// <summary>
        /// The custom entry sits first in the list, so asking for PaperKind.Custom always returns
        /// that entry.
        /// </summary>
        public DesignPaperSize GetPaperSize(PaperKind paperKind)
        {
            var kind = paperKind;
            var paperSize = this._paperSizes.FirstOrDefault(b => b.PaperKind == kind);
            if (paperSize == null)
                return null;
            return paperSize.Clone() as DesignPaperSize;
        }

        public static PaperKind GetPaperKind(string paperName)
        {
            var name = paperName;
            // Only the service listing is searched here, so the inserted custom name is not found
            // and resolves to Custom.
            var paperSize = PaperSizeService.GetPaperSizes(true, false).FirstOrDefault(b => b.PaperName == name);
            if (paperSize == null || paperSize.PaperKind == PaperKind.Custom)
                return PaperKind.Custom;
            return paperSize.PaperKind;
        }
    }
}
