using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Xml;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports
{

    public class SectionCollection : CollectionBase, IDisposable, IEnumerable
    {
        internal const int GroupsCount = 32;
        private bool _disposed;
        // ActiveReport that this collection belongs to
        private readonly SectionReport _report;
        internal bool m_bPrintDetailFlag;

        private bool _isLocked = false;

#region "constructor"

        private IList<Section> _initializingCollection = new List<Section>();

        internal SectionCollection(SectionReport report)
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
        /// Dispose the collection
        /// </summary>
        public void Dispose()
        {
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
                    foreach (var section in new List<Section>(_initializingCollection))
                    {
                        _initializingCollection.Remove(section);
                        section.Dispose();
                    }
                }
                foreach (Section section in this)
                    section.Dispose();
            }    
        }

        private void OnReportInitializationCompleted(object sender, SectionReport.InitializationCompletedEventArgs e)
        {
            if (_initializingCollection == null || _initializingCollection.Count == 0)
                return;
            int detailSectionIndex = -1;
            int endIndexForSectionsWithMasterReport = -1;
            bool hasDetail = false;
            bool hasPageHeader = false;
            bool hasReportFooter = false;
            bool hasReportHeader = false;
            bool hasPageFooter = false;
            for (int i = 0; i < Count; i++)
            {
                switch (this[i].Type)
                {
                    case SectionType.ReportHeader:
                        hasReportHeader = true;
                        break;
                    case SectionType.PageHeader:
                        hasPageHeader = true;
                        break;
                    case SectionType.Detail:
                        detailSectionIndex = i;
                        hasDetail = true;
                        break;
                    case SectionType.PageFooter:
                        hasPageFooter = true;
                        break;
                    case SectionType.ReportFooter:
                        hasReportFooter = true;
                        break;
                }
                if (this[i].Type == SectionType.GroupFooter ||
                    this[i].Type == SectionType.PageFooter ||
                    this[i].Type == SectionType.ReportFooter)
                {
                    if (detailSectionIndex == -1)
                    {
                        detailSectionIndex = 0;
                        if (i > 0)
                        {
                            detailSectionIndex = i;
                        }
                    }
                }
            }
            if (detailSectionIndex == -1 && Count > 0)
                detailSectionIndex = Count;
            else if (detailSectionIndex == -1)
                detailSectionIndex = 0;
            if (hasDetail && e.UseLocalDetail)
            {
                List.RemoveAt(detailSectionIndex);
                hasDetail = false;
            }
            var len = _initializingCollection.Count;
            for (var i = 0; i < len; i++)
            {
                var section = _initializingCollection[i];
                switch (section.Type)
                {
                    case SectionType.ReportHeader:
                        if (!hasReportHeader)
                        {
                            Insert(0, section);
                            detailSectionIndex++;
                            hasReportHeader = true;
                        }
                        break;
                    case SectionType.PageHeader:
                        if (!hasPageHeader)
                        {
                            var index = hasReportHeader ? 1 : 0;
                            Insert(index, section);
                            detailSectionIndex++;
                            hasPageHeader = true;
                        }
                        break;
                    case SectionType.GroupHeader:
                        Insert(detailSectionIndex, section);
                        detailSectionIndex++;
                        break;
                    case SectionType.Detail:
                        if (!hasDetail)
                        {
                            Insert(detailSectionIndex, section);
                            hasDetail = true;
                            endIndexForSectionsWithMasterReport = detailSectionIndex + 1;
                        }

                        break;
                    case SectionType.GroupFooter:
                        if (endIndexForSectionsWithMasterReport == -1 && !hasDetail)
                        {
                            endIndexForSectionsWithMasterReport = detailSectionIndex;
                        }
                        if (endIndexForSectionsWithMasterReport == -1 & hasDetail)
                        {
                            endIndexForSectionsWithMasterReport = detailSectionIndex + 1;
                        }
                        Insert(endIndexForSectionsWithMasterReport, section);
                        endIndexForSectionsWithMasterReport++;
                        break;
                    case SectionType.PageFooter:
                        if (!hasPageFooter)
                        {
                            if(hasReportFooter)
                            {
                                Insert(Count - 1, section);
                            }
                            else
                            {
                                Add(section);
                            }
                            hasPageFooter = true;
                        }
                        break;
                    case SectionType.ReportFooter:
                        if (!hasReportFooter)
                        {
                            Add(section);
                            hasReportFooter = true;
                        }
                        break;
                }
            }
        }

        private void OnReportInitializationStarted(object sender, EventArgs e)
        {
            _initializingCollection = new List<Section>();
        }

        private DesignTimeHelper _designTimeHelper; 
        private DesignTimeHelper DesignHelper 
        {
            get
            {
                if (_designTimeHelper == null)
                    _designTimeHelper = new DesignTimeHelper(_report);
                return _designTimeHelper;
            }
        }

        private ICollection SectionsForSerialization(ICollection localComponents)
        {
            int detailSectionIndex = 0;
            int endIndex = -1;
            bool amDetail = false;
            bool amPageHeader = false;
            bool amReportFooter = false;
            bool amReportHeader = false;
            bool amPageFooter = false;
            var sections = new ArrayList();
            for (int i = 0; i < Count; i++)
            {
                Section localSection = List[i] as Section;
                bool isLocal = false;
                foreach (IComponent comp in localComponents)
                {
                    if (localSection == comp && !DesignHelper.IsInherited(comp))
                    {
                        isLocal = true;
                        break;
                    }
                    else if (localSection.Type == SectionType.Detail && comp is Section && (comp as Section).Type == SectionType.Detail && !_report.MasterReport)
                    {
                        localSection = comp as Section;
                        isLocal = true;
                        break;
                    }
                }
                if (isLocal)
                {
                    switch (localSection.Type)
                    {
                        case SectionType.ReportHeader:
                            if (amReportHeader)
                                break;
                            sections.Insert(0, localSection);
                            detailSectionIndex++;
                            amReportHeader = true;
                            break;
                        case SectionType.PageHeader:
                            if (amPageHeader)
                                break;
                            if (amReportHeader)
                                sections.Insert(1, localSection);
                            else
                                sections.Insert(0, localSection);
                            detailSectionIndex++;
                            amPageHeader = true;
                            break;
                        case SectionType.GroupHeader:
                            sections.Insert(detailSectionIndex, localSection);
                            detailSectionIndex++;
                            break;
                        case SectionType.Detail:
                            if (amDetail)
                                break;
                            sections.Insert(detailSectionIndex, localSection);
                            amDetail = true;
                            endIndex = (detailSectionIndex + 1);
                            break;
                        case SectionType.GroupFooter:
                            if (endIndex == -1 && !amDetail)
                                endIndex = detailSectionIndex;
                            sections.Insert(endIndex, localSection);
                            endIndex++;
                            break;
                        case SectionType.PageFooter:
                            if (amPageFooter)
                                break;
                            if (amReportFooter)
                                sections.Insert(sections.Count - 1, localSection);
                            else
                                sections.Add(localSection);
                            amPageFooter = true;
                            break;
                        case SectionType.ReportFooter:
                            if (amReportFooter)
                                break;
                            sections.Add(localSection);
                            amReportFooter = true;
                            break;
                    }
                }
            }
            return sections;
        }

        /// <summary>
        /// Add sections to the collection
        /// </summary>
        /// <param name="sections">An array of sections to add</param>
        internal void AddRange(params Section[] sections)
        {
#if DEBUG
            if (sections == null)
                throw new NullReferenceException("sections array is null");
#endif
            foreach (Section section in sections)
            {
                Add(section);
            }
        }
