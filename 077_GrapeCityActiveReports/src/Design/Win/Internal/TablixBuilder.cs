/*
 * Factory for tablix parts used when generating a table: cells, corner cells, headers, rows,
 * members, groups and columns. Text boxes come from the attached TablixDesigner's default report
 * item when a designer is present. Otherwise a plain TextBox with the default style applied is
 * used. Static members need no designer, while instance members depend on the tablix and host
 * given to the constructor.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TablixBuilder
	{

		/// <summary>
		/// Null when no tablix was given or the host's designer is not a TablixDesigner. That
		/// switches text box creation to the plain, styled path.
		/// </summary>
		private TablixDesigner _designer { get; }
		
		private IDesignerHost _designerHost { get; }
		/// <summary>
		/// Shared default helper instance.
		/// </summary>
		public static TablixBuilder Default = new TablixBuilder(null, null);

		/// <summary>
		/// When a tablix is given, designerHost must be non-null, since it is dereferenced to
		/// resolve the designer.
		/// </summary>
		public TablixBuilder(Tablix tablix, IDesignerHost designerHost)
		{
			this._designerHost = designerHost;
			if (tablix != null)
			{
				this._designer = _designerHost.GetDesigner(tablix) as TablixDesigner;
			}
		}

		internal static Tablix CreateTablix(string newReportName)
		{
			return new Tablix
			{
				Name = newReportName
			};
		}

		private static TablixHeader CreateTablixHeader(Length size)
		{
			return new TablixHeader
			{
				Size = size
			};
		}

		/// <summary>
		/// The bool overload is chosen. With setDefaultExpression true the value is wrapped by
		/// CreateDefaultExpression; otherwise it is stored verbatim.
		/// </summary>
		internal TablixCell CreateTablixCell(string value, bool setDefaultExpression = true)
		{
			TablixCell tablixCell = new TablixCell();
			tablixCell.CellContents = new CellContents();
			tablixCell.CellContents.ReportItem = CreateTextBoxForCell(value, setDefaultExpression);
			return tablixCell;
		}

		internal TablixCell CreateTablixCell(string value, string name)
		{
			TablixCell tablixCell = new TablixCell();
			tablixCell.CellContents = new CellContents();
			tablixCell.CellContents.ReportItem = CreateTextBoxForCell(name, value);
			return tablixCell;
		}

		internal TablixCornerCell CreateTablixCornerCell(string name, string value)
		{
			TablixCornerCell tablixCornerCell = new TablixCornerCell();
			// A blank value yields a corner cell with no CellContents at all.
			if (string.IsNullOrWhiteSpace(value))
			{
				return tablixCornerCell;
			}
			tablixCornerCell.CellContents = new CellContents();
			tablixCornerCell.CellContents.ReportItem = CreateTextBoxForCell(value, name);
			return tablixCornerCell;
		}

		internal TablixHeader CreateTablixHeader(string name, string value, Length width)
		{
			TablixHeader tablixHeader = CreateTablixHeader(width);
			tablixHeader.CellContents = new CellContents();
			tablixHeader.CellContents.ReportItem = CreateTextBoxForCell(value, name);
			return tablixHeader;
		}

		/// <summary>
		/// The text box gets no explicit name. fieldName is wrapped as a default expression unless
		/// isExpression is false.
		/// </summary>
		internal TablixHeader CreateFieldTablixHeader(string fieldName, Length width, bool isExpression = true)
		{
			TablixHeader tablixHeader = CreateTablixHeader(width);
			tablixHeader.CellContents = new CellContents();
			tablixHeader.CellContents.ReportItem = CreateTextBoxForCell(fieldName, isExpression);
			return tablixHeader;
		}

		/// <summary>
		/// A null or empty dataMembers array leaves the row with no cells.
		/// </summary>
		internal static TablixRow CreateTablixRow(Length height, TablixCell[] dataMembers = null)
		{
			TablixRow tablixRow = new TablixRow
			{
				Height = height
			};
			if (dataMembers != null && dataMembers.Length != 0)
			{
				CollectionExtensions.AddRange(tablixRow.TablixCells, dataMembers);
			}
			return tablixRow;
		}

		internal static TablixCornerRow CreateTablixCornerRow()
		{
			return new TablixCornerRow();
		}

		/// <summary>
		/// Without a header the member is a bare TablixMember with no grouping.
		/// </summary>
		internal static TablixMember CreateTablixMember(TablixHeader member = null)
		{
			TablixMember tablixMember = new TablixMember();
			if (member != null)
			{
				tablixMember.TablixHeader = member;
			}
			return tablixMember;
		}

		/// <summary>
		/// The group always receives exactly one group expression. A blank expression adds an
		/// empty-string expression, while a blank name leaves Grouping.Name unchanged.
		/// </summary>
		internal static TablixMember CreateTablixGroup(string expression = "", string name = "", TablixHeader member = null)
		{
			TablixMember tablixMember = new TablixMember
			{
				Grouping = new Grouping()
			};
			if (member != null)
			{
				tablixMember.TablixHeader = member;
			}
			if (!string.IsNullOrWhiteSpace(name))
			{
				tablixMember.Grouping.Name = name;
			}
			string groupExpression = ((!string.IsNullOrWhiteSpace(expression)) ? AggregationExpressionBuilder2.CreateDefaultExpression(expression, true) : string.Empty);
			tablixMember.Grouping.GroupExpressions.Add(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(groupExpression));
			return tablixMember;
		}

		internal static TablixColumn CreateTablixColumn(Length width)
		{
			return new TablixColumn
			{
				Width = width
			};
		}

		/// <summary>
		/// With a designer, DefaultReportItem supplies the text box and no extra style is applied.
		/// A blank cellName keeps whatever name the text box already has.
		/// </summary>
		private TextBox CreateTextBoxForCell(string cellValue, string cellName = null)
		{
			TextBox textBox = ((_designer == null) ? new TextBox() : (_designer.DefaultReportItem() as TextBox));
			textBox.Value = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(cellValue);
			if (!string.IsNullOrWhiteSpace(cellName))
			{
				textBox.Name = cellName;
			}
			if (_designer == null)
			{
				TextBoxStyleApplier.SetDefaultStyleToTextBox(textBox);
			}
			return textBox;
		}

		/// <summary>
		/// isExpression false passes the text through unchanged as the value.
		/// </summary>
		private TextBox CreateTextBoxForCell(string cellValue, bool isExpression)
		{
			string expressionValue = (isExpression ? AggregationExpressionBuilder2.CreateDefaultExpression(cellValue, true) : cellValue);
			return CreateTextBoxForCell(expressionValue);
		}

		/// <summary>
		/// Returns the corner already on the designer's tablix when there is one. Otherwise it
		/// returns a new corner that is not attached to anything.
		/// </summary>
		internal TablixCorner GetOrCreateCorner()
		{
			return _designer?.ReportItem?.TablixCorner ?? new TablixCorner();
		}
	}
}
