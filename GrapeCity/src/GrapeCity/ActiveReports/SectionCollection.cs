/*
 * Holds a report's sections in layout order: report header, page header, group headers, detail,
 * group footers, page footer, report footer. While the report is initializing, Add(Section) parks
 * sections in a pending list, and they are merged into that order when initialization completes.
 * At other times the add and insert methods and the header/footer pair helpers place sections
 * directly, creating them through the designer host when the report is sited. ReadXml checks the
 * nesting of a saved layout, reconciles the current sections against it, then reads attributes and
 * controls by position. Every insert and removal notifies the report and raises Changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Xml;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports
{
    /// <summary>
    /// The <see cref="SectionCollection"/> serves as a container for the sections.
    /// </summary>
    public class SectionCollection : CollectionBase, IDisposable, IEnumerable
    {
        /// <summary>
        /// The default heights are parsed with the invariant culture, so the decimal separator in
        /// the resource text is read the same way under any current culture.
        /// </summary>
        internal static readonly float DEFAULT_PAGEHF_HEIGHT = float.Parse(Resources.DefaultPageHeaderFooterHeight, System.Globalization.CultureInfo.InvariantCulture);
        internal static readonly float DEFAULT_GROUPHF_HEIGHT = float.Parse(Resources.DefaultGroupHeaderFooterHeight, System.Globalization.CultureInfo.InvariantCulture);
        internal static readonly float DEFAULT_REPORTHF_HEIGHT = float.Parse(Resources.DefaultReportHeaderFooterHeight, System.Globalization.CultureInfo.InvariantCulture);
        /// <summary>
        /// Upper limit on group headers. Insert(int, SectionType, string) and InsertGroupHF count
        /// the existing GroupHeader instances and throw once 32 are already present.
        /// </summary>
        internal const int GroupsCount = 32;
        /// <summary>
        /// Fallback names used when no designer host creates the section. The group names get a
        /// numeric suffix through GetNewSectionName(string); the page and report names are used as
        /// is.
        /// </summary>
        private static readonly string DefaultPageheaderName = Resources.DefaultPageHeaderName;
        private static readonly string DefaultPagefooterName = Resources.DefaultPageFooterName;
        private static readonly string DefaultReportheaderName = Resources.DefaultReportHeaderName;
        private static readonly string DefaultReportfooterName = Resources.DefaultReportFooterName;
        private static readonly string DefaultGroupheaderName = Resources.DefaultGroupHeaderName;
        private static readonly string DefaultGroupfooterName = Resources.DefaultGroupFooterName;
        /// <summary>
        /// Buffer for sections passed to Add(Section) while the report reports Initializing. It is
        /// replaced by a fresh list on InitializationStarted and merged into the collection on
        /// InitializationCompleted.
        /// </summary>
        private IList<Section> _initializingCollection = new List<Section>();
        private bool _disposed;
        private readonly SectionReport _report;

        /// <summary>
        /// This event is raised when <see cref="SectionCollection"/> is changed.
        /// </summary>
        public event EventHandler Changed;

        internal bool m_bPrintDetailFlag;
        /// <summary>
        /// Set through LockShape; while true, CheckLock makes the public add, insert, remove and
        /// clear methods throw.
        /// </summary>
        private bool _isLocked;
        private DesignTimeSupport _designTimeHelper;

        /// <summary>
        /// Subscribes to the report's initialization events so buffered sections can be merged
        /// later; Dispose removes both subscriptions.
        /// </summary>
        internal SectionCollection(SectionReport report)
            : base()
        {
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }
            _report = report;
            _report.InitializationStarted += OnReportInitializationStarted;
            _report.InitializationCompleted += OnReportInitializationCompleted;
        }

        /// <summary>
        /// Releases all resources used by this component.
        /// </summary>
        public void Dispose()
        {
            // The flag makes Dispose run once; a second call does nothing.
            if (!_disposed)
            {
                _disposed = true;
                if (_report != null)
                {
                    _report.InitializationStarted -= OnReportInitializationStarted;
                    _report.InitializationCompleted -= OnReportInitializationCompleted;
                }

                if (_initializingCollection != null)
                {
                    // Iterates over a copy because removing items from a List<T> while enumerating
                    // it would throw InvalidOperationException.
                    foreach (var section in new List<Section>(_initializingCollection))
                    {
                        _initializingCollection.Remove(section);
                        section.Dispose();
                    }
                }

                // This foreach goes through the overridden GetEnumerator, which enumerates a
                // snapshot array, so disposing cannot disturb the iteration.
                foreach (Section section in this)
                {
                    section.Dispose();
                }
            }
        }

        /// <summary>
        /// Merges the sections buffered during initialization into the current list. A first pass
        /// finds which single-instance sections already exist and where the detail slot is. A
        /// second pass places each buffered section in canonical position, skipping single-instance
        /// types that are already present.
        /// </summary>
        private void OnReportInitializationCompleted(object sender, SectionReport.ReportInitializationEventArgs e)
        {
            if (_initializingCollection == null || _initializingCollection.Count == 0)
            {
                return;
            }

            // detailIndex is the slot where group headers and the detail go; lastGroupHeaderIndex,
            // despite its name, is the slot for the next group footer.
            int detailIndex = -1;
            int lastGroupHeaderIndex = -1;
            bool hasDetail = false;
            bool hasRH = false;
            bool hasRF = false;
            bool hasPH = false;
            bool hasPF = false;

            // The detail slot is the Detail's index, or the index of the first footer-type section
            // seen before any Detail. For [PH, GH, GF, PF], GF at index 2 sets detailIndex to 2.
            for (int index = 0; index < Count; index++)
            {
                switch (this[index].Type)
                {
                    case SectionType.ReportHeader:
                        hasRH = true;
                        break;
                    case SectionType.PageHeader:
                        hasPH = true;
                        break;
                    case SectionType.Detail:
                        detailIndex = index;
                        hasDetail = true;
                        break;
                    case SectionType.PageFooter:
                        hasPF = true;
                        break;
                    case SectionType.ReportFooter:
                        hasRF = true;
                        break;
                }

                if (this[index].Type == SectionType.GroupFooter || this[index].Type == SectionType.PageFooter || this[index].Type == SectionType.ReportFooter)
                {
                    if (detailIndex == -1)
                    {
                        detailIndex = 0;
                        if (index > 0)
                        {
                            detailIndex = index;
                        }
                    }
                }
            }

            // With no detail and no footer the slot is the end of the list, for example 2 for [RH,
            // PH], and 0 for an empty list.
            if (detailIndex == -1 && Count > 0)
            {
                detailIndex = Count;
            }
            else if (detailIndex == -1)
            {
                detailIndex = 0;
            }

            //Check for Local Detail
            if (hasDetail && e.UseLocalDetail)
            {
                // With UseLocalDetail the existing Detail is dropped so the buffered one takes its
                // place; detailIndex now points at the gap it left. The removal goes through the
                // CollectionBase hooks, so SectionRemoving, SectionRemoved and Changed are raised.
                List.RemoveAt(detailIndex);
                hasDetail = false;
            }

            // Buffered sections are handled in the order they were added. Each insert before the
            // detail slot moves detailIndex one step right, so the detail always stays after the
            // headers.
            int count = _initializingCollection.Count;
            for (int i = 0; i < count; i++)
            {
                var section = _initializingCollection[i];
                switch (section.Type)
                {
                    case SectionType.ReportHeader:
                        if (!hasRH)
                        {
                            // The public Insert is used, so each merge step is lock-checked and
                            // fires the insert hooks.
                            Insert(0, section);
                            detailIndex++;
                            hasRH = true;
                        }
                        break;
                    case SectionType.PageHeader:
                        if (!hasPH)
                        {
                            // The page header goes directly after a report header when one exists,
                            // otherwise first.
                            int index = hasRH ? 1 : 0;
                            Insert(index, section);
                            detailIndex++;
                            hasPH = true;
                        }
                        break;
                    case SectionType.GroupHeader:
                        // Group headers go at the detail slot, and the slot then advances. With
                        // detailIndex 1, GH1 lands at 1 and GH2 at 2, keeping buffered order ahead
                        // of the detail.
                        Insert(detailIndex, section);
                        detailIndex++;
                        break;
                    case SectionType.Detail:
                        if (!hasDetail)
                        {
                            Insert(detailIndex, section);
                            hasDetail = true;
                            // Footers placed after this Detail start right behind it.
                            lastGroupHeaderIndex = detailIndex + 1;
                        }
                        break;
                    case SectionType.GroupFooter:
                        // Without a Detail, footers start at the detail slot. With an already
                        // existing Detail they start one past it. Each footer then goes after the
                        // previous one, so buffered footer order is preserved.
                        if (lastGroupHeaderIndex == -1 && !hasDetail)
                        {
                            lastGroupHeaderIndex = detailIndex;
                        }

                        if (lastGroupHeaderIndex == -1 && hasDetail)
                        {
                            lastGroupHeaderIndex = detailIndex + 1;
                        }

                        Insert(lastGroupHeaderIndex, section);
                        lastGroupHeaderIndex++;
                        break;
                    case SectionType.PageFooter:
                        if (!hasPF)
                        {
                            // A page footer is placed before the report footer, which is the last
                            // element when present; otherwise it is appended.
                            if (hasRF)
                            {
                                Insert(Count - 1, section);
                            }
                            else
                            {
                                Add(section);
                            }
                            hasPF = true;
                        }
                        break;
                    case SectionType.ReportFooter:
                        if (!hasRF)
                        {
                            Add(section);
                            hasRF = true;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Each initialization starts with an empty buffer, so sections buffered in an earlier
        /// round are not merged again through this list.
        /// </summary>
        private void OnReportInitializationStarted(object sender, EventArgs e)
        {
            _initializingCollection = new List<Section>();
        }

        /// <summary>
        /// DesignTimeSupport is created on first use, tied to the owning report.
        /// </summary>
        private DesignTimeSupport DesignHelper
        {
            get { return _designTimeHelper ?? (_designTimeHelper = new DesignTimeSupport(_report)); }
        }

        /// <summary>
        /// Builds the section list used while the report is serializing. A section is kept when it
        /// is itself one of the container's components and is not inherited. For the Detail slot of
        /// a report whose MasterReport is false, the first Detail found among the components stands
        /// in for it. Kept sections are arranged with the same placement rules as the
        /// initialization merge, and duplicate single-instance types are dropped.
        /// </summary>
        private ICollection SectionsForSerialization(ICollection components)
        {
            int detailIndex = 0;
            int lastGroupHeaderIndex = -1;
            bool hasDetail = false;
            bool hasRH = false;
            bool hasRF = false;
            bool hasPH = false;
            bool hasPF = false;
            var result = new ArrayList();
            for (int i = 0; i < Count; i++)
            {
                var section = this.List[i] as Section;
                bool find = false;
                foreach (IComponent component in components)
                {
                    if (section == component && !DesignHelper.IsInherited(component))
                    {
                        find = true;
                        break;
                    }

                    if (section.Type == SectionType.Detail && component is Section && (component as Section).Type == SectionType.Detail)
                    {
                        if (!_report.MasterReport)
                        {
                            section = component as Section;
                            find = true;
                            break;
                        }
                    }
                }

                // Sections with no matching component, such as inherited ones, are left out of the
                // result.
                if (!find)
                {
                    continue;
                }

                // Placement works on the result list. For [RH, PH, GH, D, GF, PF, RF]: RH goes to
                // 0 and detailIndex becomes 1. PH goes to 1 and detailIndex becomes 2. GH goes to
                // 2 and detailIndex becomes 3. D goes to 3, with footers starting at 4. GF goes to
                // 4. PF and RF are appended, giving the same order back.
                switch (section.Type)
                {
                    case SectionType.ReportHeader:
                        if (hasRH)
                        {
                            continue;
                        }
                        result.Insert(0, section);
                        detailIndex++;
                        hasRH = true;
                        break;
                    case SectionType.PageHeader:
                        if (hasPH)
                        {
                            continue;
                        }

                        if (hasRH)
                        {
                            result.Insert(1, section);
                        }
                        else
                        {
                            result.Insert(0, section);
                        }
                        detailIndex++;
                        hasPH = true;
                        break;
                    case SectionType.GroupHeader:
                        result.Insert(detailIndex, section);
                        detailIndex++;
                        break;
                    case SectionType.Detail:
                        if (hasDetail)
                        {
                            continue;
                        }

                        result.Insert(detailIndex, section);
                        hasDetail = true;
                        lastGroupHeaderIndex = detailIndex + 1;
                        break;
                    case SectionType.GroupFooter:
                        // A group footer met before any Detail goes at the detail slot.
                        if (lastGroupHeaderIndex == -1 && !hasDetail)
                        {
                            lastGroupHeaderIndex = detailIndex;
                        }

                        result.Insert(lastGroupHeaderIndex, section);
                        lastGroupHeaderIndex++;
                        break;
                    case SectionType.PageFooter:
                        if (hasPF)
                        {
                            continue;
                        }

                        if (hasRF)
                        {
                            // The page footer is put before the report footer already at the end
                            // of the result.
                            result.Insert(result.Count - 1, section);
                        }
                        else
                        {
                            result.Add(section);
                        }
                        hasPF = true;
                        break;
                    case SectionType.ReportFooter:
                        if (hasRF)
                        {
                            continue;
                        }

                        result.Add(section);
                        hasRF = true;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Each section goes through Add(Section), so each is lock-checked and buffered while the
        /// report is initializing.
        /// </summary>
        internal void AddRange(params Section[] sections)
        {
            foreach (var section in sections)
            {
                Add(section);
            }
        }

        /// <summary>
        /// This method is used to add a new section to a <see cref="SectionReportModel.Section"/> collection.
        /// </summary>
        /// <param name="type">One of the <see cref="SectionType"/> values.</param>
        /// <param name="name">The name of the section.</param>
        public Section Add(SectionType type, string name)
        {
            CheckLock();
            // Appends by inserting at Count. This path writes to the list directly even while the
            // report is initializing, unlike Add(Section).
            var section = Insert(Count, type, name);
            section.StyleSheet = _report._styleSheet;
            return section;
        }

        /// <summary>
        /// This method is used to add a new section to a <see cref="SectionReportModel.Section"/> collection.
        /// </summary>
        /// <param name="section">Section to add.</param>
        public int Add(Section section)
        {
            CheckLock();
            section.StyleSheet = _report._styleSheet;
            var index = -1;
            // During initialization the section is only buffered and -1 is returned. The insert
            // hooks do not fire until InitializationCompleted places it.
            if (!_report.Initializing)
            {
                index = List.Add(section);
            }
            else
            {
                _initializingCollection.Add(section);
            }

            // The report back-reference and the controls' report are set whether the section was
            // listed or buffered.
            section._report = _report;
            section.Controls.SetReport();
            return index;
        }

        /// <summary>
        /// This method is used to insert a section to a <see cref="SectionReportModel.Section"/> collection.
        /// </summary>
        /// <param name="index">The index at which section must be inserted.</param>
        /// <param name="section">Section to insert.</param>
        public void Insert(int index, Section section)
        {
            CheckLock();
            section._report = _report;
            // A section already in the list is moved: it is removed, then reinserted. Both steps
            // fire the remove and insert hooks, so Changed is raised twice.
            if (List.Contains(section))
            {
                int currentIndex = List.IndexOf(section);
                if (currentIndex != index)
                {
                    List.RemoveAt(currentIndex);
                    // The index is clamped after the removal shrinks the list. With 3 sections,
                    // moving the first one to index 3 leaves Count 2, so it is inserted at 2, the
                    // end.
                    if (index > Count)
                    {
                        index = Count;
                    }

                    List.Insert(index, section);
                }
            }
            else
            {
                section.StyleSheet = _report._styleSheet;
                // A new section is inserted as is; an index below 0 or above Count makes
                // CollectionBase throw ArgumentOutOfRangeException.
                List.Insert(index, section);
            }

            section.Controls.SetReport();
        }

        /// <summary>
        /// Creates a section of type T. When the report is sited and its site offers an
        /// IDesignerHost, the host creates the component, with the given name or a host-chosen one
        /// when name is null. Otherwise a plain instance is constructed.
        /// </summary>
        private T CreateSection<T>(string name)
            where T : Section, new()
        {
            IDesignerHost host = null;
            IComponent comp = _report;
            if (comp != null)
            {
                if (comp.Site != null)
                {
                    host = comp.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                }
            }

            T section;
            if (host != null)
            {
                if (name != null)
                {
                    section = (T)host.CreateComponent(typeof(T), name);
                }
                else
                {
                    section = (T)host.CreateComponent(typeof(T));
                }
            }
            else
            {
                section = new T();
            }

            return section;
        }

        /// <summary>
        /// This method is used to add a new section to a <see cref="SectionReportModel.Section"/> collection.
        /// </summary>
        /// <param name="index">The index at which section must be inserted.</param>
        /// <param name="type">One of the <see cref="SectionType"/> values.</param>
        /// <param name="name">The name of the section.</param>
        public Section Insert(int index, SectionType type, string name)
        {
            // Creates a section of the requested type and inserts it at index. A group header is
            // refused once 32 exist, and a type outside the seven section kinds throws.
            CheckLock();
            Section section;
            switch (type)
            {
                case SectionType.Detail:
                    section = CreateSection<Detail>(name);
                    break;
                case SectionType.GroupFooter:
                    section = CreateSection<GroupFooter>(name);
                    break;
                case SectionType.GroupHeader:
                    {
                        int groupsCount = 0;
                        int count = Count;
                        for (int i = 0; i < count; i++)
                        {
                            if (List[i] is GroupHeader)
                            {
                                groupsCount++;
                            }
                        }

                        if (groupsCount >= GroupsCount)
                        {
                            throw new ReportException(Resources.SectionException5) { ErrorCode = ReportProcessingError.InvalidReport };
                        }
                    }
                    section = CreateSection<GroupHeader>(name);
                    break;
                case SectionType.PageFooter:
                    section = CreateSection<PageFooter>(name);
                    break;
                case SectionType.PageHeader:
                    section = CreateSection<PageHeader>(name);
                    break;
                case SectionType.ReportFooter:
                    section = CreateSection<ReportFooter>(name);
                    break;
                case SectionType.ReportHeader:
                    section = CreateSection<ReportHeader>(name);
                    break;
                default:
                    {
                        throw new ReportException(Resources.SectionException6) { ErrorCode = ReportProcessingError.InvalidReport };
                    }
            }

            section.Name = name;
            section._report = _report;

            section.Controls.SetReport();
            section.StyleSheet = _report._styleSheet;
            // The insert goes straight into the list, so OnInsertComplete raises SectionAdded and
            // Changed at once.
            List.Insert(index, section);
            return section;
        }

        /// <summary>
        /// Changed is raised with null event arguments, so handlers must not rely on them.
        /// </summary>
        internal void FireChanged()
        {
            if (Changed != null)
            {
                Changed.Invoke(this, null);
            }
        }

        /// <summary>
        /// This property is used to access the section in the <see cref="SectionReportModel.Section"/> collection by its index.
        /// </summary>
        /// <param name="index">The index of the section to be accessed.</param>
        /// <returns>In C#, this property is the indexer for the SectionCollection class.</returns>
        public Section this[int index]
        {
            // A cast over the underlying list; an out-of-range index throws
            // ArgumentOutOfRangeException.
            get { return (Section)List[index]; }
        }

        /// <summary>
        /// This property is used to access the section in the <see cref="SectionReportModel.Section"/> collection by its name.
        /// </summary>
        /// <param name="name">The name of the section to be accessed.</param>
        /// <returns>In C#, this property is the indexer for the SectionCollection class.</returns>
        public Section this[string name]
        {
            // Linear search returning the first section whose Name equals the argument under
            // ordinal, case-sensitive string equality, or null when none matches. It walks the
            // overridden enumerator, so during serialization it searches only the serialization
            // set.
            get
            {
                foreach (Section s in this)
                {
                    if (s.Name == name)
                    {
                        return s;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// True when any section reachable through the enumerator has the given type.
        /// </summary>
        private bool SectionTypeExists(SectionType secType)
        {
            foreach (Section s in this)
            {
                if (s.Type == secType)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds a report header at the front and a report footer at the end, unless a report header
        /// already exists. The footer is not checked separately. The given names are used only when
        /// a designer host creates the components. Without a host, the resource defaults are used.
        /// </summary>
        private void InsertReportHF(string reportHName, string reportFName)
        {
            CheckLock();
            if (SectionTypeExists(SectionType.ReportHeader))
            {
                return;
            }

            IDesignerHost host = null;
            var comp = _report;

            if (comp != null)
            {
                var site = comp.Site;
                if (site != null)
                {
                    host = site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                }
            }

            IComponentChangeService changeSvc = null;
            // The Sections property descriptor of the report is needed for the change
            // notifications; if the host, the change service or the descriptor is missing, the
            // notifications are skipped and only the list changes.
            var headerProp = TypeDescriptor.GetProperties(_report)["Sections"];

            Section section;
            if (host != null)
            {
                if (reportHName != null)
                {
                    section = host.CreateComponent(typeof(ReportHeader), reportHName) as Section;
                }
                else
                {
                    section = host.CreateComponent(typeof(ReportHeader)) as Section;
                }

                changeSvc = host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            }
            else
            {
                section = new ReportHeader();
                section.Name = DefaultReportheaderName;
            }

            section._report = _report;
            section.StyleSheet = _report._styleSheet;
            if (changeSvc != null && headerProp != null)
            {
                // The changing notification is raised after the header is created but before
                // anything is inserted; the changed notification follows both inserts.
                changeSvc.OnComponentChanging(_report, headerProp);
            }

            List.Insert(0, section);
            if (host != null)
            {
                if (reportFName != null)
                {
                    section = host.CreateComponent(typeof(ReportFooter), reportFName) as Section;
                }
                else
                {
                    section = host.CreateComponent(typeof(ReportFooter)) as Section;
                }
            }
            else
            {
                section = new ReportFooter();
                section.Name = DefaultReportfooterName;
            }

            section._report = _report;
            section.StyleSheet = _report._styleSheet;
            List.Add(section);
            if (changeSvc != null && headerProp != null)
            {
                changeSvc.OnComponentChanged(_report, headerProp, null, null);
            }
        }

        /// <summary>
        /// This method is used to insert the Report Header and Footer Sections to the <see cref="SectionCollection"/>.
        /// </summary>
        public void InsertReportHF()
        {
            InsertReportHF(null, null);
        }

        /// <summary>
        /// This method is used to insert the Page Header and Footer Sections to the <see cref="SectionCollection"/>.
        /// </summary>
        public void InsertPageHF()
        {
            InsertPageHF(null, null);
        }

        /// <summary>
        /// Adds a page header and a page footer, unless a page header already exists. Both sections
        /// are created first, then inserted between the change notifications. The given names apply
        /// only when a designer host is present.
        /// </summary>
        private void InsertPageHF(string headerName, string footerName)
        {
            CheckLock();
            if (SectionTypeExists(SectionType.PageHeader))
            {
                return;
            }

            IDesignerHost host = null;
            IComponentChangeService changeSvc = null;
            var comp = _report;
            if (comp != null && comp.Site != null)
            {
                host = comp.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                if (host != null)
                {
                    changeSvc = host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                }
            }

            var headerProp = TypeDescriptor.GetProperties(_report)["Sections"];

            Section section = null;
            if (host != null)
            {
                if (headerName != null)
                {
                    section = host.CreateComponent(typeof(PageHeader), headerName) as PageHeader;
                }
                else
                {
                    section = host.CreateComponent(typeof(PageHeader)) as PageHeader;
                }
            }
            else
            {
                section = new PageHeader();
                section.Name = DefaultPageheaderName;
            }

            section._report = _report;

            section.StyleSheet = _report._styleSheet;

            Section footerSection;
            if (host != null)
            {
                if (footerName != null)
                {
                    footerSection = host.CreateComponent(typeof(PageFooter), footerName) as PageFooter;
                }
                else
                {
                    footerSection = host.CreateComponent(typeof(PageFooter)) as PageFooter;
                }
            }
            else
            {
                footerSection = new PageFooter();
                footerSection.Name = DefaultPagefooterName;
            }

            footerSection._report = _report;

            footerSection.StyleSheet = _report._styleSheet;

            if (changeSvc != null && headerProp != null)
            {
                changeSvc.OnComponentChanging(_report, headerProp);
            }

            // With a report header, the page header goes to index 1 and the footer before the last
            // element, where InsertReportHF puts the report footer. For [RH, D, RF]: PH is
            // inserted at 1, giving [RH, PH, D, RF], then PF at 3, giving [RH, PH, D, PF, RF].
            if (SectionTypeExists(SectionType.ReportHeader))
            {
                List.Insert(1, section);
                List.Insert(List.Count - 1, footerSection);
            }
            else
            {
                // Without a report header, the page header goes first and the footer is appended.
                List.Insert(0, section);
                List.Add(footerSection);
            }

            if (changeSvc != null && headerProp != null)
            {
                changeSvc.OnComponentChanged(_report, headerProp, null, null);
            }
        }

        /// <summary>
        /// This method is used to insert a Group Header and Footer Section to the <see cref="SectionCollection"/>.
        /// </summary>
        public void InsertGroupHF()
        {
            InsertGroupHF(null, null);
        }

        /// <summary>
        /// This method is used to insert a Group Header and Footer Section to the <see cref="SectionCollection"/>.
        /// </summary>
        /// <param name="grHeaderName">Name of the group header.</param>
        /// <param name="grFooterName">Name of the group footer.</param>
        public void InsertGroupHF(string grHeaderName, string grFooterName)
        {
            // Adds a new innermost group: the header goes right before the detail and the footer
            // right after it. For [PH, GH1, D, GF1, PF] the detail index is 2. GH2 goes to 2, and
            // GF2 goes to 2+2=4, giving [PH, GH1, GH2, D, GF2, GF1, PF].
            CheckLock();
            bool hasDetail;
            // The insertion point is taken before the group limit check, from the current list.
            int detailIndex = GetDetailSectionIndex(out hasDetail);

            //Check for Max Groups
            int count = Count;
            int groupsCount = 0;
            for (int i = 0; i < count; i++)
            {
                if (List[i] is GroupHeader)
                {
                    groupsCount++;
                }
            }

            if (groupsCount >= GroupsCount)
            {
                throw new ReportException(Resources.SectionException8) { ErrorCode = ReportProcessingError.InvalidReport };
            }

            // Without a host, the caller's names are used, or else the next numbered default name.
            var host = DesignHelper.Host;
            GroupHeader groupHeader;
            if (host != null)
            {
                if (grHeaderName != null)
                {
                    groupHeader = host.CreateComponent(typeof(GroupHeader), grHeaderName) as GroupHeader;
                }
                else
                {
                    groupHeader = host.CreateComponent(typeof(GroupHeader)) as GroupHeader;
                }
            }
            else
            {
                groupHeader = new GroupHeader();
                groupHeader.Name = grHeaderName ?? GetNewSectionName(DefaultGroupheaderName);
            }

            groupHeader._report = _report;
            groupHeader.StyleSheet = _report._styleSheet;

            GroupFooter groupFooter;
            if (host != null)
            {
                if (grFooterName != null)
                {
                    groupFooter = host.CreateComponent(typeof(GroupFooter), grFooterName) as GroupFooter;
                }
                else
                {
                    groupFooter = host.CreateComponent(typeof(GroupFooter)) as GroupFooter;
                }
            }
            else
            {
                groupFooter = new GroupFooter();
                groupFooter.Name = grFooterName ?? GetNewSectionName(DefaultGroupfooterName);
            }

            groupFooter._report = _report;
            groupFooter.StyleSheet = _report._styleSheet;

            // Both inserts run inside the callback given to DesignHelper.UpdateCollection for the
            // Sections property.
            DesignHelper.UpdateCollection(_report, "Sections", prop =>
            {
                List.Insert(detailIndex, groupHeader);
                if (hasDetail)
                {
                    List.Insert(detailIndex + 2, groupFooter);
                }
                else
                {
                    // Without a Detail the footer goes straight after the header. For [PH, PF] the
                    // index is 1, so GH goes to 1 and GF to 2, giving [PH, GH, GF, PF].
                    List.Insert(detailIndex + 1, groupFooter);
                }
            });
        }

        /// <summary>
        /// Returns the index of the first Detail or footer-type section, whichever comes first.
        /// hasDetail is true only when that section is the Detail itself. When no such section
        /// exists it returns 0, not Count, so for [RH, PH] new groups go to the front.
        /// </summary>
        private int GetDetailSectionIndex(out bool hasDetail)
        {
            int count = Count;
            hasDetail = false;
            for (int i = 0; i < count; i++)
            {
                if (((Section)List[i]).Type == SectionType.Detail)
                {
                    hasDetail = true;
                }

                if (((Section)List[i]).Type == SectionType.Detail || ((Section)List[i]).Type == SectionType.GroupFooter || ((Section)List[i]).Type == SectionType.PageFooter || ((Section)List[i]).Type == SectionType.ReportFooter)
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// This method returns the position of the section in the collection.
        /// </summary>
        /// <param name="section">The Section for which the index is to be generated.</param>
        /// <returns>The index of the section in the <see cref="SectionCollection"/>.</returns>
        public int IndexOf(Section section)
        {
            return List.IndexOf(section);
        }

        /// <summary>
        /// This method is used to copy the section to an array.
        /// </summary>
        /// <param name="sections">A one-dimensional Array that is the destination of the elements copied from this <see cref="SectionCollection"/>.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Section[] sections, int index)
        {
            List.CopyTo(sections, index);
        }

        /// <summary>
        /// Ordinal lookup by name over the underlying list, not the enumerator, so the
        /// serialization filter never applies; returns -1 when nothing matches.
        /// </summary>
        internal int IndexOf(string sectionName)
        {
            for (int i = 0; i < List.Count; i++)
            {
                if (((Section)List[i]).Name == sectionName)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the pattern followed by one more than the highest numeric suffix found on
        /// existing names that start with the pattern. For pattern P and names P1, P3 and Pa, the
        /// highest suffix is 3, so the result is P4. With no numbered match, the result is P1.
        /// </summary>
        private string GetNewSectionName(string pattern)
        {
            int counter = 0;
            for (int i = 0; i < Count; i++)
            {
                int val;
                if (this[i].Name.StartsWith(pattern))
                {
                    if (int.TryParse(this[i].Name.Substring(pattern.Length), out val))
                    {
                        if (val > counter)
                        {
                            counter = val;
                        }
                    }
                }
            }

            counter++;
            return pattern + counter;
        }

        /// <summary>
        /// This method is used to get a new name for a section before actually inserting it in a <see cref="SectionCollection"/>.
        /// </summary>
        /// <param name="sectionType">One of the <see cref="SectionType"/> values.</param>
        /// <returns>A new name for a section</returns>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method is for internal use only. It is not intended to be called by your code, and may be removed in a future version.")]
        public string GetNewSectionName(SectionType sectionType)
        {
            // Group types get the next numbered name, and page and report types get their fixed
            // default name. No name is generated for Detail.
            string name = "";
            switch (sectionType)
            {
                case SectionType.GroupHeader:
                    name = GetNewSectionName(DefaultGroupheaderName);
                    break;
                case SectionType.GroupFooter:
                    name = GetNewSectionName(DefaultGroupfooterName);
                    break;
                case SectionType.PageHeader:
                    name = DefaultPageheaderName;
                    break;
                case SectionType.PageFooter:
                    name = DefaultPagefooterName;
                    break;
                case SectionType.ReportHeader:
                    name = DefaultReportheaderName;
                    break;
                case SectionType.ReportFooter:
                    name = DefaultReportfooterName;
                    break;
            }
            return name;
        }

        /// <summary>
        /// This method is used to remove a section from the <see cref="SectionCollection"/>.
        /// </summary>
        /// <param name="section">The instance of the Section to be removed.</param>
        public void Remove(Section section)
        {
            // A section that is not in the collection is ignored. A found one is removed and its
            // component destroyed through RemoveSection.
            int index = List.IndexOf(section);
            if (index != -1)
            {
                RemoveSection(index);
            }
        }

        /// <summary>
        /// This method is used to remove a section from the <see cref="SectionCollection"/>.
        /// </summary>
        /// <param name="index">Index of the section to be removed.</param>
        public void Remove(int index)
        {
            // An out-of-range index makes the list lookup in RemoveSection throw.
            RemoveSection(index);
        }

        /// <summary>
        /// Removes the section at the given index and destroys its component.
        /// </summary>
        /// <param name="index">Index to remove</param>
        private void RemoveSection(int index)
        {
            // The component is captured before removal because the index will no longer refer to
            // it. The removal runs in the UpdateCollection callback, and the component is
            // destroyed afterwards.
            CheckLock();
            var component = (IComponent)List[index];
            DesignHelper.UpdateCollection(_report, "Sections", prop =>
            {
                List.RemoveAt(index);
            });

            DesignHelper.DestroyComponent(component);
        }

        /// <summary>
        /// This method is used to remove all sections from the <see cref="SectionCollection"/>.
        /// </summary>
        public void Clear()
        {
            // Walks from the end so each RemoveAt leaves the indices still to be visited
            // unchanged. Inherited sections are kept. Unlike Remove, the removed components are
            // not destroyed.
            CheckLock();
            DesignHelper.UpdateCollection(_report, "Sections", prop =>
            {
                for (var i = Count - 1; i >= 0; i--)
                {
                    if (!DesignHelper.IsInherited(List[i] as IComponent))
                    {
                        List.RemoveAt(i);
                    }
                }
            });
        }

        /// <summary>
        /// This method is used to find if a particular section exists in the collection.
        /// </summary>
        /// <param name="section">The section to search for.</param>
        /// <returns><b>True</b> if the section exists in the collection; otherwise, <b>false</b></returns>
        public bool Contains(Section section)
        {
            return List.Contains(section);
        }

        /// <summary>
        /// The setter copies the flag to every section and its controls present at that moment.
        /// Sections added later do not receive it from here.
        /// </summary>
        internal bool LockShape
        {
            get { return _isLocked; }
            set
            {
                _isLocked = value;
                foreach (Section s in this)
                {
                    s._bShapeLocked = value;
                    var controls = s.Controls;
                    if (controls != null)
                    {
                        controls._bShapeLocked = value;
                    }
                }
            }
        }

        private void CheckLock()
        {
            if (_isLocked)
            {
                throw new ReportException(Resources.SectionException9) { ErrorCode = ReportProcessingError.InvalidReport };
            }
        }

        /// <summary>
        /// This method is called after a section has been inserted in the <see cref="SectionCollection"/>.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            // CollectionBase calls this after every list insert, including moves and merges. It
            // reapplies the report style sheet, raises SectionAdded with the final index, then
            // raises Changed.
            base.OnInsertComplete(index, value);
            ((Section)value).StyleSheet = _report._styleSheet;
            _report.OnSectionAdded(new SectionEventArgs(value as Section, index));
            FireChanged();
        }

        /// <summary>
        /// This method is called after a section has been removed from the <see cref="SectionCollection"/>.
        /// </summary>
        protected override void OnRemoveComplete(int index, object value)
        {
            // Raises SectionRemoved after the section has left the list, then raises Changed.
            base.OnRemoveComplete(index, value);
            if (_report != null)
            {
                _report.OnSectionRemoved(new SectionEventArgs(value as Section, index));
            }

            FireChanged();
        }

        /// <summary>
        /// This method is called before a section is removed from the <see cref="SectionCollection"/>.
        /// </summary>
        protected override void OnRemove(int index, object value)
        {
            // SectionRemoving is raised while the section is still in the list at the given index.
            if (_report != null)
            {
                _report.OnSectionRemoving(new SectionEventArgs(value as Section, index));
            }

            base.OnRemove(index, value);
        }

        /// <summary>
        /// Loads the section layout from the children of sectParent. It first checks the nesting,
        /// then adds or removes report, page and group sections until the collection has the same
        /// shape. Finally it reads each section's attributes and controls from the node at the same
        /// position.
        /// </summary>
        internal void ReadXml(XmlNode sectParent)
        {
            // The section count before loading decides later whether sections are renamed.
            int origSecCount = Count;
            int groupSecs = 0;
            bool hasRODataRI = false;

            int count = sectParent.ChildNodes.Count;
            if (count == 0)
            {
                // An empty Sections node resets the collection to a Detail named Detail plus a
                // page header and footer, giving [PH, D, PF].
                DesignHelper.UpdateCollection(_report, "Sections", prop =>
                    {
                        List.Clear();
                        Add(SectionType.Detail, "Detail");
                        InsertPageHF();
                    });
                return;
            }

            XmlNode[] nodes = new XmlNode[count];
            SectionType[] nTypes = new SectionType[count];
            string[] nNames = new string[count];

            int i;
            for (i = 0; i < count; i++)
            {
                XmlNode child = sectParent.ChildNodes[i];
                // Every child must carry Name and Type attributes; the type text is mapped through
                // Section.TypeNameToType.
                string name = child.Attributes.GetNamedItem("Name").InnerXml;
                SectionType tp = Section.TypeNameToType(child.Attributes.GetNamedItem("Type").InnerXml);

                nodes[i] = child;
                nTypes[i] = tp;
                nNames[i] = name;
            }

            // The nesting check allows an optional RH and PH, any number of group headers, exactly
            // one Detail, one group footer per header, a PF if and only if there is a PH, and an
            // RF if and only if there is an RH. [RH, GH, D, GF, RF] passes, and [PH, D] fails
            // because its PF is missing.
            i = 0;
            if (nTypes[i] == SectionType.ReportHeader)
            {
                hasRODataRI = true;
                i++;
            }

            bool hasPageHF = false;
            if (i < count && nTypes[i] == SectionType.PageHeader)
            {
                hasPageHF = true;
                i++;
            }

            while (i < count && nTypes[i] == SectionType.GroupHeader)
            {
                groupSecs++;
                i++;
            }

            // Reaching the end or any other type where the Detail is expected rejects the layout.
            if (i >= count || nTypes[i] != SectionType.Detail)
            {
                throw new ReportException(Resources.ARException3) { ErrorCode = ReportProcessingError.InvalidReport };
            }

            i++;

            // deal with group footers that belong with the detail information...
            if (groupSecs > 0)
            {
                for (int j = 0; j < groupSecs; j++)
                {
                    if (i >= count || nTypes[i] != SectionType.GroupFooter)
                    {
                        throw new ReportException(Resources.ARException3) { ErrorCode = ReportProcessingError.InvalidReport };
                    }

                    i++;
                }
            }

            // deal with page footer
            if (hasPageHF)
            {
                if (i >= count || nTypes[i] != SectionType.PageFooter)
                {
                    throw new ReportException(Resources.ARException3) { ErrorCode = ReportProcessingError.InvalidReport };
                }

                i++;
            }

            // deal with report footer
            if (hasRODataRI)
            {
                if (i >= count || nTypes[i] != SectionType.ReportFooter)
                {
                    throw new ReportException(Resources.ARException3) { ErrorCode = ReportProcessingError.InvalidReport };
                }

                i++;
            }

            // Nodes left after the expected report footer also reject the layout.
            if (i != count)
            {
                throw new ReportException(Resources.ARException3) { ErrorCode = ReportProcessingError.InvalidReport };
            }

            bool hasNewRODataRI;
            bool hasNewPageHF;
            bool hasNewDetailRI;
            int origGroupSecs;
            int detIndex;
            count = List.Count;
            hasNewRODataRI = false;
            hasNewPageHF = false;
            detIndex = 0;
            hasNewDetailRI = false;
            origGroupSecs = 0;
            // Scans the current collection for what already exists. detIndex is the Detail's
            // position, or the first footer-type position found before it.
            for (i = 0; i < count; i++)
            {
                switch (this[i].Type)
                {
                    case SectionType.ReportHeader:
                        hasNewRODataRI = true;
                        continue;
                    case SectionType.PageHeader:
                        hasNewPageHF = true;
                        continue;
                    case SectionType.GroupHeader:
                        origGroupSecs++;
                        continue;
                    case SectionType.Detail:
                        hasNewDetailRI = true;
                        detIndex = i;
                        continue;
                    case SectionType.GroupFooter:
                    case SectionType.PageFooter:
                    case SectionType.ReportFooter:
                        if (detIndex == 0)
                        {
                            detIndex = i;
                        }

                        continue;
                }
            }

            // 1) if XML doesn't have RO then remove it if it already exists or create it if it doesn't exists
            // 2) if XML doesn't have PH then remove it if it already exists or create it if it doesn't exists
            // 3) if XML has groups then remove extra ones if more or create them if less

            int j2;

            // Because the layout was checked to be symmetric, the Detail sits at the middle index.
            // For [RH, PH, GH, D, GF, PF, RF], n is 7 and (7-1)/2 = 3, the Detail.
            j2 = (nNames.Length - 1) / 2;

            DesignHelper.BeginUpdateCollection(_report, "Sections");
            // A missing Detail is created with the name from the layout. It is inserted at
            // detIndex, or appended when the middle index equals detIndex.
            if (!hasNewDetailRI)
            {
                string name = nNames[j2];
                if (j2 != detIndex)
                {
                    Insert(detIndex, SectionType.Detail, name);
                }
                else
                {
                    Add(SectionType.Detail, name);
                }
            }

            // When the layout has a report header and the collection does not, both report
            // sections are created with the names found in the layout.
            if (hasRODataRI && !hasNewRODataRI)
            {
                int cRODataF = nTypes.Length;
                string roName = null, rfName = null;
                for (int i2 = 0; i2 < cRODataF; i2++)
                {
                    switch (nTypes[i2])
                    {
                        case SectionType.ReportHeader:
                            roName = nNames[i2];
                            break;
                        case SectionType.ReportFooter:
                            rfName = nNames[i2];
                            break;
                    }
                }

                InsertReportHF(roName, rfName);
            }

            // When the layout has no report header, non-inherited report headers and footers are
            // removed, walking from the end so the indices still to be visited stay valid.
            if (!hasRODataRI)
            {
                if (hasNewRODataRI)
                {
                    int end;
                    for (end = Count - 1; end >= 0; end--)
                    {
                        var tmpSect = this[end];
                        if (!DesignHelper.IsInherited(tmpSect))
                        {
                            if (tmpSect.Type == SectionType.ReportHeader || tmpSect.Type == SectionType.ReportFooter)
                            {
                                Remove(tmpSect);
                            }
                        }
                    }
                }
            }

            // deal with page header/footer...

            if (hasPageHF && !hasNewPageHF)
            {
                int cPageF = nTypes.Length;
                string phName = null, pfName = null;
                for (int i2 = 0; i2 < cPageF; i2++)
                {
                    switch (nTypes[i2])
                    {
                        case SectionType.PageHeader:
                            phName = nNames[i2];
                            break;
                        case SectionType.PageFooter:
                            pfName = nNames[i2];
                            break;
                    }
                }

                InsertPageHF(phName, pfName);
            }

            if (!hasPageHF)
            {
                if (hasNewPageHF)
                {
                    int end;
                    for (end = Count - 1; end >= 0; end--)
                    {
                        var tmpSect = this[end];
                        if (!DesignHelper.IsInherited(tmpSect))
                        {
                            if (tmpSect.Type == SectionType.PageHeader || tmpSect.Type == SectionType.PageFooter)
                            {
                                Remove(tmpSect);
                            }
                        }
                    }
                }
            }

            int newGroupSecs;
            // A positive difference means groups must be added, and a negative one means innermost
            // groups must be removed.
            newGroupSecs = groupSecs - origGroupSecs;

            // deal with group header/footers...

            if (newGroupSecs > 0)
            {
                int j1;

                // j1 skips the report and page header entries at the front of the names, so group
                // header names start there.
                if (hasRODataRI && hasPageHF)
                {
                    j1 = 2;
                }
                else if (hasRODataRI || hasPageHF)
                {
                    j1 = 1;
                }
                else
                {
                    j1 = 0;
                }

                int end = nNames.Length - 1;

                // Header names are read forward from j1 and footer names mirrored from the end.
                // For [RH, GH1, GH2, D, GF2, GF1, RF] with no existing groups, j1 is 1 and end is
                // 6. The first pair is names 1 and 5, the second pair names 2 and 4. Each
                // InsertGroupHF call adds an innermost group, so the result matches the layout.
                for (i = 0; i < newGroupSecs; i++)
                {
                    string nextGHName = nNames[j1 + i];
                    string footerName = nNames[end - (j1 + i)];
                    InsertGroupHF(nextGHName, footerName);
                }
            }
            else if (newGroupSecs < 0)
            {
                // Finds the Detail; if none exists, i ends at Count.
                for (i = 0; i < Count; i++)
                {
                    if (this[i].Type == SectionType.Detail)
                    {
                        break;
                    }
                }

                // Each round removes the innermost footer after the Detail, then the innermost
                // header before it, and moves i back one step because the Detail has shifted left.
                // For [PH, GH1, GH2, D, GF2, GF1, PF] with one group in the layout, i is 3.
                // Removing index 4 and then index 2 leaves [PH, GH1, D, GF1, PF].
                for (int j1 = 0; j1 < origGroupSecs - groupSecs; j1++)
                {
                    var sectionToRemove = List[i + 1] as Section;
                    // If the footer is inherited, nothing is removed in that round.
                    if (!DesignHelper.IsInherited(sectionToRemove))
                    {
                        RemoveSection(i + 1);
                        sectionToRemove = List[i - 1] as Section;
                        if (!DesignHelper.IsInherited(sectionToRemove))
                        {
                            RemoveSection(i - 1);
                            i--;
                        }
                    }
                }
            }

            // assign names for all sections if old report has more one section
            count = nNames.Length;

            // At design time, when sections existed before loading, the first count sections are
            // renamed to section followed by one random number and their position. Renaming
            // through the property descriptor routes the change through the component model.
            if (DesignHelper.IsDesignTime && origSecCount > 0)
            {
                string sectionID = new Random().Next().ToString();

                for (i = 0; i < count; i++)
                {
                    var name = string.Format("section{0}{1}", sectionID, i);

                    //only change hosted sections
                    var section = this[i];
                    if (!DesignHelper.IsInherited(section))
                    {
                        var prop = TypeDescriptor.GetProperties(this[i])["Name"];
                        if (prop != null)
                        {
                            prop.SetValue(section, name);
                        }
                    }
                }
            }

            DesignHelper.EndUpdateCollection(_report, "Sections");

            // Attributes are read strictly by position: section i takes node i. This depends on
            // the reconciled collection having the same order as the layout. Inherited sections
            // keep their own settings.
            for (i = 0; i < count; i++)
            {
                if (!DesignHelper.IsInherited(this[i]))
                {
                    XmlNode n1;
                    n1 = nodes[i];
                    this[i].XMLReadAttributes(n1);
                }
            }

            count = nNames.Length;

            // Controls are read in a separate pass after all section attributes, each with the
            // report style sheet set first.
            for (i = 0; i < count; i++)
            {
                var section = this[i];
                if (!DesignHelper.IsInherited(section))
                {
                    XmlNode controlNode = nodes[i];
                    section.Controls.SetStyleSheet(_report._styleSheet);
                    section.Controls.ReadXml(controlNode, _report);
                }
            }

            FireChanged();
            // After Changed is raised, the dirty flag is cleared on every non-inherited section.
            for (int i3 = 0; i3 < Count; i3++)
            {
                if (!DesignHelper.IsInherited(this[i3]))
                {
                    this[i3].SetDirty(false);
                }
            }
        }

        /// <summary>
        /// Appends a Sections element to the document element and writes one Section child per
        /// section, in list order, which is the nesting that ReadXml checks. Each section's name is
        /// checked by the report before it is written. The underlying list is used, so the
        /// serialization filter does not apply.
        /// </summary>
        internal void WriteXML(XmlDocument layoutDoc)
        {
            if (layoutDoc == null)
            {
                throw new ArgumentNullException("layoutDoc");
            }

            XmlElement sectionParent = layoutDoc.CreateElement("Sections");
            layoutDoc.DocumentElement.AppendChild(sectionParent);
            int count = Count;

            for (int i = 0; i < count; i++)
            {
                var section = (Section)List[i];
                _report.VerifyReportComponentName(section);
                var sectionElem = layoutDoc.CreateElement("Section");
                sectionParent.AppendChild(sectionElem);
                section.WriteXml(sectionElem);
            }
        }

        /// <summary>
        /// Only at design time, destroys the controls of non-inherited sections through the
        /// designer host; the sections themselves remain.
        /// </summary>
        internal void DestroyComponents()
        {
            if (DesignHelper.IsDesignTime)
            {
                foreach (Section section in this)
                {
                    if (!DesignHelper.IsInherited(section))
                    {
                        section.Controls.DestroyComponents(DesignHelper.Host);
                    }
                }
            }
        }

        /// <summary>
        /// Returns and enumerator to iterate sections in this collection
        /// </summary>
        public new IEnumerator GetEnumerator()
        {
            // While the report is serializing and is sited in a container, the filtered and
            // reordered serialization set is enumerated. Otherwise a snapshot array is returned,
            // so the collection may change during a foreach without breaking the loop.
            var container = _report;
            if (_report != null && _report.IsSerializing)
            {
                if (container.Site != null && container.Site.Container != null)
                {
                    return SectionsForSerialization(container.Site.Container.Components).GetEnumerator();
                }
            }

            var sections = new Section[List.Count];
            List.CopyTo(sections, 0);
            return sections.GetEnumerator();
        }
    }
}