#endregion

#region "public methods"

        public Section Add(SectionType type, string name)
        {
            CheckLock();
            Section section = Insert(Count, type, name);
            section.StyleSheet = _report._styleSheet;
            return section;
        }

        /// <summary>
        /// Add a section to the collection.
        /// </summary>
        /// <param name="section">The section to add</param>
        public int Add(Section section)
        {
            CheckLock();
            section.StyleSheet = _report._styleSheet;
            int index = -1;
            if (!_report.Initializing)
                index = List.Add(section);
            else
                _initializingCollection.Add(section);
            section.Report = _report;
            section.Controls.SetReport();
            return index;
        }

        /// <summary>
        /// Insert a new section into the collection at a specified index
        /// </summary>
        /// <param name="index">The new section's index in the collection</param>
        /// <param name="section">The new section</param>
        public void Insert(int index, Section section)
        {
            CheckLock();
            section.Report = _report;
            if (List.Contains(section))
            {
                int prevIndex = List.IndexOf(section);
                if (prevIndex != index)
                {
                    Section sct = (Section)List[prevIndex];
                    List.RemoveAt(prevIndex);
                    if (index > Count)
                        index = Count;
                    List.Insert(index, section);
                }
            }
            else
            {
                section.StyleSheet = _report._styleSheet;
                List.Insert(index, section);
            }

            section.Controls.SetReport();
        }

        private T CreateSection<T>(string name)
            where T : Section, new()
        {
            IDesignerHost pHost = null;
            IComponent pComponent = _report;
            if (pComponent != null && pComponent.Site != null)
            {
                pHost = pComponent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            }

            T section;
            if (pHost != null)
            {
                section = (T)(name != null
                                  ? pHost.CreateComponent(typeof(T), name)
                                  : pHost.CreateComponent(typeof(T)));
            }
            else
            {
                section = new T();
            }
            return section;
        }

        public Section Insert(int index, SectionType type, string name)
        {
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
                    #region validate group header count
                    int size = 0;
                    int count = Count;
                    for (int i = 0; i < count; i++)
                    {
                        if (List[i] is GroupHeader)
                            size++;
                    }
                    if (size >= GroupsCount)
                        throw new ReportException(Resources.SectionException5) { ErrorCode = ReportProcessingError.InvalidReport };
                    #endregion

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
                    throw new ReportException(Resources.SectionException6) { ErrorCode = ReportProcessingError.InvalidReport };
            }
            section.Name = name;
            section.Report = _report;
            section.Controls.SetReport();
            section.StyleSheet = _report._styleSheet;
            List.Insert(index, section);
            return section;
        }

        /// <summary>
        /// Fires when the section collection changed
        /// </summary>
        public event EventHandler Changed;

        internal void FireChanged()
        {
            var handler = Changed;
            if (handler != null)
                handler(this, null);
        }
