using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Factory for tablix elements
	/// </summary>
	internal sealed class TablixFactory : ReportItemFactory
	{
		/// <summary>
		/// Gets default factory
		/// </summary>
		/// <param name="nameCreationService"></param>
		/// <returns></returns>
		public static TablixFactory GetDefault(INameCreationService2 nameCreationService)
		{
			// No designer here, so cell text boxes are made through CreateComponent and get the
			// default style applied, not taken from a designer.
			return new TablixFactory(null, nameCreationService);
		}

		/// <summary>
		/// Null when built via GetDefault. CreateTextBoxForCell switches on this to choose how text
		/// boxes are created and styled.
		/// </summary>
		private TablixDesigner _designer { get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="TablixFactory"/> class.
		/// </summary>
		/// <param name="designer">The <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.TablixDesigner"/> to use.</param>
		/// <param name="nameCreationService"></param>
		public TablixFactory(TablixDesigner designer, INameCreationService2 nameCreationService)
			: base(nameCreationService)
		{
			_designer = designer;
		}

		/// <summary>
		/// Creates tablix cell for given field name.
		/// </summary>
		/// <param name="sourceFieldName"></param>
		/// <param name="isExpressionFields"></param>
		internal TablixCell CreateTablixCell(string sourceFieldName, bool isExpressionFields = true)
		{
			var tablixCell = new TablixCell();
			tablixCell.CellContents = new CellContents();
			// When isExpressionFields is true the field name is wrapped by
			// ExpressionBuilder.CreateDefaultExpression; when false the string is used as the
			// value unchanged.
			tablixCell.CellContents.ReportItem = CreateTextBoxForCell(sourceFieldName, isExpressionFields);
			return tablixCell;
		}

		/// <summary>
		/// Creates tablix cell for given expression value.
		/// </summary>
		/// <param name="dataElementName"></param>
		/// <param name="expressionValue"></param>
		internal TablixCell CreateTablixCell(string dataElementName, string expressionValue)
		{
			var tablixCell = new TablixCell();
			tablixCell.CellContents = new CellContents();
			// The private overload takes the expression first and the name second, the reverse of
			// this method's parameter order.
			tablixCell.CellContents.ReportItem = CreateTextBoxForCell(expressionValue, dataElementName);
			return tablixCell;
		}

		/// <summary>
		/// Creates the tablix corner cell for given expression value.
		/// </summary>
		/// <param name="dataElementName"></param>
		/// <param name="expressionValue"></param>
		internal TablixCornerCell CreateTablixCornerCell(string dataElementName, string expressionValue)
		{
			var cell = new TablixCornerCell();
			// A blank expression returns a corner cell with no CellContents at all, not a text box
			// with an empty value.
			if (string.IsNullOrWhiteSpace(expressionValue))
			{
				return cell;
			}
			cell.CellContents = new CellContents();
			cell.CellContents.ReportItem = CreateTextBoxForCell(expressionValue, dataElementName);
			return cell;
		}

		/// <summary>
		/// Creates the <see cref="T:GrapeCity.ActiveReports.PageReportModel.TablixHeader"/> with given expression value.
		/// </summary>
		/// <param name="dataElementName">Name for the actual textbox header.</param>
		/// <param name="expressionValue">Header text or expression.</param>
		/// <param name="size">Size of header</param>
		internal TablixHeader CreateTablixHeader(string dataElementName, string expressionValue, Length size)
		{
			var tablixHeader = CreateTablixHeader(size);
			tablixHeader.CellContents = new CellContents();
			tablixHeader.CellContents.ReportItem = CreateTextBoxForCell(expressionValue, dataElementName);
			return tablixHeader;
		}

		/// <summary>
		/// Creates the <see cref="T:GrapeCity.ActiveReports.PageReportModel.TablixHeader"/> with given field value.
		/// </summary>
		/// <param name="sourceFieldName">Source api field name, it can be expression or dataset field.</param>
		/// <param name="size">Size of header</param>
		/// <param name="isExpression"></param>
		internal TablixHeader CreateFieldTablixHeader(string sourceFieldName, Length size, bool isExpression = true)
		{
			var tablixHeader = CreateTablixHeader(size);
			tablixHeader.CellContents = new CellContents();
			tablixHeader.CellContents.ReportItem = CreateTextBoxForCell(sourceFieldName, isExpression);
			return tablixHeader;
		}

		/// <summary>
		/// Creates the <see cref="Tablix"/> report item.
		/// </summary>
		internal Tablix CreateTablix()
		{
			return (Tablix)CreateComponent(typeof(Tablix));
		}

		/// <summary>
		/// Creates the tablix row report item.
		/// </summary>
		/// <param name="cells">Cells to add to tablix row.</param>
		/// <param name="height">Tablix row height.</param>
		internal TablixRow CreateTablixRow(Length height, TablixCell[] cells = null)
		{
			var tablixRow = new TablixRow
			{
				Height = height
			};
			// A null or empty array returns the row with no cells.
			if (cells != null && cells.Length != 0)
			{
				tablixRow.TablixCells.AddRange(cells);
			}
			return tablixRow;
		}

		/// <summary>
		/// Creates the tablix corner row report item.
		/// </summary>
		internal TablixCornerRow CreateTablixCornerRow()
		{
			return new TablixCornerRow();
		}

		/// <summary>
		/// Returns the new instance of the Tablix's TablixMember report item
		/// </summary>
		/// <param name="tablixHeader">Tablix header for created tablix member.</param>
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
		/// Returns the new instance of the <see cref="TablixMember"/> with <see cref="Grouping"/>.
		/// </summary>
		/// <param name="sourceFieldName">Source dataset field name for grouping.</param>
		/// <param name="groupName">Name for grouping.</param>
		/// <param name="tablixHeader">Header for tablix member.</param>
		internal TablixMember CreateTablixGroup(string sourceFieldName = "", string groupName = "", TablixHeader tablixHeader = null)
		{
			var tablixMember = new TablixMember { Grouping = new Grouping() };
			if (tablixHeader != null)
			{
				tablixMember.TablixHeader = tablixHeader;
			}

			// A blank group name leaves Grouping.Name untouched.
			if (!string.IsNullOrWhiteSpace(groupName))
			{
				tablixMember.Grouping.Name = groupName;
			}

			// The grouping always gets exactly one group expression; a blank field name yields one
			// built from an empty string.
			string groupExpression = string.IsNullOrWhiteSpace(sourceFieldName) ? string.Empty : AggregationFactoryBase.CreateDefaultExpression(sourceFieldName, true);
			tablixMember.Grouping.GroupExpressions.Add(ExpressionInfo.FromString(groupExpression));
			return tablixMember;
		}

		/// <summary>
		/// Creates the tablix column report item.
		/// </summary>
		/// <param name="width">Tablix column width.</param>
		internal TablixColumn CreateTablixColumn(Length width)
		{
			return new TablixColumn { Width = width };
		}

		/// <summary>
		/// Create the text box with given expression value.
		/// </summary>
		/// <param name="expressionValue">Expression value for textbox.</param>
		/// <param name="dataElementName">Name for the actual textbox.</param>
		private TextBox CreateTextBoxForCell(string expressionValue, string dataElementName = null)
		{
			// With a designer, its default report item is used and must be a TextBox; otherwise
			// textBox is null and the Value assignment throws.
			var textBox = _designer == null
				? (TextBox)CreateComponent(typeof(TextBox))
				: _designer.DefaultReportItem() as TextBox;
			textBox.Value = ExpressionInfo.FromString(expressionValue);
			// A blank name keeps the name the text box was created with.
			if (!string.IsNullOrWhiteSpace(dataElementName))
			{
				textBox.Name = dataElementName;
			}

			// Only factory-created text boxes get the default style; designer-supplied ones keep
			// the style they came with.
			if (_designer == null)
			{
				TextBoxStyleHelper2.SetDefaultStyleToTextBox(textBox);
			}

			return textBox;
		}

		/// <summary>
		/// Create the text box with given expression value.
		/// </summary>
		/// <param name="sourceFieldName"></param>
		/// <param name="isExpressionFields"></param>
		private TextBox CreateTextBoxForCell(string sourceFieldName, bool isExpressionFields)
		{
			// No data element name is passed, so the text box keeps its created name.
			return CreateTextBoxForCell(isExpressionFields ? AggregationFactoryBase.CreateDefaultExpression(sourceFieldName, true) : sourceFieldName);
		}

		/// <summary>
		/// Create the <see cref="TablixHeader" /> report item.
		/// </summary>
		/// <param name="size">Row height.</param>
		private TablixHeader CreateTablixHeader(Length size)
		{
			return new TablixHeader { Size = size };
		}

		/// <summary>
		/// Gets the original corner
		/// </summary>
		/// <returns></returns>
		internal TablixCorner GetOrCreateCorner()
		{
			// Returns the edited tablix's existing corner when a designer supplies one, so changes
			// land on it; otherwise returns a new, unattached corner.
			return _designer?.ReportItem?.TablixCorner ?? new TablixCorner();
		}
	}
}
