/*
 * Holds the state shared while one report renders: the report, the target device, section page
 * ranges, root metadata, the page counter, the completion flag and the cumulative-aggregate store.
 * The constructor registers its PageInformationProvider as the report's IPageInformationService,
 * replacing any earlier one. Dispose clears the section ranges and unregisters that service only
 * if it is still the registered one. Page increments are atomic, and TotalPageCount scales the
 * count by the number of themes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class ReportState : IDisposable
    {
        /// <summary>
        /// Seeded with each cumulative expression and the name of its data set; it starts empty
        /// when the report has no ReportStore.
        /// </summary>
        public readonly CumulativeAggregates.CumulativeStateStore CumulativeStates;
        private bool _isCompleted;
        private int _pageCount;
        private readonly object _syncRoot = new object();

        public ReportState(IReport report, ITargetDevice targetDevice)
        {
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }

            if (targetDevice == null)
            {
                throw new ArgumentNullException("targetDevice");
            }

            this.Report = report;
            this.TargetDevice = targetDevice;
            this.Sections = new SectionPageRanges();
            this.Metadata = new MetadataDictionary(".Root", null);

            var store = (ReportStore)report.GetService(typeof(ReportStore));
            // With no ReportStore, report items are kept by default, so forks hold their pages.
            this.PageInformationService = new PageInformationProvider(this, store?.HasReportItemsReferences ?? true);
            var container = report.GetService(typeof(IServiceContainer)) as IServiceContainer;
            container?.ReplaceService<IPageInformationService>(PageInformationService);

            var r = report.GetService(typeof(Report)) as Report;
            // Without a Report service the theme count is 0, which TotalPageCount treats as 1.
            this.ThemeCount = r?.Themes.Count ?? 0;
            this.CollateBy = report.GetCollation();

            this.CumulativeStates =
                new CumulativeAggregates.CumulativeStateStore(store?.GetCumulativeExpressionsWithDataSets() ?? Enumerable.Empty<(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Expression, string ContainingDataSetName)>());
        }

        public IMetadataDictionary Metadata { get; private set; }
        public IReport Report { get; private set; }
        public ITargetDevice TargetDevice { get; set; }
        public PageInformationProvider PageInformationService { get; private set; }
        public int ThemeCount { get; private set; }
        public CollateBy CollateBy { get; private set; }

        public bool IsCompleted
        {
            get => _isCompleted;
            set
            {
                lock (_syncRoot)
                {
                    _isCompleted = true;
                }
            }
        }

        public int PageCount => _pageCount;
        /// <summary>
        /// For example, 12 pages with 3 themes gives 36, and with 0 themes gives 12.
        /// </summary>
        public int TotalPageCount => _pageCount * Math.Max(1, ThemeCount);

        /// <summary>
        /// The increment is atomic so concurrent increments are not lost; reads of PageCount take
        /// no lock.
        /// </summary>
        public void IncrementPageCount()
        {
            Interlocked.Increment(ref _pageCount);
        }

        public SectionPageRanges Sections { get; private set; }

        public void Dispose()
        {
            Sections.Clear();
            DisposeInternal();
        }

        private void DisposeInternal()
        {
            var container = Report.GetService(typeof(IServiceContainer)) as IServiceContainer;

            if (container != null)
            {
                // The service is removed only when it is still this state's provider, so a
                // provider registered later by another ReportState stays in place.
                if (Report.GetService(typeof(IPageInformationService)) as IPageInformationService == this.PageInformationService)
                {
                    container.RemoveService(typeof(IPageInformationService));
                }
            }
        }
    }

    /// <summary>
    /// Maps each section to the first page number recorded for it and the highest page number seen
    /// so far.
    /// </summary>
    internal sealed class SectionPageRanges
    {
        private readonly IDictionary<ISectionRegion, PageRange> _infos = new Dictionary<ISectionRegion, PageRange>();

        public void Clear()
        {
            _infos.Clear();
        }

        /// <summary>
        /// The start is fixed by the first call and the end only grows; calls with pages 3, 5 and 4
        /// leave the range at 3..5.
        /// </summary>
        public void UpdatePageRange(ISectionRegion region, int pageNumber)
        {
            if (region == null)
            {
                throw new ArgumentNullException("region");
            }

            PageRange value;

            if (!_infos.TryGetValue(region, out value))
            {
                value = new PageRange(pageNumber, pageNumber);
            }
            else
            {
                value = new PageRange(value.Start, Math.Max(value.End, pageNumber));
            }

            _infos[region] = value;
        }

        /// <summary>
        /// Returns false with a default range when the region was never recorded; a null region
        /// throws.
        /// </summary>
        public bool GetPageRange(ISectionRegion region, out PageRange range)
        {
            if (region == null)
            {
                throw new ArgumentNullException("region");
            }

            return _infos.TryGetValue(region, out range);
        }
    }

    /// <summary>
    /// Start and End are inclusive page numbers; Invalid (-1,-1) marks an unknown range.
    /// </summary>
    internal struct PageRange
    {
        public readonly int Start;
        public readonly int End;
        public static readonly PageRange Invalid = new PageRange(-1, -1);

        public PageRange(int start, int end)
        {
            this.Start = start;
            this.End = end;
        }
    }
}
