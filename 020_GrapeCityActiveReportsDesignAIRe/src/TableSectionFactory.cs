/*
 * Implements ITableStructureBuilder by sending each table section to one TableBuilder. Details,
 * header and footer go straight to it, groups go through TableGroupFactory and summary rows
 * through SummaryRowFactory. CreateGroups and CreateFooter take footer summary rows as input, such
 * as those CreateSummaryRows yields.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.PageReportModel;
using TableGroup = GrapeCity.ActiveReports.PageReportModel.TableGroup;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	internal class TableSectionFactory : ITableStructureBuilder
	{
		/// <summary>
		/// The builder that creates every element, so all sections from one instance share its
		/// settings and source fields.
		/// </summary>
		private TableBuilder tableElementsFactory;

		public TableSectionFactory(TableBuilder tableElementsFactory)
		{
			this.tableElementsFactory = tableElementsFactory;
		}

		public Details CreateDetails(TableDefinition tableDefinition, Table table)
		{
			// A missing or empty body gives no details section (null) rather than an empty one.
			if (tableDefinition.Body == null || !tableDefinition.Body.Any())
				return null;

			return tableElementsFactory.CreateTableDetails(table, tableDefinition.Body);
		}

		public IEnumerable<TableGroup> CreateGroups(TableDefinition tableDefinition, Table table, IEnumerable<TableRow> footerSummaryRows)
		{
			return TableGroupFactory.CreateTableGroups(tableDefinition, table, footerSummaryRows, tableElementsFactory);
		}

		public Header CreateHeader(Table table, TableDefinition tableDefinition, string dataSetName)
		{
			return tableElementsFactory.CreateTableHeader(table, dataSetName, tableDefinition.Body);
		}

		public Footer CreateFooter(IEnumerable<TableRow> footerSummaryRows)
		{
			return tableElementsFactory.CreateTableFooter(footerSummaryRows);
		}

		public IEnumerable<TableRow> CreateSummaryRows(TableDefinition tableDefinition)
		{
			// The returned sequence is lazy, so each enumeration builds new rows.
			return SummaryRowFactory.CreateSummaryRows(tableDefinition, tableElementsFactory);
		}
	}
}
