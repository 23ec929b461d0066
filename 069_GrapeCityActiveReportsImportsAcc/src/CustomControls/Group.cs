/*
 * Models one grouping level of an imported report: header and footer bands, a group expression,
 * sort entries and flags for page breaks and keeping content together. WriteGroupXml writes all of
 * this as a Group element. BandedList keeps these objects in its group collection, adds their band
 * heights to its own height and turns each one into a nested data grouping. A group created
 * without a name takes a generated one from a counter that every Group instance shares.
 */
using System.Xml;
using GrapeCity.ActiveReports.Imports.Access.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Imports.Access.CustomControls
{
	internal class Group
	{
		/// <summary>
		/// The counter is static and lives for the whole process, and only an unnamed construction
		/// advances it, so the first two unnamed groups become Group1 and Group2 whatever they
		/// belong to.
		/// </summary>
		private static int _nameIndex = 1;

		private const string DEFAULT_NAME = "Group";

		private HeaderFooterBand _header;
		private HeaderFooterBand _footer;
		private string _name;
		private bool _pageBreakAtStart;
		private bool _pageBreakAtEnd;
		private bool _keepTogether;
		private ExpressionInfo _groupExpression; 
		private SortByCollection _sorting; 

		public Group() : this(string.Empty)
		{
		}


		public Group(string name)
		{
			_header = new HeaderFooterBand();
			_footer = new HeaderFooterBand();
			_sorting = new SortByCollection();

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

		public HeaderFooterBand Header
		{
			get { return _header; }
			set { _header = value; }
		}

		public HeaderFooterBand Footer
		{
			get { return _footer; }
			set { _footer = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public ExpressionInfo GroupExpression
		{
			get { return _groupExpression; }
			set { _groupExpression = value; }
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

		public SortByCollection Sorting
		{
			get { return _sorting; }
		}


		/// <summary>
		/// Writes the element under DEFAULT_NAME, so the element is named Group no matter what
		/// _name holds. The element name and the text prefix of generated names share this one
		/// constant.
		/// </summary>
		internal void WriteGroupXml(XmlWriter writer) {
			writer.WriteStartElement(DEFAULT_NAME);
			writer.WriteAttributeString("Name", _name);

			// Each flag is written only when true, as an element whose text is the bool's
			// ToString, "True". A false flag leaves no element at all.
			if (_pageBreakAtStart) {
				writer.WriteStartElement("PageBreakAtStart");
				writer.WriteString(_pageBreakAtStart.ToString());
				writer.WriteEndElement();
			}

			if (_pageBreakAtEnd) {
				writer.WriteStartElement("PageBreakAtEnd");
				writer.WriteString(_pageBreakAtEnd.ToString());
				writer.WriteEndElement();
			}

			if (_keepTogether) {
				writer.WriteStartElement("KeepTogether");
				writer.WriteString(_keepTogether.ToString());
				writer.WriteEndElement();
			}

			// Header and footer come after the flags. The setters accept null, and a null band is
			// left out of the output.
			if (_header != null) {
				_header.WriteBandXml(writer, BandType.HeaderBand);
			}

			if (_footer != null) {
				_footer.WriteBandXml(writer, BandType.FooterBand);
			}

			writer.WriteEndElement();
		}

	}
}
