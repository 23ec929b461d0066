// Stand-in for the Crystal Reports runtime's report engine (CrystalDecisions.CrystalReports.Engine), a host program
// that no registry serves: the members the report importer (067) calls, written from its callers. It cannot read the
// .rpt format: Load checks the file and hands back an empty report (one empty section in each of the seven areas,
// Letter paper with half-inch margins, no tables, fields or parameters), so the importer's code runs through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using CrystalDecisions.ReportAppServer.CommonObjectModel;
using CrystalDecisions.ReportAppServer.DataDefModel;
using CrystalDecisions.ReportAppServer.ReportDefModel;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
	/// <summary>The base of the engine's objects; RasObject is the same object in the report application server's model.</summary>
	public class EngineObjectBase
	{
		internal object RasObject => this;
	}

	/// <summary>A list of the engine's objects, by index or by name.</summary>
	public class EngineObjects<T> : IEnumerable<T> where T : class
	{
		internal readonly List<T> Items = new List<T>();

		public int Count => Items.Count;

		public T this[int index] => Items[index];

		public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
	}

	public class LoadSaveReportException : Exception
	{
		public LoadSaveReportException(string message) : base(message) { }
	}

	public class ReportDocument : EngineObjectBase, IDisposable
	{
		/// <summary>Read by the importer to see that the runtime loads; the stand-in has no licensing.</summary>
		public static bool LogLicensingExceptions { get; set; }

		public string FilePath { get; private set; } = string.Empty;

		public string Name { get; internal set; } = string.Empty;

		public bool IsSubreport { get; internal set; }

		public ReportDefinition ReportDefinition { get; } = new ReportDefinition();

		public DataDefinition DataDefinition { get; } = new DataDefinition();

		public Database Database { get; } = new Database();

		public PrintOptions PrintOptions { get; } = new PrintOptions();

		public void Load(string filename)
		{
			if (!File.Exists(filename))
				throw new LoadSaveReportException("Load report failed: " + filename);
			FilePath = filename;
			Name = Path.GetFileNameWithoutExtension(filename);
			ReportDefinition.Areas.Items.Clear();
			ReportDefinition.Sections.Items.Clear();
			foreach (AreaSectionKind kind in new[] { AreaSectionKind.ReportHeader, AreaSectionKind.PageHeader, AreaSectionKind.Detail,
				AreaSectionKind.ReportFooter, AreaSectionKind.PageFooter })
			{
				var area = new Area { Kind = kind, Name = kind.ToString() };
				var section = new Section { Name = kind + "Section1", Kind = kind, Height = kind == AreaSectionKind.Detail ? 360 : 0 };
				area.Sections.Items.Add(section);
				ReportDefinition.Areas.Items.Add(area);
				ReportDefinition.Sections.Items.Add(section);
			}
		}

		public void Close() { }

		public void Dispose() { }
	}

	public class ReportDefinition : EngineObjectBase
	{
		public Areas Areas { get; } = new Areas();

		public Sections Sections { get; } = new Sections();

		public ReportObjects ReportObjects { get; } = new ReportObjects();
	}

	public class Areas : EngineObjects<Area> { }

	public class Area : EngineObjectBase
	{
		public string Name { get; internal set; }

		public AreaSectionKind Kind { get; internal set; }

		public Sections Sections { get; } = new Sections();
	}

	public class Sections : EngineObjects<Section> { }

	public class Section : EngineObjectBase
	{
		public string Name { get; internal set; }

		public AreaSectionKind Kind { get; internal set; }

		/// <summary>In twips.</summary>
		public int Height { get; internal set; }

		public SectionFormat SectionFormat { get; } = new SectionFormat();

		public ReportObjects ReportObjects { get; } = new ReportObjects();
	}

	public class SectionFormat
	{
		public Color BackgroundColor { get; set; } = Color.White;

		public bool EnableKeepTogether { get; set; }

		public bool EnableSuppress { get; set; }

		public bool EnablePrintAtBottomOfPage { get; set; }

		public bool EnableUnderlaySection { get; set; }

		public bool EnableNewPageAfter { get; set; }

		public bool EnableNewPageBefore { get; set; }
	}

	public class ReportObjects : EngineObjects<ReportObject> { }

	public class ReportObject : EngineObjectBase, ISCRReportObject
	{
		public string Name { get; set; }

		public ReportObjectKind Kind { get; protected set; }

		/// <summary>Position and size in twips.</summary>
		public int Left { get; set; }

		public int Top { get; set; }

		public int Width { get; set; }

		public int Height { get; set; }

		public Border Border { get; } = new Border();

		public ObjectFormat ObjectFormat { get; } = new ObjectFormat();

		/// <summary>The section the object stands in, as the report application server numbers them.</summary>
		public int SectionCode { get; set; }
	}

	public class Border
	{
		public Color BackgroundColor { get; set; } = Color.Transparent;

		public Color BorderColor { get; set; } = Color.Black;

		public bool HasDropShadow { get; set; }

		public LineStyle BottomLineStyle { get; set; }

		public LineStyle LeftLineStyle { get; set; }

		public LineStyle RightLineStyle { get; set; }

		public LineStyle TopLineStyle { get; set; }
	}

	public class ObjectFormat
	{
		public bool EnableSuppress { get; set; }

		public bool EnableCanGrow { get; set; }

		public bool EnableKeepTogether { get; set; }

		public Alignment HorizontalAlignment { get; set; }
	}

	public class TextObject : ReportObject
	{
		public TextObject() { Kind = ReportObjectKind.TextObject; }

		public string Text { get; set; } = string.Empty;

		public Color Color { get; set; } = Color.Black;

		public Font Font { get; set; }
	}

	public class FieldObject : ReportObject
	{
		public FieldObject() { Kind = ReportObjectKind.FieldObject; }

		public Color Color { get; set; } = Color.Black;

		public Font Font { get; set; }

		public FieldDefinition DataSource { get; set; }
	}

	public class FieldHeadingObject : TextObject
	{
		public FieldHeadingObject() { Kind = ReportObjectKind.FieldHeadingObject; }
	}

	public class DrawingObject : ReportObject
	{
		public Color LineColor { get; set; } = Color.Black;

		public LineStyle LineStyle { get; set; } = LineStyle.SingleLine;

		/// <summary>In twips.</summary>
		public int LineThickness { get; set; }

		public int Right { get; set; }

		public int Bottom { get; set; }

		public string EndSectionName { get; set; }
	}

	public class LineObject : DrawingObject
	{
		public LineObject() { Kind = ReportObjectKind.LineObject; }

		public bool EnableExtendToBottomOfSection { get; set; }
	}

	public class BoxObject : DrawingObject
	{
		public BoxObject() { Kind = ReportObjectKind.BoxObject; }

		public Color FillColor { get; set; } = Color.Transparent;
	}

	public class PictureObject : ReportObject, ISCRPictureObject
	{
		public PictureObject() { Kind = ReportObjectKind.PictureObject; }

		public ByteArray PictureData { get; set; }
	}

	public class ChartObject : ReportObject
	{
		public ChartObject() { Kind = ReportObjectKind.ChartObject; }
	}

	public class CrossTabObject : ReportObject
	{
		public CrossTabObject() { Kind = ReportObjectKind.CrossTabObject; }
	}

	public class SubreportObject : ReportObject
	{
		public SubreportObject() { Kind = ReportObjectKind.SubreportObject; }

		public string SubreportName { get; set; }

		public bool EnableOnDemand { get; set; }

		/// <summary>The embedded report: the stand-in holds none, so an empty subreport of that name.</summary>
		public ReportDocument OpenSubreport(string subreportName) => new ReportDocument { Name = subreportName, IsSubreport = true };
	}

	public class FieldDefinition : EngineObjectBase
	{
		public string Name { get; set; }

		public string FormulaName { get; set; }

		public FieldKind Kind { get; protected set; }

		public FieldValueType ValueType { get; set; }
	}

	public class DatabaseFieldDefinition : FieldDefinition
	{
		public DatabaseFieldDefinition() { Kind = FieldKind.DatabaseField; }

		public string TableName { get; set; }

		/// <summary>How many times the report uses the field.</summary>
		public int UseCount { get; set; }
	}

	public class FormulaFieldDefinition : FieldDefinition
	{
		public FormulaFieldDefinition() { Kind = FieldKind.FormulaField; }

		public string Text { get; set; }
	}

	public class ParameterFieldDefinition : FieldDefinition
	{
		public ParameterFieldDefinition() { Kind = FieldKind.ParameterField; }

		public string ParameterFieldName { get; set; }

		public string PromptText { get; set; }
	}

	public class SummaryFieldDefinition : FieldDefinition
	{
		public SummaryFieldDefinition() { Kind = FieldKind.SummaryField; }

		public SummaryOperation Operation { get; set; }

		public FieldDefinition SummarizedField { get; set; }

		public Group Group { get; set; }
	}

	public class RunningTotalFieldDefinition : SummaryFieldDefinition
	{
		public RunningTotalFieldDefinition() { Kind = FieldKind.RunningTotalField; }
	}

	public class GroupNameFieldDefinition : FieldDefinition
	{
		public GroupNameFieldDefinition() { Kind = FieldKind.GroupNameField; }

		public Group Group { get; set; }
	}

	public class Group : EngineObjectBase
	{
		public FieldDefinition ConditionField { get; set; }
	}

	public class SortField : EngineObjectBase
	{
		public FieldDefinition Field { get; set; }

		public SortDirection SortDirection { get; set; }

		public SortFieldType SortType { get; set; }
	}

	public class FieldDefinitions : EngineObjects<FieldDefinition> { }

	public class DatabaseFieldDefinitions : EngineObjects<DatabaseFieldDefinition> { }

	public class GroupNameFieldDefinitions : EngineObjects<GroupNameFieldDefinition> { }

	public class ParameterFieldDefinitions : EngineObjects<ParameterFieldDefinition> { }

	public class SortFields : EngineObjects<SortField> { }

	public class DataDefinition : EngineObjectBase
	{
		public GroupNameFieldDefinitions GroupNameFields { get; } = new GroupNameFieldDefinitions();

		public ParameterFieldDefinitions ParameterFields { get; } = new ParameterFieldDefinitions();

		public SortFields SortFields { get; } = new SortFields();
	}

	public class Database : EngineObjectBase
	{
		public Tables Tables { get; } = new Tables();

		public TableLinks Links { get; } = new TableLinks();
	}

	public class Tables : EngineObjects<Table> { }

	public class Table : EngineObjectBase, ISCRTable
	{
		public string Name { get; set; }

		public string Location { get; set; }

		public string QualifiedName => Location;

		public string ClassName { get; set; } = "CrystalReports.Table";

		public DatabaseFieldDefinitions Fields { get; } = new DatabaseFieldDefinitions();

		public TableLogOnInfo LogOnInfo { get; } = new TableLogOnInfo();
	}

	public class TableLinks : EngineObjects<TableLink> { }

	public class TableLink : EngineObjectBase, ISCRTableLink
	{
		public Table SourceTable { get; set; }

		public Table DestinationTable { get; set; }

		public DatabaseFieldDefinitions SourceFields { get; } = new DatabaseFieldDefinitions();

		public DatabaseFieldDefinitions DestinationFields { get; } = new DatabaseFieldDefinitions();

		public CrTableJoinTypeEnum JoinType { get; set; } = CrTableJoinTypeEnum.crTableJoinTypeEqualJoin;
	}

	public class PrintOptions
	{
		public PageMargins PageMargins { get; set; } = new PageMargins(720, 720, 720, 720);

		public PaperOrientation PaperOrientation { get; set; } = PaperOrientation.Portrait;

		public PaperSize PaperSize { get; set; } = PaperSize.PaperLetter;

		/// <summary>The page width and height inside the margins, in twips.</summary>
		public int PageContentWidth => 12240 - PageMargins.leftMargin - PageMargins.rightMargin;

		public int PageContentHeight => 15840 - PageMargins.topMargin - PageMargins.bottomMargin;
	}
}
