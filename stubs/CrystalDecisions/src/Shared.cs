// Stand-in for the Crystal Reports runtime's shared types (CrystalDecisions.Shared), a host program that no registry
// serves: the members the report importer (067) calls, written from its callers.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CrystalDecisions.Shared
{
	public class ConnectionInfo
	{
		public string ServerName { get; set; } = string.Empty;

		public string DatabaseName { get; set; } = string.Empty;

		public string UserID { get; set; } = string.Empty;

		public string Password { get; set; } = string.Empty;

		public DbConnectionAttributes Attributes { get; set; } = new DbConnectionAttributes();

		public NameValuePairs2 LogonProperties { get; set; } = new NameValuePairs2();
	}

	public class TableLogOnInfo
	{
		public string TableName { get; set; }

		public ConnectionInfo ConnectionInfo { get; set; } = new ConnectionInfo();
	}

	public class DbConnectionAttributes
	{
		public NameValuePairs2 Collection { get; set; } = new NameValuePairs2();
	}

	public class NameValuePair2
	{
		public NameValuePair2(object name, object value)
		{
			Name = name;
			Value = value;
		}

		public object Name { get; set; }

		public object Value { get; set; }
	}

	public class NameValuePairs2 : IEnumerable<NameValuePair2>
	{
		private readonly List<NameValuePair2> _pairs = new List<NameValuePair2>();

		public int Count => _pairs.Count;

		public void Set(object name, object value)
		{
			var pair = _pairs.FirstOrDefault(p => Equals(p.Name, name));
			if (pair != null)
				pair.Value = value;
			else
				_pairs.Add(new NameValuePair2(name, value));
		}

		/// <summary>The value under the name, or null.</summary>
		public object Lookup(object name) => _pairs.FirstOrDefault(p => Equals(p.Name, name))?.Value;

		public IEnumerator<NameValuePair2> GetEnumerator() => _pairs.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => _pairs.GetEnumerator();
	}

	/// <summary>Page margins in twips.</summary>
	public class PageMargins
	{
		public int leftMargin;
		public int topMargin;
		public int rightMargin;
		public int bottomMargin;

		public PageMargins(int leftMargin, int topMargin, int rightMargin, int bottomMargin)
		{
			this.leftMargin = leftMargin;
			this.topMargin = topMargin;
			this.rightMargin = rightMargin;
			this.bottomMargin = bottomMargin;
		}
	}

	public enum LineStyle { NoLine, SingleLine, DoubleLine, DashLine, DotLine, BlankLine }

	public enum SummaryOperation { Sum, Average, SampleVariance, SampleStandardDeviation, Maximum, Minimum, Count, PopVariance, PopStandardDeviation, DistinctCount }

	public enum ReportObjectKind { FieldObject, TextObject, LineObject, BoxObject, SubreportObject, PictureObject, ChartObject, CrossTabObject, BlobFieldObject, MapObject, OlapGridObject, FieldHeadingObject, FlashObject }

	public enum PaperOrientation { DefaultPaperOrientation, Portrait, Landscape }

	/// <summary>The field value types; the numbers of the runtime's own list.</summary>
	public enum FieldValueType { Int8sField, Int8uField, Int16sField, Int16uField, Int32sField, Int32uField, NumberField, CurrencyField, BooleanField, DateField, TimeField, StringField, TransientMemoField, PersistentMemoField, BlobField, DateTimeField, BitmapField, IconField, PictureField, OleField, ChartField, SameAsInputField, UnknownField }

	public enum FieldKind { DatabaseField = 1, FormulaField, SummaryField, SpecialVarField, GroupNameField, ParameterField, RunningTotalField, SQLExpressionField }

	public enum SortFieldType { RecordSortField, GroupSortField }

	public enum SortDirection { AscendingOrder, DescendingOrder, OriginalOrder, SpecifiedOrder, BottomNOrder, TopNOrder, BottomPercentageOrder, TopPercentageOrder }

	/// <summary>The paper sizes; the numbers are the printer paper numbers (DMPAPER) that the runtime uses.</summary>
	public enum PaperSize
	{
		DefaultPaperSize = 0, PaperLetter = 1, PaperLetterSmall, PaperTabloid, PaperLedger, PaperLegal, PaperStatement, PaperExecutive, PaperA3,
		PaperA4, PaperA4Small, PaperA5, PaperB4, PaperB5, PaperFolio, PaperQuarto, Paper10x14, Paper11x17, PaperNote, PaperEnvelope9,
		PaperEnvelope10, PaperEnvelope11, PaperEnvelope12, PaperEnvelope14, PaperCsheet, PaperDsheet, PaperEsheet, PaperEnvelopeDL,
		PaperEnvelopeC5, PaperEnvelopeC3, PaperEnvelopeC4, PaperEnvelopeC6, PaperEnvelopeC65, PaperEnvelopeB4, PaperEnvelopeB5,
		PaperEnvelopeB6, PaperEnvelopeItaly, PaperEnvelopeMonarch, PaperEnvelopePersonal, PaperFanfoldUS, PaperFanfoldStdGerman,
		PaperFanfoldLegalGerman
	}

	public enum Alignment { DefaultAlign, LeftAlign, HorizontalCenterAlign, RightAlign, Justified, Decimal }

	public enum AreaSectionKind { ReportHeader = 1, PageHeader, GroupHeader, Detail, GroupFooter, PageFooter = 7, ReportFooter = 8 }
}
