/*
 * Builds a banded-list custom report item out of bands. BandedList holds a list header, a list
 * footer, a detail band and a collection of groups, each a band derived from BandBase. Reading
 * CustomReportItem builds the page report item: the header and footer items go into the item's own
 * collection, the groups are nested recursively into DataGroupings that end with the detail items,
 * and the XML from WriteXml is attached through InnerXml. BandBase provides the height, flag and
 * item-reference serialization that every band shares.
 */
using System;
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using Global = GrapeCity.ActiveReports.Imports.Access.CustomControls;
using GrapeCity.Enterprise.Data.Expressions;
using System.Linq;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
	internal class BandedList
	{
		/// <summary>
		/// Works the same way as the counter in Group: the first two unnamed lists become
		/// BandedList1 and BandedList2.
		/// </summary>
		private static int _nameIndex = 1;
		private const string DEFAULT_NAME = "BandedList";

		private string _name;
		private string _dataSetName;
		/// <summary>
		/// These stay Length.Empty until set and are passed unchanged to the custom report item.
		/// </summary>
		private Length _top = Length.Empty;
		private Length _left = Length.Empty;
		private Length _width = Length.Empty;
		private Style _style;
		private DetailBand _detail;
		private Global.HeaderFooterBand _header;
		private Global.HeaderFooterBand _footer;
		private Global.GroupCollection _groups;

		public BandedList() : this(string.Empty) { }


		public BandedList(string name)
		{
			_detail = new DetailBand();
			_header = new Global.HeaderFooterBand();
			_footer = new Global.HeaderFooterBand();
			_groups = new Global.GroupCollection();			

			if (string.IsNullOrEmpty(name))
			{
				_name = DEFAULT_NAME + _nameIndex.ToString();
				_nameIndex++;
			}
			else
			{
				_name = name;
			}
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public string DataSetName
		{
			get { return _dataSetName; }
			set { _dataSetName = value; }
		}

		public Length Top
		{
			get { return _top; }
			set { _top = value; }
		}

		public Length Left
		{
			get { return _left; }
			set { _left = value; }
		}

		public Length Height
		{
			// Computed on each read. Example: two groups, each with 0.25in header and 0.25in
			// footer, plus a 0.5in list header, a 0.5in list footer and a 1in detail, give 3in.
			get
			{
				Length height = (Length)"0in";
				foreach (Global.Group group in _groups)
				{
					height += group.Header.Height;
					height += group.Footer.Height;
				}
				height += _header.Height;
				height += _footer.Height;
				height += _detail.Height;
				return height;
			}
		}

		public Length Width
		{
			get { return _width; }
			set { _width = value; }
		}

		public Style Style
		{
			get { return _style; }
			set { _style = value; }
		}

		public DetailBand Detail
		{
			get { return _detail; }
			set { _detail = value; }
		}

		public Global.HeaderFooterBand Header
		{
			get { return _header; }
			set { _header = value; }
		}

		public Global.HeaderFooterBand Footer
		{
			get { return _footer; }
			set { _footer = value; }
		}

		public Global.GroupCollection Groups
		{
			get { return _groups; }
		}

		/// <summary>
		/// Writes the header, then the footer, then Groups, then Details, inside one
		/// BandedListConfig element. The list header and footer are written without a null check,
		/// so both must be set.
		/// </summary>
		public void WriteXml(XmlTextWriter writer) {
			writer.WriteStartElement("BandedListConfig", "http://schemas.calrorenamics.com/reporting/2005/02/reportdefinition/");
			{
				_header.WriteBandXml(writer, Global.BandType.HeaderBand);
				_footer.WriteBandXml(writer, Global.BandType.FooterBand);
				writer.WriteStartElement("Groups");
				{
					// The loop stops at the first null entry, so no later group is written. A
					// group without an expression is skipped but does not end the loop.
					foreach (Global.Group group in _groups) {
						if (group == null) {
							break;
						} else {
							if (group.GroupExpression != null) {
								group.WriteGroupXml(writer);
							}
						}
					}
				}
				writer.WriteEndElement();
				if (_detail != null)
				{
					writer.WriteStartElement("Details");
					_detail.WriteContentXml(writer);
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();
		}

		public string InnerXml
		{
			get
			{
				// The invariant culture keeps the numbers and lengths in the XML from depending on
				// the current locale.
				StringWriter textResult = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
				XmlTextWriter writer = new XmlTextWriter(textResult);
				writer.Indentation = 1;
				writer.IndentChar = '\t';
				writer.Formatting = Formatting.Indented;

				WriteXml(writer);

				// Flush pushes any buffered output into the StringWriter before its text is read.
				// Reading the text after Close still works for a StringWriter.
				writer.Flush();
				writer.Close();
				return textResult.ToString();
			}
		}

		public CustomReportItem CustomReportItem
		{
			get
			{
				// Each read builds a new item and regenerates InnerXml, so changes to the bands
				// made after a read show up only on the next read.
				CustomReportItem cri = new CustomReportItem();

				cri.Name = _name;
				cri.Top = _top;
				cri.Left = _left;
				cri.Height = this.Height;
				cri.Width = _width;
				cri.Style = _style;
				this.CopyItems(_header, cri.ReportItems);
				this.CopyItems(_footer, cri.ReportItems);

				cri.CustomData = new GrapeCity.ActiveReports.PageReportModel.CustomData();
				cri.CustomData.DataSetName = _dataSetName;

				// Only one top-level grouping is added, starting at group 0. Every later group is
				// nested inside it by the recursion.
				cri.CustomData.DataRowGroupings.Add(this.CreateDataGrouping(0, cri));
				cri.InnerXml = this.InnerXml;
				cri.Type = DEFAULT_NAME;
				return cri;
			}
		}

		private void CopyItems(BandBase src, ReportItemCollection dest)
		{
			foreach (ReportItem item in src.ReportItems)
			{
				dest.Add(item);
			}
		}

		private void CopyItemsToDataGrouping(BandBase src, ReportItemCollection dest)
		{
			foreach (ReportItem item in src.ReportItems)
			{
				dest.Add(item);
			}
		}

		/// <summary>
		/// Recursively builds the grouping chain starting from groupIndex. Example: groups A (with
		/// expression), B (named, no expression), C (with expression) give A containing C, and C
		/// contains a leaf that holds the detail items. B is skipped.
		/// </summary>
		private DataGrouping CreateDataGrouping(int groupIndex, CustomReportItem cri)
		{
			DataGrouping dataGrouping = null;
			// Skip named groups that have no group expression
			for (; groupIndex != this.Groups.Count; groupIndex++)
			{
				if (string.IsNullOrEmpty(Groups[groupIndex].Name) || Groups[groupIndex].GroupExpression != null) {
					break;
				}
			}
			// Past the last usable group, so this is the leaf that holds the detail band's items.
			if (groupIndex == this.Groups.Count)
			{
				dataGrouping = new DataGrouping();
				this.CopyItemsToDataGrouping(_detail, dataGrouping.ReportItems);
			}
			else if (groupIndex < this.Groups.Count)
			{
				dataGrouping = new DataGrouping();
				dataGrouping.Grouping.Name = this.Groups[groupIndex].Name;
				// The group's header and footer items share this grouping, and its expression and
				// sort entries set how rows are split and ordered at this level.
				this.CopyItemsToDataGrouping(this.Groups[groupIndex].Header, dataGrouping.ReportItems);
				this.CopyItemsToDataGrouping(this.Groups[groupIndex].Footer, dataGrouping.ReportItems);
				dataGrouping.Grouping.GroupExpressions.Add(this.Groups[groupIndex].GroupExpression);
				foreach (SortBy sortingEntry in this.Groups[groupIndex].Sorting)
				{
					dataGrouping.Sorting.Add(sortingEntry);
				}

				// The next level starts right after this group. Nested calls skip over any later
				// named groups that have no expression.
				groupIndex++;
				dataGrouping.DataGroupings.Add(this.CreateDataGrouping(groupIndex, cri));
			}
			else
			{
				// Reached only when the method is called with an index larger than Count.
				throw new Exception("Group does not exist");
			}

			return dataGrouping;
		}

    }

	/// <summary>
	/// Adds no members of its own and serves only as the type of the list's detail band.
	/// </summary>
	internal class DetailBand : BandBase
	{
	}

	/// <summary>
	/// Shared state and serialization for every band: height, page-break and size flags, and the
	/// report items placed in the band.
	/// </summary>
	internal class BandBase
	{
		private Length _height = (Length)"0in";
		private bool _pageBreakAtStart;
		private bool _pageBreakAtEnd;
		private bool _keepTogether;
		private bool _canGrow;
		private bool _canShrink;
		private ReportItemCollection _reportItems;

		public BandBase()
		{
			_reportItems = new ReportItemCollection();
		}

		public Length Height
		{
			get { return _height; }
			set { _height = value; }
		}

		public bool PageBreakAtStart
		{
			get { return _pageBreakAtStart; }
			set { _pageBreakAtStart = value; }
		}

		public bool PageBreakAtEnd
		{
			get { return _pageBreakAtEnd; }
			set { _pageBreakAtEnd = value; }
		}

		public bool KeepTogether
		{
			get { return _keepTogether; }
			set { _keepTogether = value; }
		}

		public bool CanGrow
		{
			get { return _canGrow; }
			set { _canGrow = value; }
		}

		public bool CanShrink
		{
			get { return _canShrink; }
			set { _canShrink = value; }
		}

		public ReportItemCollection ReportItems
		{
			get { return _reportItems; }
		}

		internal virtual void WriteContentXml(XmlWriter writer)
		{
			// Height is written only when it is defined and valid. The default is 0in, so it is
			// written unless something assigns an undefined or invalid length.
			if (!_height.IsUndefined && _height.IsValid)
			{
				writer.WriteStartElement("Height");
				writer.WriteString(_height.ToString());
				writer.WriteEndElement();
			}

			if (_pageBreakAtStart)
			{
				writer.WriteStartElement("PageBreakAtStart");
				writer.WriteString(_pageBreakAtStart.ToString());
				writer.WriteEndElement();
			}

			if (_pageBreakAtEnd)
			{
				writer.WriteStartElement("PageBreakAtEnd");
				writer.WriteString(_pageBreakAtEnd.ToString());
				writer.WriteEndElement();
			}

			if (_keepTogether)
			{
				writer.WriteStartElement("KeepTogether");
				writer.WriteString(_keepTogether.ToString());
				writer.WriteEndElement();
			}

			if (_canGrow)
			{
				writer.WriteStartElement("CanGrow");
				writer.WriteString(_canGrow.ToString());
				writer.WriteEndElement();
			}

			if (_canShrink)
			{
				writer.WriteStartElement("CanShrink");
				writer.WriteString(_canShrink.ToString());
				writer.WriteEndElement();
			}

			// Only each item's Name is written, as a reference. An empty collection writes no
			// ReportItems element at all.
			if (this.ReportItems != null && this.ReportItems.Count > 0)
			{
				writer.WriteStartElement("ReportItems");
				{
					foreach (ReportItem reportItem in this.ReportItems)
					{
						writer.WriteStartElement("ReportItemReference");
						writer.WriteAttributeString("Name", reportItem.Name);
						writer.WriteEndElement();
					}
				}
				writer.WriteEndElement();
			}
		}
	}
}
