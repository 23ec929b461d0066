using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents a table group.
	/// </summary>
	[ToolboxItem(false)]
	public sealed class TableGroup : ReportComponent, IReportComponentContainer, IValidateable, IScopeDefinition
	{
		private readonly SortByCollection _sorting = new SortByCollection();
		private Header _header = new Header();
		private Footer _footer = new Footer();
		/// <summary>
		/// Gets or sets the grouping of the table group.
		/// </summary>
		public Grouping Grouping { get; set; }

		/// <summary>
		/// Gets or sets the visibility information for the controls that are in this group.
		/// </summary>
		public Visibility Visibility { get; set; }

		/// <summary>
		/// Gets or sets a Boolean value indicating whether to prevent the Table footer from rendering if 
		/// there is only one available space on the page.
		/// </summary>
		public bool PreventOrphanedFooter { get; set; } = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="TableGroup"/> class.
		/// </summary>
		public TableGroup()
		{
			Grouping = new Grouping();
			Visibility = new Visibility();
			_header.Parent = this;
			_footer.Parent = this;
		}

		/// <summary>
		/// Gets the sorting information for the table group.
		/// </summary>
		public SortByCollection Sorting
		{
			get { return _sorting; }
		}

		/// <summary>
		/// Gets or sets the header.
		/// </summary>
		public Header Header
		{
			get { return _header; }
			set { _header = SetParent(value); }
		}

		/// <summary>
		/// Gets or sets the footer.
		/// </summary>
		public Footer Footer
		{
			get { return _footer; }
			set { _footer = SetParent(value); }
		}

		private T SetParent<T>(T item) where T : ReportComponent
		{
			if (item != null)
			{
				item.Parent = this;
			}
			return item;
		}

		/// <summary>
		/// Gets table components.
		/// </summary>
		public ReportComponentCollection Components
		{
			get
			{
				var components = new List<IReportComponent>();
				if (_header != null && _header.Parent != null)
				{
					components.Add(_header);
				}

				if (_footer != null && _footer.Parent != null)
				{
					components.Add(_footer);
				}

				return new ReportComponentCollection(components.ToArray());
			}
		}

		/// <summary>
		/// Determines that all group parts should be rendered together.
		/// </summary>
		public bool KeepTogether { get; set; }

		/// <summary>
		/// Gets or sets a Boolean value indicating whether to prevent the Table group header 
		/// from rendering if there is only 1 available space on the page.
		/// </summary>
		public bool PreventOrphanedHeader { get; set; }

		#region Scoping support

		string IScopeDefinition.ScopeName
		{
			get
			{
				if (Grouping == null)
					return string.Empty;
				return Grouping.Name;
			}
		}

		IScopeDefinition IScopeDefinition.ParentScope
		{
			get
			{
				// The group before this one is its parent scope; the first group's parent is the
				// table itself, or null when not attached to a Table.
				Table t = Parent as Table;
				if (t != null && t.TableGroups != null)
				{
					int index = t.TableGroups.IndexOf(this);
					if (index > 0)
						return t.TableGroups[index - 1];
				}
				return t;
			}
		}

		IEnumerable IScopeDefinition.ChildScopes
		{
			get
			{
				var list = new List<IScopeDefinition>();
				var nextTableGroup = GetNextTableGroup();
				if (nextTableGroup != null)
				{
					list.Add(nextTableGroup);
				}

				// Only report items that are themselves scopes, such as nested data regions,
				// become child scopes.
				foreach (ReportItem ri in ((IScopeDefinition)this).ReportItemsInScope)
				{
					if (ri is IScopeDefinition)
					{
						list.Add(ri as IScopeDefinition);
					}
				}
				return list;
			}
		}

		private TableGroup GetNextTableGroup()
		{
			TableGroup next = null;
			Table t = Parent as Table;
			if (t != null)
			{
				// IndexOf returns -1 when this group is not in the list, which becomes 0 here, so
				// a detached group would report the first group as its next scope.
				int index = t.TableGroups.IndexOf(this) + 1;
				if (index >= 0 && index < t.TableGroups.Count)
					next = t.TableGroups[index];
			}
			return next;
		}

		IEnumerable IScopeDefinition.ReportItemsInScope
		{
			get
			{
				List<ReportItem> reportItemList = new List<ReportItem>();
				if (Header != null)
				{
					foreach (ReportItem ri in TableRowCollection.ReportItemsFromTableRows(Header.TableRows))
						reportItemList.Add(ri);
				}
				if (Footer != null)
				{
					foreach (ReportItem ri in TableRowCollection.ReportItemsFromTableRows(Footer.TableRows))
						reportItemList.Add(ri);
				}
				return reportItemList;
			}
		}
		#endregion

		#region IValidateable Members

		/// <summary>
		/// Returns array of all the validation errors for this TableGroup.
		/// </summary>
		/// <param name="context">The validation context.</param>
		/// <returns>An array of validation errors. If the TableGroup is valid, the array is empty.</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}
			var issues = new List<ValidationEntry>();
			// A group needs both a name and a non-empty expression; missing either gives one
			// MissingRequiredElement error, and Grouping.Validate is then skipped.
			if (Grouping == null || string.IsNullOrEmpty(Grouping.Name) || IsNullOrEmptyGroupExpression())
			{
				var ex = ValidationReportException.MissingRequiredElement(nameof(TableGroup), nameof(Grouping));
				issues.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
			}
			else if (Grouping.Name.Length > 0 || Grouping.GroupExpressions.Count > 0 || Grouping.Filters.Count > 0)
			{
				issues.AddRange(Grouping.Validate(context));
			}

			if (Visibility != null)
			{
				issues.AddRange(Visibility.Validate(context));
			}

			issues.AddRange(_sorting.Validate(context));
			return issues.ToArray();
		}

		private bool IsNullOrEmptyGroupExpression()
		{
			// One empty-string expression counts as no expression, matching the table's details
			// check.
			return Grouping == null
				|| Grouping.GroupExpressions.Count == 0
				|| Grouping.GroupExpressions.Count == 1
				&& Grouping.GroupExpressions[0].IsEmptyString;
		}
		#endregion

		/// <summary>
		/// Compiles an array of ExpressionInfo returned from TableGrouping, Header, and Footer GetExpressions() method calls.
		/// </summary>
		/// <returns>Returns ExpressionInfo[]</returns>
		internal ExpressionInfo[] GetExpressions()
		{
			// The first entry is always present, the empty-string expression when Visibility is
			// null, so callers see one leading visibility slot per group.
			return new[]
				{
					Visibility?.Hidden ?? ExpressionInfo.EmptyString
				}
				.Concat(Sorting.Select(s=>s.SortExpression))
				.Concat(Grouping?.GetExpressions() ?? Array.Empty<ExpressionInfo>())
				.Concat(Header?.GetExpressions() ?? Array.Empty<ExpressionInfo>())
				.Concat(Footer?.GetExpressions() ?? Array.Empty<ExpressionInfo>())
				.ToArray();
		}
	}
}