#endregion

#region "public properties"
        public Section this[int index]
        {
            get { return (Section)List[index]; }
        }
        public Section this[string name]
        {
            get
            {
                foreach (Section section in this)
                {
                    if (section.Name == name)
                    {
                        return section;
                    }
                }
                return null;
            }
        }
        #endregion

        #region "private methods"
        private bool SectionTypeExists(SectionType type)
        {
            foreach (Section section in this)
                if (section.Type == type)
                    return true;
            return false;
        }

        #region default naming
        private static readonly string DefaultPageheaderName = Resources.DefaultPageHeaderName;
        private static readonly string DefaultPagefooterName = Resources.DefaultPageFooterName;
        private static readonly string DefaultReportheaderName = Resources.DefaultReportHeaderName;
        private static readonly string DefaultReportfooterName = Resources.DefaultReportFooterName;
        private static readonly string DefaultGroupheaderName = Resources.DefaultGroupHeaderName;
        private static readonly string DefaultGroupfooterName = Resources.DefaultGroupFooterName;
        #endregion
        #endregion

        #region "public hidden methods."
        private void InsertReportHF(string reportHeaderName, string reportFooterName)
        {
            CheckLock();
            if (SectionTypeExists(SectionType.ReportHeader))
                return;

            IDesignerHost pHost = null;
            IComponent pComponent = _report;
            if (pComponent != null && pComponent.Site != null)
                pHost = pComponent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;

            Section rh;
            Section rf;

            IComponentChangeService componentChangeService = null;
            PropertyDescriptor sectionsProp = TypeDescriptor.GetProperties(_report)["Sections"];
            if (pHost != null)
            {
                rh = (reportHeaderName != null)
                         ? pHost.CreateComponent(typeof(ReportHeader), reportHeaderName) as Section
                         : pHost.CreateComponent(typeof(ReportHeader)) as Section;
                componentChangeService = pHost.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            }
            else
            {
                rh = new ReportHeader();
                rh.Name = DefaultReportheaderName;
            }
            rh.Report = _report;
            rh.StyleSheet = _report._styleSheet;
            if (componentChangeService != null && sectionsProp != null)
            {
                componentChangeService.OnComponentChanging(_report, sectionsProp);
            }
            List.Insert(0, rh);

            if (pHost != null)
            {
                rf = (reportFooterName != null)
                         ? pHost.CreateComponent(typeof(ReportFooter), reportFooterName) as Section
                         : pHost.CreateComponent(typeof(ReportFooter)) as Section;
            }
            else
            {
                rf = new ReportFooter();
                rf.Name = DefaultReportfooterName;
            }
            rf.Report = _report;
            rf.StyleSheet = _report._styleSheet;
            List.Add(rf);

            if (componentChangeService != null && sectionsProp != null)
            {
                componentChangeService.OnComponentChanged(_report, sectionsProp, null, null);
            }
        }

        /// <summary>
        /// Inserts a report header and footer into the collection
        /// </summary>
        public void InsertReportHF()
        {
            InsertReportHF(null, null);
        }
        /// <summary>
        /// Inserts a page header and footer into the collection
        /// </summary>
        public void InsertPageHF()
        {
            InsertPageHF(null, null);
        }
        private void InsertPageHF(string pageHeaderName, string pageFooterName)
        {
            CheckLock();
            if (SectionTypeExists(SectionType.PageHeader))
                return;

            #region get host
            IDesignerHost pHost = null;
            IComponentChangeService pChangeService = null;
            IComponent pComponent = _report;
            if (pComponent != null && pComponent.Site != null)
            {
                pHost = pComponent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                if (pHost != null)
                    pChangeService = pHost.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            }
            #endregion

            //notify
            PropertyDescriptor sectionsProp = TypeDescriptor.GetProperties(_report)["Sections"];

            Section ph;
            if (pHost != null)
            {
                ph = (pageHeaderName != null)
                         ? pHost.CreateComponent(typeof(PageHeader), pageHeaderName) as Section
                         : pHost.CreateComponent(typeof(PageHeader)) as Section;
            }
            else
            {
                ph = new PageHeader();
                ph.Name = DefaultPageheaderName;
            }
            ph.Report = _report;
            ph.StyleSheet = _report._styleSheet;

            Section pf;
            if (pHost != null)
            {
                pf = (pageFooterName != null)
                         ? pHost.CreateComponent(typeof(PageFooter), pageFooterName) as Section
                         : pHost.CreateComponent(typeof(PageFooter)) as Section;
            }
            else
            {
                pf = new PageFooter();
                pf.Name = DefaultPagefooterName;
            }
            pf.Report = _report;
            pf.StyleSheet = _report._styleSheet;

            if (pChangeService != null && sectionsProp != null)
            {
                pChangeService.OnComponentChanging(_report, sectionsProp);
            }
            if (SectionTypeExists(SectionType.ReportHeader))
            { // insert after RH
                List.Insert(1, ph);
                List.Insert(List.Count - 1, pf);
            }
            else
            { // insert at beginning
                List.Insert(0, ph);
                List.Add(pf);
            }
            if (pChangeService != null && sectionsProp != null)
            {
                pChangeService.OnComponentChanged(_report, sectionsProp, null, null);
            }
        }
        /// <summary>
        /// Inserts a group header and footer into the collection.
        /// </summary>
        public void InsertGroupHF()
        {
            InsertGroupHF(null, null);
        }
        /// <summary>
        /// Inserts a group header and footer into the collection.
        /// </summary>
        /// <param name="grHeaderName">Name of the group header.</param>
        /// <param name="grFooterName">Name of the group footer.</param>
        public void InsertGroupHF(string grHeaderName, string grFooterName)
        {
            CheckLock();

            bool detailExists = false;
            int index = GetDetailSectionIndex(out detailExists);

            #region validate group header count
            int size = 0;
            int count = Count;
            for (int i = 0; i < count; i++)
            {
                if (List[i] is GroupHeader)
                    size++;
            }
            if (size >= GroupsCount)
                throw new ReportException(Resources.SectionException8) { ErrorCode = ReportProcessingError.InvalidReport };
            #endregion

            IDesignerHost pHost = DesignHelper.Host;

            GroupHeader ghv;
            if (pHost != null)
            {
                ghv = (grHeaderName != null)
                          ? pHost.CreateComponent(typeof(GroupHeader), grHeaderName) as GroupHeader
                          : pHost.CreateComponent(typeof(GroupHeader)) as GroupHeader;
            }
            else
            {
                ghv = new GroupHeader();
                ghv.Name = grHeaderName ?? GetNewSectionName(DefaultGroupheaderName);
            }
            ghv.Report = _report;
            ghv.StyleSheet = _report._styleSheet;

            GroupFooter gfv;
            if (pHost != null)
            {
                gfv = (grFooterName != null)
                          ? pHost.CreateComponent(typeof(GroupFooter), grFooterName) as GroupFooter
                          : pHost.CreateComponent(typeof(GroupFooter)) as GroupFooter;
            }
            else
            {
                gfv = new GroupFooter();
                gfv.Name = grFooterName ?? GetNewSectionName(DefaultGroupfooterName);
            }
            gfv.Report = _report;
            gfv.StyleSheet = _report._styleSheet;
            DesignHelper.UpdateCollection(_report, "Sections", delegate
            {
                List.Insert(index, ghv);
                if (detailExists)
                    List.Insert(index + 2, gfv);
                else
                    List.Insert(index + 1, gfv);
            });
        }
        private int GetDetailSectionIndex(out bool detailExists)
        {
            int count = Count;
            detailExists = false;
            for (int i = 0; i < count; i++)
            {
                if (((Section)List[i]).Type == SectionType.Detail)
                    detailExists = true;
                if (((Section)List[i]).Type != SectionType.Detail && ((Section)List[i]).Type != SectionType.GroupFooter
                    && ((Section)List[i]).Type != SectionType.PageFooter && ((Section)List[i]).Type != SectionType.ReportFooter)
                    continue;
                return i;
            }
            return 0;
        }

        #endregion

        #region "public overridden methods"
        public int IndexOf(Section section)
        {
            return List.IndexOf(section);
        }

        public void CopyTo(Section[] sections, int index)
        {
            List.CopyTo(sections, index);
        }
        internal int IndexOf(string name)
        {
            for (int i = 0; i < List.Count; i++)
                if (((Section)List[i]).Name == name)
                    return i;
            return -1;
        }

        private string GetNewSectionName(string prefix)
        {
            int maxNamePostfix = 0;
            for (int i = 0; i < Count; i++)
            {
                int iCurrentPostfix;
                if (this[i].Name.StartsWith(prefix) && int.TryParse(this[i].Name.Substring(prefix.Length), out iCurrentPostfix))
                {
                    if (iCurrentPostfix > maxNamePostfix)
                        maxNamePostfix = iCurrentPostfix;
                }
            }
            maxNamePostfix++;
            return prefix + maxNamePostfix.ToString();
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public string GetNewSectionName(SectionType sectionType)
        {
            string message = "";
            switch (sectionType)
            {
                case SectionType.GroupHeader:
                    message = GetNewSectionName(DefaultGroupheaderName);
                    break;
                case SectionType.GroupFooter:
                    message = GetNewSectionName(DefaultGroupfooterName);
                    break;
                case SectionType.PageHeader:
                    message = DefaultPageheaderName;
                    break;
                case SectionType.PageFooter:
                    message = DefaultPagefooterName;
                    break;
                case SectionType.ReportHeader:
                    message = DefaultReportheaderName;
                    break;
                case SectionType.ReportFooter:
                    message = DefaultReportfooterName;
                    break;
                default:
                    break;
            }
            return message;
        }

        /// <summary>
        /// Remove a section
        /// </summary>
        public void Remove(Section section)
        {
            int index = List.IndexOf(section);
            if (index != -1)
                RemoveSection(index);
        }

        /// <summary>
        /// Remove a section at an index
        /// </summary>
        /// <param name="index">The index of the section to remove</param>
        public void Remove(int index)
        {
            RemoveSection(index);
        }

        private void RemoveSection(int index)
        {
            CheckLock();
            var component = (IComponent)List[index];
            DesignHelper.UpdateCollection(_report, "Sections", delegate
            {
                List.RemoveAt(index);
            });
            DesignHelper.DestroyComponent(component);
        }

        public void Clear()
        {
            CheckLock();
            DesignHelper.UpdateCollection(_report, "Sections", delegate
            {
                for (int i = Count - 1; i >= 0; i--)
                {
                    if (!DesignHelper.IsInherited(List[i] as IComponent))
                        List.RemoveAt(i);
                }
            });
        }

        public bool Contains(Section section)
        {
            return List.Contains(section);
        }
        #endregion

        internal bool LockShape
        {
            get { return _isLocked; }
            set
            {
                _isLocked = value;
                foreach (Section section in this)
                {
                    section._bShapeLocked = value;
                    ControlCollection controls = section.Controls;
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
                throw new ReportException(Resources.SectionException9) { ErrorCode = ReportProcessingError.InvalidReport };
        }
        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            ((Section)value).StyleSheet = _report._styleSheet;
            _report.OnSectionAdded(new SectionEventArgs((Section)value, index));
            FireChanged();
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            if (_report != null)
            {
                _report.OnSectionRemoved(new SectionEventArgs((Section)value, index));
            }
            FireChanged();
        }

        protected override void OnRemove(int index, object value)
        {
            if (_report != null)
            {
                _report.OnSectionRemoving(new SectionEventArgs(((Section)value), index));
            }
            base.OnRemove(index, value);
        }

        private static ReportException CreateInvalidLayoutException()
        {
            return new ReportException(Resources.ARException3) { ErrorCode = ReportProcessingError.InvalidReport };
        }

        internal void ReadXml(XmlNode sectionsNode)
        {
            int countBefore = Count;
            int countGroups = 0;

            bool hasReportHF = false;
            bool hasPageHF = false;
            int nodeCount = sectionsNode.ChildNodes.Count;
            // handle old reports
            if (nodeCount == 0)
            {
                DesignHelper.UpdateCollection(_report, "Sections", delegate
                {
                    List.Clear();
                    Add(SectionType.Detail, "Detail");
                    InsertPageHF();
                });
                return;
            }
            var nodes = new XmlNode[nodeCount];
            var types = new SectionType[nodeCount];
            var names = new string[nodeCount];
            #region first pass
            for (int i = 0; i < nodeCount; i++)
            {
                var node = sectionsNode.ChildNodes[i];
                string name = node.Attributes.GetNamedItem("Name").InnerXml;
                SectionType type = Section.TypeNameToType(node.Attributes.GetNamedItem("Type").InnerXml);
                nodes[i] = node;
                types[i] = type;
                names[i] = name;
            }
            #endregion
            #region second pass
            int index = 0;
            if (types[index] == SectionType.ReportHeader)
            {
                hasReportHF = true;
                index++;
            }
            if (index < nodeCount && types[index] == SectionType.PageHeader)
            {
                hasPageHF = true;
                index++;
            }
            while (index < nodeCount && types[index] == SectionType.GroupHeader)
            {
                countGroups++;
                index++;
            }
            if (types[index] != SectionType.Detail)
            {
                throw CreateInvalidLayoutException();
            }
            index++;
            // group footers
            if (countGroups > 0)
            {
                for (int i = 0; i < countGroups; i++)
                {
                    if (index >= nodeCount || types[index] != SectionType.GroupFooter)
                        throw CreateInvalidLayoutException();
                    index++;
                }
            }
            if (hasPageHF)
            {
                if (index >= nodeCount || types[index] != SectionType.PageFooter)
                    throw CreateInvalidLayoutException();
                index++;
            }
            if (hasReportHF)
            {
                if (index >= nodeCount || types[index] != SectionType.ReportFooter)
                    throw CreateInvalidLayoutException();
                index++;
            }
            if (index != nodeCount)
            {
                throw CreateInvalidLayoutException();
            }
            #endregion
            #region corrected 2nd pass
            var hasDetail = false;
            var existingGroups = 0;
            var hasPageHeaderFooter = false;
            var hasReportHeaderFooter = false;

            int iDetail = 0;
            var count = List.Count;
            for (int i = 0; i < count; i++)
            {
                switch (this[i].Type)
                {
                    case SectionType.ReportHeader:
                        hasReportHeaderFooter = true;
                        break;
                    case SectionType.PageHeader:
                        hasPageHeaderFooter = true;
                        break;
                    case SectionType.GroupHeader:
                        existingGroups++;
                        break;
                    case SectionType.Detail:
                        hasDetail = true;
                        iDetail = i;
                        break;
                    case SectionType.GroupFooter:
                    case SectionType.PageFooter:
                    case SectionType.ReportFooter:
                        if (iDetail == 0)
                            iDetail = i;
                        break;
                }
            }

            var index_of_detail = (nodes.Length - 1) / 2;
            DesignHelper.BeginUpdateCollection(_report, "Sections");

            if (!hasDetail)
            {
                // index_of_detail should be calculated before report header added!!!
                var name = names[index_of_detail];
                if (index_of_detail != iDetail)
                {
                    Insert(iDetail, SectionType.Detail, name);
                }
                else
                {
                    Add(SectionType.Detail, name);
                }
            }
            if (hasReportHF && !hasReportHeaderFooter)
            {
                var len = types.Length;
                // search for report header/footer name
                string name_of_reportheader = null, name_of_reportfooter = null;
                for (var i = 0; i < len; i++)
                {
                    switch (types[i])
                    {
                        case SectionType.ReportHeader:
                            name_of_reportheader = names[i];
                            break;
                        case SectionType.ReportFooter:
                            name_of_reportfooter = names[i];
                            break;
                    }
                }
                InsertReportHF(name_of_reportheader, name_of_reportfooter);
            }
            if (!hasReportHF)
            {
                if (hasReportHeaderFooter)
                {
                    for (int i = Count - 1; i >= 0; i--)
                    {
                        var section = (Section)this[i];
                        if (DesignHelper.IsInherited(section))
                            continue;
                        if (section.Type == SectionType.ReportHeader
                            || section.Type == SectionType.ReportFooter)
                        {
                            Remove(section);
                        }
                    }
                }
            }

            if (hasPageHF && !hasPageHeaderFooter)
            {
                var len = types.Length;
                // search for page header/footer name
                string name_of_pageheader = null, name_of_pagefooter = null;
                for (var i = 0; i < len; i++)
                {
                    switch (types[i])
                    {
                        case SectionType.PageHeader:
                            name_of_pageheader = names[i];
                            break;
                        case SectionType.PageFooter:
                            name_of_pagefooter = names[i];
                            break;
                    }
                }
                InsertPageHF(name_of_pageheader, name_of_pagefooter);
            }
            if (!hasPageHF)
            {
                if (hasPageHeaderFooter)
                {
                    for (int i = Count - 1; i >= 0; i--)
                    {
                        var section = (Section)this[i];
                        if (DesignHelper.IsInherited(section))
                            continue;
                        if (section.Type == SectionType.PageHeader
                            || section.Type == SectionType.PageFooter)
                        {
                            Remove(section);
                        }
                    }
                }
            }
            if (existingGroups < countGroups)
            {
                var gooffset = 0;
                if (hasReportHF & hasPageHF)
                    gooffset = 2;
                else if (hasReportHF ^ hasPageHF)
                    gooffset = 1;
                else
                    gooffset = 0;
                var gfoffset = nodes.Length - 1;
                for (var i = 0; i < countGroups - existingGroups; i++)
                {
                    var name_of_grouphead = names[gooffset + i];
                    var name_of_groupfoot = names[gfoffset - (gooffset + i)];
                    InsertGroupHF(name_of_grouphead, name_of_groupfoot);
                }
            }

            else if (existingGroups > countGroups)
            {
                index = 0;

                // find detail section's index
                for (; index < Count; index++)
                {
                    if (((Section)this[index]).Type == SectionType.Detail)
                        break;
                }

                for (int i = 0; i < existingGroups - countGroups; i++)
                {
                    var group_header = List[index + 1] as Section;
                    if (DesignHelper.IsInherited(group_header))
                        continue;
                    RemoveSection(index + 1);

                    group_header = List[index - 1] as Section;
                    if (DesignHelper.IsInherited(group_header))
                        continue; RemoveSection(index - 1);
                    index--;
                }
            }

            var count_of_sections = nodes.Length;


            if (DesignHelper.IsDesignTime)
            {
                if (countBefore > 0)    // we need to be sure that there are no sections in this report before creating its
                {
                    var tempObj = (new System.Random()).Next().ToString();

                    for (var i = 0; i < count_of_sections; i++)
                    {
                        var section_name = String.Format("section{0}{1}", tempObj, i);
                        var section = this[i];
                        if (DesignHelper.IsInherited(section))
                            continue;
                        var property = TypeDescriptor.GetProperties(this[i])["Name"];
                        if (property != null)
                            property.SetValue(section, section_name);
                    }
                }
            }

            DesignHelper.EndUpdateCollection(_report, "Sections");
            #endregion
            #region third pass
            for (var i = 0; i < count_of_sections; i++)
            {
                if (DesignHelper.IsInherited(this[i]))
                    continue;
                var node = nodes[i];
                this[i].XMLReadAttributes(node);
            }
            #endregion
            #region fourth pass
            count_of_sections = nodes.Length;

            for (var i = 0; i < count_of_sections; i++)
            {
                var section = this[i];
                if (DesignHelper.IsInherited(section))
                    continue;
                var node = nodes[i];
                section.Controls.SetStyleSheet(_report._styleSheet);
                section.Controls.ReadXml(node, _report);
            }
            #endregion

            FireChanged();
            index = 0;
            while (index < Count)
            {
                if (!DesignHelper.IsInherited(this[index]))
                    this[index].SetDirty(false);
                index++;
            }
        }

        internal void WriteXML(XmlDocument layoutDoc)
        {
            if (layoutDoc == null)
                throw new ArgumentNullException("layoutDoc");
            var ac = layoutDoc.CreateElement("Sections");
            layoutDoc.DocumentElement.AppendChild(ac);
            var count = Count;
            for (int i = 0; i < count; i++)
            {
                var section = (Section)List[i];
                _report.VerifyReportComponentName(section);
                var xmlElement = layoutDoc.CreateElement("Section");
                ac.AppendChild(xmlElement);
                section.WriteXml(xmlElement);
            }
        }

        internal void DestroyComponents()
        {
            if (!DesignHelper.IsDesignTime)
                return;
            foreach (Section section in this)
            {
                if (DesignHelper.IsInherited(section))
                    continue;
                section.Controls.DestroyComponents(DesignHelper.Host);
            }
        }

        public new IEnumerator GetEnumerator()
        {
            if (_report != null)
            {
                if (_report.IsSerializing)
                {
                    var component = (IComponent)_report;
                    if (component.Site != null && component.Site.Container != null)
                        return SectionsForSerialization(component.Site.Container.Components).GetEnumerator();
                }
            }
            return base.GetEnumerator();
        }

        #region Constants

        internal static readonly float DEFAULT_PAGEHF_HEIGHT =
            float.Parse(Resources.DefaultPageHeaderFooterHeight, System.Globalization.CultureInfo.InvariantCulture);

        internal static readonly float DEFAULT_GROUPHF_HEIGHT =
            float.Parse(Resources.DefaultGroupHeaderFooterHeight, System.Globalization.CultureInfo.InvariantCulture);

        internal static readonly float DEFAULT_REPORTHF_HEIGHT =
            float.Parse(Resources.DefaultReportHeaderFooterHeight, System.Globalization.CultureInfo.InvariantCulture);

        #endregion
    }
}
