using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents a design of a details section of the report.
	/// </summary>
	[ToolboxItem(false)]
	public sealed class Details : ReportComponent, IReportComponentContainer, IScopeDefinition, IValidateable
	{
		/// <summary>
		/// Rows added to this collection get this Details as their Parent through the handler wired
		/// in the constructor.
		/// </summary>
		private readonly TableRowCollection _tableRows = new TableRowCollection();
		/// <summary>
		/// Grouping and Visibility are replaceable and may be set to null; ScopeName and
		/// GetExpressions guard against that.
		/// </summary>
		private Grouping _grouping = new Grouping();
		private readonly SortByCollection _sorting = new SortByCollection();
		private Visibility _visibility = new Visibility();

		/// <summary>
		/// Default constructor
		/// </summary>
		public Details()
		{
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
		/// Gets or sets the Grouping reference for regions that group the report by where each group contains its own set of report items.
		/// </summary>
		public Grouping Grouping
		{
			get
			{
				return _grouping;
			}
			set
			{
				_grouping = value;
			}
		}

		/// <summary>
		/// Gets the collection of fields that identify how to sort values in a Columns collection.
		/// </summary>
		public SortByCollection Sorting
		{
			get
			{
				return _sorting;
			}
		}

		/// <summary>
		/// Gets or sets the visibility of the report item.
		/// </summary>
		public Visibility Visibility
		{
			get
			{
				return _visibility;
			}
			set
			{
				_visibility = value;
			}
		}

		/// <summary>
		/// Gets the collection of ReportComponent objects contained in this ReportComponentCollection.
		/// </summary>
		public ReportComponentCollection Components
		{
			
			get
			{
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
		/// Gets or sets the value indicating whether all of detail rows should stay together on the same page, if possible.
		/// </summary>
		public bool KeepTogether { get; set; }

		/// <summary>
		/// A Details with no Grouping reports an empty scope name rather than failing.
		/// </summary>
		string IScopeDefinition.ScopeName { get { return this.Grouping == null ? string.Empty : this.Grouping.Name; } }

		IScopeDefinition IScopeDefinition.ParentScope
		{
			get
			{
				// The parent scope is the innermost table group, which is the last one in
				// TableGroups, when any exist. Otherwise it is the Table itself, or null when the
				// parent is not a Table.
				Table table = Parent as Table;
				if (table != null && table.TableGroups != null && table.TableGroups.Count > 0)
					return table.TableGroups[table.TableGroups.Count - 1];
				return table;
			}
		}

		IEnumerable IScopeDefinition.ChildScopes
		{
			get
			{
#pragma warning disable 618
				// Child scopes are the report items in the rows that are themselves scope
				// definitions, such as nested data regions.
				return ((IScopeDefinition) this).ReportItemsInScope.OfType<IScopeDefinition>();
#pragma warning restore 618
			}
		}

		IEnumerable IScopeDefinition.ReportItemsInScope
		{
			get
			{
				return TableRowCollection.ReportItemsFromTableRows(TableRows);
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
			// Only the Visibility is checked here; rows, grouping and sorting are not validated by
			// this method.
			if (_visibility != null)
				result.AddRange(_visibility.Validate(context));
			return result.ToArray();
		}

        internal ExpressionInfo[] GetExpressions()
        {
            // The order is sort expressions, then row visibilities, then own visibility, then
            // grouping expressions. Missing visibilities are padded with EmptyString, so the row
            // part keeps one entry per row.
            return Sorting.Select(s => s.SortExpression)
                .Concat(TableRows.Select(t => t.Visibility?.Hidden ?? ExpressionInfo.EmptyString))
                .Concat(new[] { this.Visibility?.Hidden ?? ExpressionInfo.EmptyString })
                .Concat( Grouping?.GetExpressions() ?? Enumerable.Empty<ExpressionInfo>())
                .ToArray();
        }
    }
}
