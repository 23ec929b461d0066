/*
 * Presents a page-size model in GDI terms for a paper-size combo box: each design paper size from
 * the wrapped context is turned into a PaperSize measured in hundredths of an inch, kept in an
 * array whose indexes line up with the inner AvailablePaperSizes. RebuildCache refreshes that
 * array and the current GDI paper whenever the inner list can change: at construction, on
 * descriptor assignment and after a size-source change. SetCurrentPaper goes the other way,
 * finding the index of a GDI selection and selecting the inner size at that index. Before a
 * size-source change, custom GDI dimensions are pushed into the inner custom size so they carry
 * over.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Controls
{
    /// <summary>
    /// Wraps <see cref="PageSizeContext"/> with GDI <see cref="PaperSize"/> translation.
    /// </summary>
    internal sealed class SectionPaperSizeContext
    {
        private readonly PageSizeContext _inner;
        private PaperSize _currentGdiPaper;
        /// <summary>
        /// Index i matches index i of _inner.AvailablePaperSizes as of the last RebuildCache;
        /// SetCurrentPaper relies on this.
        /// </summary>
        private PaperSize[] _cachedGdiSizes = Array.Empty<PaperSize>();

        public SectionPaperSizeContext()
        {
            _inner = new PageSizeContext(CommonResources.CUSTOMPAPER, true);
            // Without this the cache stays empty and CurrentPaper stays null until the first
            // size-source change.
            RebuildCache();
        }

        /// <summary>Gets or sets the current paper size source descriptor.</summary>
        public SizeSourceDescriptor SizeSourceDescriptor
        {
            get => _inner.SizeSourceDescriptor;
            // Unlike ChangeSizeSource, this does not copy custom GDI dimensions into the inner
            // context before the switch.
            set { _inner.SizeSourceDescriptor = value; RebuildCache(); }
        }

        /// <summary>Returns the available GDI paper sizes for the combo box.</summary>
        public PaperSize[] AvailablePaperSizes => _cachedGdiSizes;

        /// <summary>Gets the current GDI paper size.</summary>
        public PaperSize CurrentPaper => _currentGdiPaper;

        public string[] GetAvailableSizeSourceNames() => _inner.GetAvailableSizeSourceNames();
        public string GetSelectedSizeSourceName() => _inner.GetSelectedSizeSourceName();

        public static List<object> GetAvailablePaperSources()
        {
            // The first entry is the default-printer string, followed by the printer's PaperSource
            // objects, which is why the list is typed as object. If reading printer settings
            // throws, the list holds only the first entry.
            var list = new List<object> { Win.Internal.PaperSizeCatalog.PrinterDefaultString };
            try
            {
                using var doc = new PrintDocument();
                foreach (PaperSource src in doc.PrinterSettings.PaperSources)
                    list.Add(src);
            }
            catch (Exception) { }
            return list;
        }

        public void SetCurrentPaper(PaperSize? gdiPaper)
        {
            // A null selection changes nothing.
            if (gdiPaper == null) return;
            // Match against cached GDI sizes to find the corresponding index
            var innerSizes = _inner.AvailablePaperSizes;
            // An exact reference match means the PaperSize came from AvailablePaperSizes, so index
            // i also names the inner size.
            for (int i = 0; i < _cachedGdiSizes.Length; i++)
            {
                if (ReferenceEquals(_cachedGdiSizes[i], gdiPaper))
                {
                    _currentGdiPaper = _cachedGdiSizes[i];
                    _inner.SetCurrentPaper(innerSizes[i]);
                    return;
                }
            }
            // Fallback: match by kind + dimensions
            for (int i = 0; i < _cachedGdiSizes.Length; i++)
            {
                // Any non-custom kind matches on RawKind alone. Custom also needs equal width and
                // height, so a custom 850 x 1100 does not select a cached custom 800 x 1000.
                if (_cachedGdiSizes[i].RawKind == gdiPaper.RawKind &&
                    (gdiPaper.Kind != PaperKind.Custom || (_cachedGdiSizes[i].Width == gdiPaper.Width && _cachedGdiSizes[i].Height == gdiPaper.Height)))
                {
                    _currentGdiPaper = _cachedGdiSizes[i];
                    _inner.SetCurrentPaper(innerSizes[i]);
                    return;
                }
            }
            // With no match, the GDI paper is kept as given but the inner selection is left
            // unchanged, so the two can differ.
            _currentGdiPaper = gdiPaper;
        }

        public void ChangeSizeSource(SizeSourceDescriptor? newDescriptor)
        {
            if (newDescriptor == null) return;
            // Runs before the switch so the inner context carries the current custom width and
            // height into the new source.
            SyncCustomDimensionsToInner();
            _inner.ChangeSizeSource(newDescriptor);
            RebuildCache();
        }

        public async Task ChangeSizeSourceAsync(SizeSourceDescriptor? newDescriptor)
        {
            if (newDescriptor == null) return;
            SyncCustomDimensionsToInner();
            await _inner.ChangeSizeSourceAsync(newDescriptor);
            // The rebuild waits for the inner change, so cached sizes and CurrentPaper stay stale
            // until the task completes.
            RebuildCache();
        }

        private void SyncCustomDimensionsToInner()
        {
            // Push the current custom GDI paper dimensions into the inner context
            // so that a size source change keeps them.
            if (_currentGdiPaper == null || _currentGdiPaper.Kind != PaperKind.Custom) return;
            var currentInner = _inner.CurrentPaper;
            // Both sides must be Custom. Otherwise there are no free dimensions to copy.
            if (currentInner == null || currentInner.PaperKind != Printing.PaperKind.Custom) return;
            // Converts hundredths of an inch to inches: a width of 850 becomes 8.5 inches.
            currentInner.Width = new Length(_currentGdiPaper.Width / 100f, Length.Unit.Inches);
            currentInner.Height = new Length(_currentGdiPaper.Height / 100f, Length.Unit.Inches);
        }

        private void RebuildCache()
        {
            var innerSizes = _inner.AvailablePaperSizes;
            _cachedGdiSizes = ConvertToGdi(innerSizes);

            // Map current paper
            var innerCurrent = _inner.CurrentPaper;
            if (innerCurrent == null)
            {
                // Falls back to the first cached size, or null when the list is empty.
                _currentGdiPaper = _cachedGdiSizes.FirstOrDefault();
                return;
            }

            // Find matching GDI paper
            for (int i = 0; i < innerSizes.Length; i++)
            {
                if (ReferenceEquals(innerSizes[i], innerCurrent))
                {
                    _currentGdiPaper = _cachedGdiSizes[i];
                    return;
                }
            }

            var kind = innerCurrent.PaperKind;
            for (int i = 0; i < _cachedGdiSizes.Length; i++)
            {
                // Compares two different PaperKind enums by their numeric values, so matching
                // relies on both using the same numbers.
                if ((int)_cachedGdiSizes[i].Kind == (int)kind)
                {
                    // Update width/height for custom paper
                    if (kind == Printing.PaperKind.Custom)
                    {
                        // Custom entries take the inner dimensions, rounded to the nearest
                        // hundredth of an inch: 8.5 inches gives 850.5 and becomes 850.
                        _cachedGdiSizes[i].Width = (int)(innerCurrent.Width.ToInches() * 100 + 0.5f);
                        _cachedGdiSizes[i].Height = (int)(innerCurrent.Height.ToInches() * 100 + 0.5f);
                    }
                    _currentGdiPaper = _cachedGdiSizes[i];
                    return;
                }
            }

            _currentGdiPaper = _cachedGdiSizes.FirstOrDefault();
        }

        private static PaperSize[] ConvertToGdi(DesignPaperSize[] designSizes)
            => designSizes.Select(ds => new PaperSize(ds.Name, (int)(ds.Width.ToInches() * 100f), (int)(ds.Height.ToInches() * 100f))
                { RawKind = (int)ds.PaperKind }).ToArray();
    }
}
