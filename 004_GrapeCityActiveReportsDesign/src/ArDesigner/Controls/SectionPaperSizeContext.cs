using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using PaperKind = System.Drawing.Printing.PaperKind;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Controls
{
    /// <summary>
    /// Wraps a single <see cref="PageSizeContext"/> instance per Page Setup dialog session,
    /// converting between GDI <see cref="PaperSize"/> objects for the UI and Report's
    /// <see cref="DesignPaperSize"/> objects for all data operations.
    /// Maintains a DesignPaperSize-to-PaperSize cache so that the UI can resolve back to
    /// the report paper size: there is always a GDI paper size for every available report paper size.
    /// </summary>
    internal sealed class SectionPaperSizeContext
    {
        /// <summary>
        /// The inner context holds the report paper sizes. Index i in _cachedGdiSizes always
        /// mirrors index i in its AvailablePaperSizes.
        /// </summary>
        private readonly PageSizeContext _inner;
        private PaperSize? _currentGdiPaper;
        private PaperSize[] _cachedGdiSizes = Array.Empty<PaperSize>();

        public SectionPaperSizeContext()
        {
            _inner = new PageSizeContext(CommonResources.CUSTOMPAPER, isLetterSizedRequired: false);
            // Fill the GDI list at once, so AvailablePaperSizes and CurrentPaper are set before
            // any caller reads them.
            RebuildCache();
        }

        public SizeSourceDescriptor SizeSourceDescriptor
        {
            get => _inner.SizeSourceDescriptor;
            set
            {
                _inner.SizeSourceDescriptor = value;
                // A new source brings new report sizes, so the GDI list and the current selection
                // are rebuilt.
                RebuildCache();
            }
        }

        // UI consumers expect GDI PaperSize. Returned array is stable, safe to
        // use as a selection key until the cache is rebuilt.
        public PaperSize[] AvailablePaperSizes => _cachedGdiSizes;

        // PaperSize instance corresponding to UI combobox
        public PaperSize? CurrentPaper => _currentGdiPaper;

        public string[] GetAvailableSizeSourceNames()
        {
            return _inner.GetAvailableSizeSourceNames();
        }

        public string GetSelectedSizeSourceName()
        {
            return _inner.GetSelectedSizeSourceName();
        }

        public static List<object> GetAvailablePaperSources()
        {
            // The printer-default entry always comes first. If the printer settings can't be read,
            // it is the only entry.
            List<object> paperSources = new() { PaperKindLookup.PrinterDefaultString };

            try
            {
                using PrintDocument printDoc = new();

                foreach (PaperSource printerSource in printDoc.PrinterSettings.PaperSources)
                    paperSources.Add(printerSource);
            }
            catch (Exception)
            {
            }

            return paperSources;
        }

        /// <summary>
        /// Resolves the GDI <see cref="PaperSize"/> from the UI combobox, then tells
        /// <see cref="PageSizeContext"/> which <see cref="DesignPaperSize"/> to use.<br/>
        /// Uses a three-pass location: exact reference → RawKind dimension match → fallback.
        /// </summary>
        public void SetCurrentPaper(PaperSize gdiPaper)
        {
            if (gdiPaper is null)
                return;

            // This relies on ConvertToGdi keeping order, so index i here and in _cachedGdiSizes
            // name the same paper size.
            DesignPaperSize[] designSizes = _inner.AvailablePaperSizes;
            // assuming gdiPaper has same references to PrinterSetting
            for (int i = 0; i < _cachedGdiSizes.Length; i++)
            {
                if (ReferenceEquals(_cachedGdiSizes[i], gdiPaper))
                {
                    _currentGdiPaper = _cachedGdiSizes[i];
                    _inner.SetCurrentPaper(designSizes[i]);
                    return;
                }
            }

            // assuming gdiPaper has different references to PrinterSetting
            for (int i = 0; i < _cachedGdiSizes.Length; i++)
            {
                // A size from another PaperSize list matches by RawKind. All Custom entries share
                // one kind, so for them width and height, in hundredths of an inch, must match
                // too.
                if (_cachedGdiSizes[i].RawKind == gdiPaper.RawKind
                    && (gdiPaper.Kind != PaperKind.Custom
                        || (_cachedGdiSizes[i].Width == gdiPaper.Width
                            && _cachedGdiSizes[i].Height == gdiPaper.Height)))
                {
                    _currentGdiPaper = _cachedGdiSizes[i];
                    _inner.SetCurrentPaper(designSizes[i]);
                    return;
                }
            }

            // With no match, the UI shows this paper, but the report's current paper size stays
            // unchanged.
            _currentGdiPaper = gdiPaper;
        }

        /// <summary>
        /// Switches paper size source, then converts the returned DesignPaperSize back to GDI,
        /// restoring the currently selected size if it exists in the new source.
        /// </summary>
        public void ChangeSizeSource(SizeSourceDescriptor? newDescriptor)
        {
            if (newDescriptor is null)
                return;

            // This must run before the inner source switch, so the switch starts from the custom
            // dimensions shown in the UI.
            SyncCustomDimensionsToInner();

            _inner.ChangeSizeSource(newDescriptor);
            // rebuild gdi types
            RebuildCache();
        }

        public async Task ChangeSizeSourceAsync(SizeSourceDescriptor? newDescriptor)
        {
            if (newDescriptor is null)
                return;

            SyncCustomDimensionsToInner();

            await _inner.ChangeSizeSourceAsync(newDescriptor);
            RebuildCache();
        }

        private void SyncCustomDimensionsToInner()
        {
            // Sync Custom dimensions from GDI back to DesignPaperSize before copying.
            if (_currentGdiPaper is null || _currentGdiPaper.Kind != PaperKind.Custom)
                return;

            DesignPaperSize? currentDesign = _inner.CurrentPaper;
            if (currentDesign is null || currentDesign.PaperKind != GrapeCity.ActiveReports.Printing.PaperKind.Custom)
                return;

            // GDI sizes are hundredths of an inch, so a Width of 850 becomes 8.5 inches.
            currentDesign.Width = new PageReportModel.Length(_currentGdiPaper.Width / 100f, PageReportModel.Length.Unit.Inch);
            currentDesign.Height = new PageReportModel.Length(_currentGdiPaper.Height / 100f, PageReportModel.Length.Unit.Inch);
        }

        // Rebuilds the GDI paper sizes from the report paper sizes
        // and restores the selection according to the new references.
        private void RebuildCache()
        {
            DesignPaperSize[] designSizes = _inner.AvailablePaperSizes;

            _cachedGdiSizes = ConvertToGdi(designSizes);

            DesignPaperSize? design = _inner.CurrentPaper;
            if (design is null)
            {
                // With no report paper selected, take the first size, or null when the source has
                // none.
                _currentGdiPaper = _cachedGdiSizes.FirstOrDefault();
                return;
            }

            for (int i = 0; i < designSizes.Length; i++)
            {
                if (ReferenceEquals(designSizes[i], design))
                {
                    _currentGdiPaper = _cachedGdiSizes[i];
                    return;
                }
            }

            // fallback if there are differences in references
            PaperKind kind = (PaperKind)design.PaperKind;
            // Same kind but a different instance. A Custom entry takes the report's dimensions,
            // rounded to the nearest hundredth of an inch, so 5.829 in becomes 583.
            for (int i = 0; i < _cachedGdiSizes.Length; i++)
            {
                if (_cachedGdiSizes[i].Kind == kind)
                {
                    if (kind == PaperKind.Custom)
                    {
                        _cachedGdiSizes[i].Width = (int)(design.Width.ToInches() * 100f + 0.5f);
                        _cachedGdiSizes[i].Height = (int)(design.Height.ToInches() * 100f + 0.5f);
                    }

                    _currentGdiPaper = _cachedGdiSizes[i];
                    return;
                }
            }

            _currentGdiPaper = _cachedGdiSizes.FirstOrDefault();
        }

        // old references become obsolete
        private static PaperSize[] ConvertToGdi(DesignPaperSize[] designSizes)
        {
            // Each call creates new PaperSize objects, so arrays from earlier calls no longer pass
            // the reference test in SetCurrentPaper. Dimensions are truncated, so 8.499 in becomes
            // 849.
            return designSizes.Select(ds => new PaperSize(
                ds.Name,
                (int)(ds.Width.ToInches() * 100f),
                (int)(ds.Height.ToInches() * 100f)
            ) { RawKind = (int)ds.PaperKind }).ToArray();
        }
    }
}
