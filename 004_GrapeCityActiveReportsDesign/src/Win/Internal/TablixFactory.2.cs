/*
 * Builds the parts of a tablix report item: cells, corner cells, headers, rows, columns, plain
 * members and grouping members. Every cell-like part holds a text box whose value is an
 * expression. When a designer is given, text boxes come from its DefaultReportItem and the corner
 * is taken from its existing tablix. Without one (GetDefault), text boxes are made through the
 * base factory's CreateComponent and then given a default style. Overloads that take a source
 * field name turn it into an expression with AggregationExpressionBuilder2, unless told the name
 * already is one.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class TablixFactory: ReportItemFactory
	{
		/// <summary>
		/// Null when the factory comes from GetDefault; both text-box creation and
		/// GetOrCreateCorner branch on it.
		/// </summary>
		private TablixDesigner _designer { get; }
		
		public static TablixFactory GetDefault(NameCreationService2 nameCreationService)
			=> new TablixFactory(null, nameCreationService);
		
		public TablixFactory(TablixDesigner designer, NameCreationService2 nameCreationService)
			: base(nameCreationService)
		{
			_designer = designer;
		}

		/// <summary>
		/// With isExpressionFields false, sourceFieldName becomes the text box value verbatim.
		/// Otherwise it is wrapped by CreateDefaultExpression. No data element name is passed, so
		/// the text box keeps the name it was created with.
		/// </summary>
		internal TablixCell CreateTablixCell(string sourceFieldName, bool isExpressionFields=true)
		{
			var tablixCell = new TablixCell();
			tablixCell.CellContents = new CellContents
			{
				ReportItem = CreateTextBoxForCell(sourceFieldName, isExpressionFields)
			};

			return tablixCell;
		}
		
		/// <summary>
		/// The expression is used as given, and the text box is renamed to dataElementName only
		/// when that is not blank.
		/// </summary>
		internal TablixCell CreateTablixCell(string dataElementName, string expressionValue)
		{
			var tablixCell = new TablixCell();

			tablixCell.CellContents = new CellContents
			{
				ReportItem = CreateTextBoxForCell(expressionValue, dataElementName)
			};

			return tablixCell;
		}
		
		internal TablixCornerCell CreateTablixCornerCell(string dataElementName, string expressionValue)
		{
			var cornerCell = new TablixCornerCell();

			// A blank or whitespace expression gives a corner cell with no CellContents at all,
			// not one holding an empty text box.
			if (string.IsNullOrWhiteSpace(expressionValue))
			{
				return cornerCell;
			}

			cornerCell.CellContents = new CellContents
			{
				ReportItem = CreateTextBoxForCell(expressionValue, dataElementName)
			};

			return cornerCell;
		}
	
		internal TablixHeader CreateTablixHeader(string dataElementName, string expressionValue, Length size)
		{
			var tablixHeader = CreateTablixHeader(size);

			tablixHeader.CellContents = new CellContents
			{
				ReportItem = CreateTextBoxForCell(expressionValue, dataElementName)
			};
			return tablixHeader;
		}

		internal TablixHeader CreateFieldTablixHeader(string sourceFieldName, Length size, bool isExpression=true)
		{
			var tablixHeader = CreateTablixHeader(size);

			tablixHeader.CellContents = new CellContents
			{
				ReportItem = CreateTextBoxForCell(sourceFieldName, isExpression)
			};
			return tablixHeader;
		}

		internal Tablix CreateTablix()
			=> (Tablix) CreateComponent(typeof(Tablix));

		/// <summary>
		/// Cells are appended in array order; a null or empty array leaves the row with no cells.
		/// </summary>
		internal TablixRow CreateTablixRow(Length height, TablixCell[] cells = null)
		{
			var row = new TablixRow() {Height = height};
			
			if (cells != null && cells.Length > 0)
			{
				row.TablixCells.AddRange(cells);
			}

			return row;
		}

		internal TablixCornerRow CreateTablixCornerRow()
			=> new TablixCornerRow();

		internal TablixMember CreateTablixMember(TablixHeader tablixHeader = null)
		{
			var tablixMember = new TablixMember();

			if (tablixHeader != null)
			{
				tablixMember.TablixHeader = tablixHeader;
			}

			return tablixMember;
		}

		/// <summary>
		/// Exactly one group expression is always added. It is an empty string when sourceFieldName
		/// is blank, otherwise the default expression built from it. The grouping name stays unset
		/// when groupName is blank.
		/// </summary>
		internal TablixMember CreateTablixGroup(string sourceFieldName="", string groupName="", TablixHeader tablixHeader = null)
		{
			var tablixMember = new TablixMember
			{
				Grouping = new Grouping()
			};
			
			if (tablixHeader != null)
			{
				tablixMember.TablixHeader = tablixHeader;
			}

			if (!string.IsNullOrWhiteSpace(groupName))
			{
				tablixMember.Grouping.Name = groupName;
			}

			var groupExpression = string.IsNullOrWhiteSpace(sourceFieldName)
				? string.Empty
				: AggregationExpressionBuilder2.CreateDefaultExpression(sourceFieldName, true);
			tablixMember.Grouping.GroupExpressions.Add(ExpressionInfo.FromString(groupExpression));

			return tablixMember;
		}

		internal TablixColumn CreateTablixColumn(Length width)
		{
			var tablixColumn = new TablixColumn
			{
				Width = width
			};
			return tablixColumn;
		}

		private TextBox CreateTextBoxForCell(string expressionValue, string dataElementName = null)
		{
			// On the designer path the style comes from DefaultReportItem, which is why the
			// default style is applied below only when there is no designer.
			var textBox = _designer == null 
				? (TextBox) CreateComponent(typeof(TextBox)) 
				: _designer.DefaultReportItem() as TextBox;

			textBox.Value = ExpressionInfo.FromString(expressionValue);
			
			// A blank name keeps whatever name the text box already had.
			if (!string.IsNullOrWhiteSpace(dataElementName))
			{
				textBox.Name = dataElementName;
			}

			if (_designer == null) // in other case style will be applied in DefaultReportItem
			{
				TextBoxStyleHelper2.SetDefaultStyleToTextBox(textBox);
			}

			return textBox;
		}
		
		private TextBox CreateTextBoxForCell(string sourceFieldName, bool isExpressionFields)
		{
			var tablixValue = isExpressionFields ? AggregationExpressionBuilder2.CreateDefaultExpression(sourceFieldName, true) : sourceFieldName;
			return CreateTextBoxForCell(tablixValue);
		}

		private TablixHeader CreateTablixHeader(Length size)
		{
			var tablixHeader = new TablixHeader
			{
				Size = size
			};
			return tablixHeader;
		}

		/// <summary>
		/// Returns the designer's current corner when the designer, its ReportItem and the corner
		/// are all present; otherwise a new corner that is not attached to any tablix.
		/// </summary>
		internal TablixCorner GetOrCreateCorner()
			=> _designer?.ReportItem?.TablixCorner ?? new TablixCorner();
	}
}
