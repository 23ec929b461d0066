/*
 * Carries everything read from a banded list before conversion. That covers its position and style
 * through ReportItem, custom data and properties, list-level flags and fixed sizes, an overflow
 * name, header, footer and detail bands, and an ordered list of groups. BandedListConverter reads
 * Name, geometry, Style, CustomData, OverflowName, the three bands and Groups.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Imports.Rpx.Internal
{
	internal class BandedListDefinition : ReportItem
	{
		private CustomData _customData;
		private CustomPropertyDefinitionCollection _customProperties;
		private bool _pageBreakAtStart;
		private bool _pageBreakAtEnd;
		private bool _preventOrphanedHeader;
		private bool _preventOrphanedFooter;
		private bool _newSection;
		private Length _fixedWidth;
		private Length _fixedHeight;
		private string _overflowName;
		private Band _header;
		private Band _footer;
		private Band _details;
		private List<GroupDefinition> _groups;

		/// <summary>
		/// Default constructor
		/// </summary>
		public BandedListDefinition()
		{
			// Groups and CustomProperties start empty and have private setters. Header, Footer,
			// Details and CustomData stay null until assigned. The converter skips null bands but
			// needs CustomData to be set.
			Groups = new List<GroupDefinition>();
			CustomProperties = new CustomPropertyDefinitionCollection();
		}

		public CustomData CustomData { get { return _customData; } set { _customData = value; } }

		public CustomPropertyDefinitionCollection CustomProperties { get { return _customProperties; } private set { _customProperties = value; } }

		public bool PageBreakAtStart { get { return _pageBreakAtStart; } set { _pageBreakAtStart = value; } }

		public bool PageBreakAtEnd { get { return _pageBreakAtEnd; } set { _pageBreakAtEnd = value; } }

		public bool PreventOrphanedHeader { get { return _preventOrphanedHeader; } set { _preventOrphanedHeader = value; } }

		public bool PreventOrphanedFooter { get { return _preventOrphanedFooter; } set { _preventOrphanedFooter = value; } }

		public bool NewSection { get { return _newSection; } set { _newSection = value; } }

		public Length FixedWidth { get { return _fixedWidth; } set { _fixedWidth = value; } }

		public Length FixedHeight { get { return _fixedHeight; } set { _fixedHeight = value; } }

		public string OverflowName { get { return _overflowName; } set { _overflowName = value; } }

		public Band Header { get { return _header; } set { _header = value; } }

		public Band Footer { get { return _footer; } set { _footer = value; } }

		public Band Details { get { return _details; } set { _details = value; } }

		/// <summary>
		/// Groups are written in list order, and a null entry ends group output.
		/// </summary>
		public List<GroupDefinition> Groups { get { return _groups; } private set { _groups = value; } }
	}
}
