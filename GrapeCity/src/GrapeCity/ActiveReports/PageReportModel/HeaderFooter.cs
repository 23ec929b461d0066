using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents the design of a headers or a footers of a report.
	/// </summary>
	[ToolboxItem(false)]
	public class HeaderFooter : ReportComponent, IReportComponentContainer, IValidateable
	{
		/// <summary>
		/// Rows added here have their Parent set to this header or footer through the ItemAdded
		/// handler wired in the constructor.
		/// </summary>
		private readonly TableRowCollection _tableRows = new TableRowCollection();

		internal HeaderFooter()
		{
			// Subscribing here means every row added later, including during deserialization, gets
			// this instance as its Parent.
			_tableRows.ItemAdded += _tableRows_ItemAdded;
		}

		private void _tableRows_ItemAdded(object sender, ItemChangeEventArgs<TableRow> e)
		{
			e.Value.Parent = this;
		}

		/// <summary>
		/// Gets the table rows contained in this component.
		/// </summary>
		public TableRowCollection TableRows
		{
			get
			{
				return _tableRows;
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether to repeat the header or footer on a new page.
		/// </summary>
		public bool RepeatOnNewPage { get; set; }

		/// <summary>
		/// Gets the collection of ReportComponent objects contained in this ReportComponentCollection.
		/// </summary>
		public ReportComponentCollection Components
		{

			get
			{
				// Items are collected row by row, then cell by cell, so the result follows the
				// visual order of the rows; an empty row set yields an empty collection.
				List<ReportItem> itemss = new List<ReportItem>();
				
				for (int i = 0; i < _tableRows.Count; i++)
				{
					TableRow row = _tableRows[i];
					for (int j = 0; j < row.TableCells.Count; j++)
					{
						TableCell cell = row.TableCells[j];
						itemss.AddRange(cell.ReportItems);
					}
				}

				
				IReportComponent[] items = itemss.ToArray();
				return new ReportComponentCollection(items);
			}
		}

		/// <summary>
		/// Checks the validity of this instance's settings.
		/// </summary>
		/// <returns>The list of warnings and errors.</returns>
		public ValidationEntry[] Validate( ValidationContext context )
		{
			if ( context == null )
				throw new ArgumentNullException( nameof( context ) );
			
			List<ValidationEntry> result = new List<ValidationEntry>();
			
			// Only the rows are validated; the header or footer has no settings of its own to
			// check.
			foreach(var row in TableRows)
				result.AddRange(row.Validate(context));

			return result.ToArray();
        }

        internal ExpressionInfo[] GetExpressions()
        {
            // One entry per row: a row with no Visibility contributes ExpressionInfo.EmptyString,
            // so the array length always equals the row count.
            return TableRows.Select(t => t.Visibility?.Hidden ?? ExpressionInfo.EmptyString).ToArray();
        }
    }
}
