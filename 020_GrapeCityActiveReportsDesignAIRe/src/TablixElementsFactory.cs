using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	/// <summary>
	/// A class that directly creates components for tablix using the NameCreationService inside the base class.
	/// </summary>
	internal sealed class TablixElementsFactory : ComponentFactoryBase
	{
		private readonly ConverterSettings _converterSettings;

		public TablixElementsFactory(ConverterSettings converterSettings)
			: base(converterSettings.NameCreationService)
		{
			_converterSettings = converterSettings;
		}

		/// <summary>
		/// Creates a <see cref="TablixCell"/> with a data field.
		/// </summary>
		/// <param name="sourceFieldName">Data field value.</param>
		/// <param name="isExpressionFields">Indicates whether it is a field that needs to be converted to an expression</param>
		/// <returns>Initialized component.</returns>
		internal TablixCell CreateTablixCell(string sourceFieldName, bool isExpressionFields = true)
		{
			TablixCell tablixCell = new TablixCell();
			tablixCell.CellContents = new CellContents();
			tablixCell.CellContents.ReportItem = CreateTextBoxForCell(sourceFieldName, isExpressionFields);
			return tablixCell;
		}

		/// <summary>
		/// Creates an initialized component <see cref="TablixCell"/>.
		/// </summary>
		/// <param name="dataElementName">Cell name.</param>
		/// <param name="expressionValue">Containing expression.</param>
		/// <returns>Initialized component.</returns>
		internal TablixCell CreateTablixCell(string dataElementName, string expressionValue)
		{
			TablixCell tablixCell = new TablixCell();
			tablixCell.CellContents = new CellContents();
			tablixCell.CellContents.ReportItem = CreateTextBoxForCell(expressionValue, dataElementName);
			return tablixCell;
		}

		/// <summary>
		/// Creates an initialized component <see cref="TablixCornerCell"/>.
		/// </summary>
		/// <param name="dataElementName">Cell name.</param>
		/// <param name="expressionValue">Containing expression.</param>
		/// <returns>Initialized component.</returns>
		internal TablixCornerCell CreateTablixCornerCell(string dataElementName, string expressionValue)
		{
			var tablixCornerCell = new TablixCornerCell();

			// A blank expression leaves CellContents unset, so callers must null-check
			// CellContents before reading ReportItem; the corner builder does this with "?.".
			if (string.IsNullOrWhiteSpace(expressionValue))
				return tablixCornerCell;

			// Only corner cells with text get a text box; empty filler cells stay bare.
			tablixCornerCell.CellContents = new CellContents();
			tablixCornerCell.CellContents.ReportItem = CreateTextBoxForCell(expressionValue, dataElementName);
			return tablixCornerCell;
		}

		/// <summary>
		/// Creates an initialized <see cref="TablixHeader"/> component with the specified expression and cell name.
		/// </summary>
		/// <param name="dataElementName">Cell name.</param>
		/// <param name="expressionValue">Containing expression.</param>
		/// <param name="size">Component header size.</param>
		/// <returns>Initialized component.</returns>
		internal TablixHeader CreateTablixHeader(string dataElementName, string expressionValue, Length size)
		{
			var tablixHeader = CreateTablixHeader(size);
			tablixHeader.CellContents = new CellContents();
			tablixHeader.CellContents.ReportItem = CreateTextBoxForCell(expressionValue, dataElementName);
			return tablixHeader;
		}

		/// <summary>
		/// Creates the initialized <see cref="TablixHeader"/> component.
		/// </summary>
		/// <param name="sourceFieldName">Name of the source field.</param>
		/// <param name="size">Component header size.</param>
		/// <param name="isExpression">Indicates whether it is a field that needs to be converted to an expression</param>
		/// <returns>Initialized component.</returns>
		internal TablixHeader CreateFieldTablixHeader(string sourceFieldName, Length size, bool isExpression = true)
		{
			var tablixHeader = CreateTablixHeader(size);
			tablixHeader.CellContents = new CellContents();
			tablixHeader.CellContents.ReportItem = CreateTextBoxForCell(sourceFieldName, isExpression);
			return tablixHeader;
		}

		/// <summary>
		/// Creates a <see cref="Tablix"/> component.
		/// </summary>
		/// <returns>Initialized component.</returns>
		internal Tablix CreateTablix()
		{
			return (Tablix)CreateComponent(typeof(Tablix));
		}

		/// <summary>
		/// Creates a <see cref="TablixRow"/> component with the specified elements and height.
		/// </summary>
		/// <param name="height">The height of the row.</param>
		/// <param name="cells">Vector of table cells.</param>
		/// <returns>Initialized component.</returns>
		internal TablixRow CreateTablixRow(Length height, TablixCell[] cells = null)
		{
			// The height is converted into the report's measurement units, so every row built here
			// shares one unit system with the headers made by CreateTablixHeader.
			var tablixRow = new TablixRow() { Height = UnitConverter.ConvertToUnit(height, _converterSettings.MeasurementUnits) };
			// An empty array is treated like null, so a row can be created first and its cells
			// added later, as the value-rows builder does.
			if (cells != null && cells.Length != 0)
				tablixRow.TablixCells.AddRange(cells);

			return tablixRow;
		}

		/// <summary>
		/// Creates a <see cref="TablixCornerRow"/> component.
		/// </summary>
		/// <returns>Initialized component.</returns>
		internal TablixCornerRow CreateTablixCornerRow()
		{
			return new TablixCornerRow();
		}

		/// <summary>
		/// Creates a <see cref="TablixMember"/> with a header.
		/// </summary>
		/// <param name="tablixHeader">The element to which the member belongs. Can be <see lang="null"/>. In this case, you need to create the title later and set it by property.</param>
		/// <returns>Initialized component.</returns>
		internal TablixMember CreateTablixMember(TablixHeader tablixHeader = null)
		{
			var tablixMember = new TablixMember();
			if (tablixHeader != null)
				tablixMember.TablixHeader = tablixHeader;

			return tablixMember;
		}

		/// <summary>
		/// Creates a <see cref="TablixMember"/> grouping element with the specified parameters.
		/// </summary>
		/// <param name="sourceFieldName">Name of the source field.</param>
		/// <param name="groupName">The name of the group.</param>
		/// <param name="tablixHeader">Header of the <see cref="TablixMember"/> element. </param>
		/// <returns>Initialized component.</returns>
		internal TablixMember CreateTablixGroup(string sourceFieldName = "", string groupName = "", TablixHeader tablixHeader = null)
		{
			// Grouping is always created, so any member from here counts as a group member even
			// when no field is given.
			var tablixMember = new TablixMember() { Grouping = new Grouping() };
	
			if (tablixHeader != null)
				tablixMember.TablixHeader = tablixHeader;

			// The group name is set only when it has visible text, so a blank name leaves whatever
			// default the Grouping object has.
			if(string.IsNullOrWhiteSpace(groupName) == false)
				tablixMember.Grouping.Name = groupName;

			// An empty source field still adds one group expression, built from an empty string
			// rather than skipped, so the group always has exactly one expression.
			var fieldNameWithInfo = string.IsNullOrWhiteSpace(sourceFieldName) ? string.Empty : ExpressionHelper.CreateDefaultExpression(sourceFieldName, true);
			tablixMember.Grouping.GroupExpressions.Add(ExpressionInfo.FromString(fieldNameWithInfo));

			return tablixMember;
		}

		/// <summary>
		/// Creates a <see cref="TablixColumn"/> component.
		/// </summary>
		/// <param name="width">Column width</param>
		/// <returns>Initialized component.</returns>
		internal TablixColumn CreateTablixColumn(Length width)
		{
			// The width is stored as given, unlike row heights and header sizes, which are
			// converted to the report's measurement units.
			return new TablixColumn() { Width = width };
		}

		#region Helpers

		/// <summary>
		/// The text box is made through CreateComponent, so it gets its name from the name creation
		/// service; an explicit name replaces it only when it is not blank.
		/// </summary>
		private TextBox CreateTextBoxForCell(string expressionValue, string dataElementName = null)
		{
			var textBox = (TextBox)CreateComponent(typeof(TextBox));
			textBox.Value = ExpressionInfo.FromString(expressionValue);

			if (string.IsNullOrWhiteSpace(dataElementName) == false)
				textBox.Name = dataElementName;

			// Default styling is applied here, so every cell text box starts from the same base
			// style before callers add header or value styles.
			TextBoxStyling.SetDefaultStyleToTextBox(textBox);
			return textBox;
		}

		/// <summary>
		/// When isExpressionFields is true, the field name is wrapped into a default field
		/// expression; otherwise the string is used as the value itself, as with literal captions.
		/// </summary>
		private TextBox CreateTextBoxForCell(string sourceFieldName, bool isExpressionFields)
		{
			var expression = isExpressionFields ? ExpressionHelper.CreateDefaultExpression(sourceFieldName, true) : sourceFieldName;
			return CreateTextBoxForCell(expression);
		}
		
		private TablixHeader CreateTablixHeader(Length size)
		{
			// Header sizes go through the same unit conversion as row heights, so mixed units are
			// not passed into the model.
			return new TablixHeader() { Size = UnitConverter.ConvertToUnit(size, _converterSettings.MeasurementUnits)};
		}

		#endregion

		#region TablixCorner logic

		/// <summary>
		/// Creates a new TablixCorner.
		/// </summary>
		/// <returns>A new initialized <see cref="TablixCorner" />.</returns>
		internal TablixCorner GetOrCreateCorner()
		{
			// Despite its name, this always returns a new corner and never reuses one.
			return new TablixCorner();
		}

		#endregion
	}
}
