/*
 * Holds one group of a banded list: its name, optional header and footer bands, visibility, and
 * page-break, orphan, section and keep-together flags. BandedListConverter writes only its Name,
 * Header and Footer.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Imports.Rpx.Internal
{
	internal class GroupDefinition : ReportComponent
	{
		private bool _pageBreakAtStart;
		private bool _pageBreakAtEnd;
		private bool _preventOrphanedHeader;
		private bool _preventOrphanedFooter;
		private bool _newSection;
		private bool _keepTogether;
		private string _name;
		private Band _header;
		private Band _footer;
		private Visibility _visibility;

		/// <summary>
		/// Default constructor
		/// </summary>
		public GroupDefinition()
		{
			// Visibility starts non-null. Header and Footer stay null until assigned, and null
			// bands are skipped when writing.
			Visibility = new Visibility();
		}

		public bool PageBreakAtStart { get { return _pageBreakAtStart; } set { _pageBreakAtStart = value; } }

		public bool PageBreakAtEnd { get { return _pageBreakAtEnd; } set { _pageBreakAtEnd = value; } }

		public bool PreventOrphanedHeader { get { return _preventOrphanedHeader; } set { _preventOrphanedHeader = value; } }

		public bool PreventOrphanedFooter { get { return _preventOrphanedFooter; } set { _preventOrphanedFooter = value; } }

		public bool NewSection { get { return _newSection; } set { _newSection = value; } }

		public bool KeepTogether { get { return _keepTogether; } set { _keepTogether = value; } }

		/// <summary>
		/// Written as the Name attribute of the group's XML element.
		/// </summary>
		public string Name { get { return _name; } set { _name = value; } }

		public Band Header { get { return _header; } set { _header = value; } }

		public Band Footer { get { return _footer; } set { _footer = value; } }

		public Visibility Visibility { get { return _visibility; } set { _visibility = value; } }
	}
}
