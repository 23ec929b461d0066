/*
 * Event data that carries a report section and its index, both fixed at construction and exposed
 * read-only.
 */
using System;

namespace GrapeCity.ActiveReports
{
    public class SectionEventArgs : EventArgs
    {
        readonly SectionReportModel.Section _section;
        readonly int _sectionIndex;

        /// <summary>
        /// When no index is given, this overload stores -1, so SectionIndex reads -1.
        /// </summary>
        public SectionEventArgs(SectionReportModel.Section section) : this(section, -1) { }
        public SectionEventArgs(SectionReportModel.Section section, int sectionIndex)
        {
            _section = section;
            _sectionIndex = sectionIndex;
        }

        public SectionReportModel.Section Section
        {
            get { return _section; }
        }

        public int SectionIndex
        {
            get { return _sectionIndex; }
        }
    }
}
