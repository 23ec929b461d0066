/*
 * Holds the result of laying out a report: the pages produced so far, kept in a synchronized list,
 * plus the report state, master report, metadata and evaluation message taken from the ReportState
 * given to the constructor. Pages arrive through SetPages, which can report progress after each
 * page and can be stopped by its callback. Dispose releases the ReportState.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class LayoutTree :
        ILayoutTree, IDisposable
    {
        private readonly SynchronizedPageList<ILayoutPage> _pages;
        private IReport _report;
        private IMetadataDictionary _metadata;
        private string _evalMessage;
        private ReportState _state;

        public LayoutTree(ReportState reportState, string evalMessage)
        {
            State = reportState;
            MasterReport = reportState.Report;
            MetadataDictionary = reportState.Metadata;
            _pages = new SynchronizedPageList<ILayoutPage>(this);
            EvaluationMessage = evalMessage;
        }

        /// <summary>
        /// Each page is added before the callback sees it, so a callback returning false stops the
        /// loop but keeps that page, and no further pages are pulled from the sequence. LayoutState
        /// receives a zero-based index; for example, PageNumber 3 gives 2.
        /// </summary>
        public void SetPages(ITargetDevice targetDevice, IEnumerable<ILayoutPage> pages, LayoutNotificationCallback callback)
        {
            foreach (var page in pages)
            {
                _pages.Add(page);
                if (callback != null)
                {
                    if (!callback(new LayoutState(this, targetDevice, page.PageNumber - 1)))
                    {
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Disposing the tree disposes the ReportState it was built with, which State and the
        /// metadata came from.
        /// </summary>
        public void Dispose() => State.Dispose();

        public ReportState State
        {
            get => _state;
            private set => _state = value;
        }

        public IReport MasterReport
        {
            get => _report;
            private set => _report = value;
        }
        /// <summary>
        /// Out-of-range indexes, negative ones included, return null instead of throwing.
        /// </summary>
        public ILayoutPage this[int index]
            => index >= 0 && index < PageCount ?
               _pages[index] :
               null;
        public IEnumerable<ILayoutPage> Pages => _pages;
        public int PageCount => _pages.Count;
        public IMetadataDictionary MetadataDictionary
        {
            get => _metadata;
            private set => _metadata = value;
        }

        public string EvaluationMessage
        {
            get => _evalMessage;
            private set => _evalMessage = value;
        }
    }
}
