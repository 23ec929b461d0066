using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    /// <summary>
    /// Holds the paper sizes for one size source and hands out copies, so callers can edit a
    /// returned size without changing the list.
    /// </summary>
    internal class PaperSizeResolver
    {   
        /// <summary>
        /// Left null by the parameterless constructor, so any lookup before it is set throws.
        /// </summary>
        private IReadOnlyCollection<DesignPaperSize> _paperSizes;

        /// <summary>
        /// Initializes a new instance of <see cref="PaperSizeResolver"/> class.
        /// </summary>
        public PaperSizeResolver()
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="PaperSizeResolver"/> class.
        /// </summary>
        public PaperSizeResolver(List<PaperSizeInfo> paperSizeDescriptors)
        {
            InitializePaperNames(paperSizeDescriptors);
        }
        
        /// <summary>
        /// Initializes a new instance of <see cref="PaperSizeResolver"/> class.
        /// </summary>
        public PaperSizeResolver(DesignPaperSize[] paperSizeDescriptors)
        {
            this._paperSizes = paperSizeDescriptors;
        }

        /// <summary>
        /// Retrieves a list of standart paper size descriptors.
        /// </summary>
        public static List<PaperSizeInfo> GetStandartPaperSizes()
        {
            // Standard sizes plus one custom entry named CustomPaperName.
            return PaperSizesDesignerContext.GetStandardPaperSizesWithCustom(true, CustomPaperName)
                .Select(PaperSizeInfo.FromPaperSize)
                .ToList();
        }

        /// <summary>
        /// Retrieves a printer paper size descriptors.
        /// </summary>
        /// <param name="printerName">Name of the printer.</param>
        public static List<PaperSizeInfo> GetPrinterPaperSizes(string printerName)
        {
            var sizes = PaperSizesDesignerContext.GetPrinterPaperSizesWithCustom(printerName, true, CustomPaperName);
            // A missing or empty printer list gives an empty result instead of null.
            if (sizes == null || sizes.Length == 0)
                return new List<PaperSizeInfo>();

            return sizes
                .Select(PaperSizeInfo.FromPaperSize)
                .ToList();
        }

        private void InitializePaperNames(List<PaperSizeInfo> paperSizeDescriptors)
        {
            // Sizes are converted to the current global unit system once, when the resolver is
            // built.
            var unit = UnitConverter.GetGlobalUnitSystem();
            var papers = paperSizeDescriptors.Select(ps => new DesignPaperSize(ps, unit, ps.PaperKind)).ToList();
            _paperSizes = papers;
        }

        /// <summary>
        /// Gets array of paper names.
        /// </summary>
        public string[] PaperNames => _paperSizes.Select(x => x.Name).ToArray();

        /// <summary>
        /// Checks that paper size is our custom paper size.
        /// </summary>
        /// <param name="name">Name of the paper size.</param>
        /// <returns></returns>
        public bool IsOurCustomPaper(string name)
        {
            // Only the custom entry carries the shared custom name. A built-in size of the Custom
            // kind with another name is not treated as ours.
            if (string.IsNullOrWhiteSpace(name) || name != CustomPaperName)
                return false;

            var paper = _paperSizes.FirstOrDefault(x => x.Name == name && x.PaperKind==PaperKind.Custom);
            return paper != null;
        }

        /// <summary>
        /// Gets descriptor of paper size by it's name. 
        /// </summary>
        /// <param name="name">Name of the paper size.</param>
        /// <returns></returns>
        public DesignPaperSize GetPaperSize(string name)
        {
            // The first match wins when names repeat. An unknown name gives null.
            var paperSize = _paperSizes.FirstOrDefault(x => x.Name == name);
            if (paperSize == null) 
                return null;
            
            // A clone, so edits to width or height stay out of the resolver's list.
            return paperSize.Clone() as DesignPaperSize;
        }

        /// <summary>
        /// Gets descriptor of paper size by it's paper kind.
        /// </summary>
        /// <param name="paperKind">The paper kind.</param>
        /// <returns></returns>
        public DesignPaperSize GetPaperSize(PaperKind paperKind)
        {
            // The first entry of that kind wins, so several Custom sizes resolve to whichever
            // comes first.
            var paperSize = _paperSizes.FirstOrDefault(x=> x.PaperKind == paperKind);
            if (paperSize == null) 
                return null;
            
            return paperSize.Clone() as DesignPaperSize;
        }

        /// <summary>
        /// Contains our custom name for designer customer paper size.
        /// </summary>
        internal static string CustomPaperName = CommonResources.CustomPageSize;
    }
}
