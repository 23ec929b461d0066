using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using AssemblyResources = GrapeCity.ActiveReports.Rdl.AssemblyResources;
	/// <summary>
	/// Represents an RDL Table.
	/// </summary>
	[LocalizedDisplayName("TableDisplayName")]
	[ToolboxItem(false)]
	public sealed class Table : DataRegion, IReportComponentContainer
	{
		private int _frozenRows;
		private int _frozenColumns;
		private readonly TableColumnCollection _tableColumns = new TableColumnCollection();
		private Header _header = new Header();
		private readonly TableGroupCollection _tableGroups = new TableGroupCollection();
		private Details _details = new Details();
		private Footer _footer = new Footer();
		private string _detailDataElementName = "";
		private string _detailDataCollectionName = "";
		private DataElementOutput _detailDataElementOutput = DataElementOutput.Output;

		/// <summary>
		/// Gets or sets a Boolean value indicating whether to prevent the Table group footer 
		/// from rendering if only 1 available space on the page.
		/// </summary>
		public bool PreventOrphanedFooter { get; set; } = true;

		/// <summary>
		/// Creates a new instance of the <see cref="Table"/> class.
		/// </summary>
		public Table()
		{
			// Every group added to TableGroups is re-parented to this table, so TableGroup scope
			// lookups (ParentScope, next group) can find their siblings through Parent.
			_tableGroups.ItemAdded += _tableGroups_ItemAdded;
			_header.Parent = this;
			_footer.Parent = this;
			_details.Parent = this;
		}

		/// <summary>
		/// Gets or sets the number of rows to freeze starting from the top row when scrolling on HTML or WinForm Viewer.
		/// </summary>
		public int FrozenRows
		{
			get { return _frozenRows; }
			set { _frozenRows = ReportValidator.ValidateInteger(value); }
		}

		/// <summary>
		/// Gets or sets the number of columns to freeze starting from the first column when scrolling on HTML or WinForm Viewer.
		/// </summary>
		public int FrozenColumns
		{
			get { return _frozenColumns; }
			set { _frozenColumns = ReportValidator.ValidateInteger(value); }
		}

		private void _tableGroups_ItemAdded(object sender, ItemChangeEventArgs<TableGroup> e)
		{
			e.Value.Parent = this;
		}

		/// <summary>
		/// Gets the table column collection.
		/// </summary>
		public TableColumnCollection TableColumns
		{
			get { return _tableColumns; }
		}

		/// <summary>
		/// Gets or sets the table header. The header will repeat at the top of each page.
		/// </summary>
		public Header Header
		{
			get { return _header; }
			// A null header is stored as is; Components and Validate treat null as absent, while a
			// non-null value is always re-parented to this table first.
			set { _header = SetParent(value); }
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
		/// Gets the table group collection.
		/// </summary>
		public TableGroupCollection TableGroups
		{
			get { return _tableGroups; }
		}

		/// <summary>
		/// Gets or sets the table details.
		/// </summary>
		public Details Details
		{
			get { return _details; }
			set { _details = SetParent(value); }
		}

		/// <summary>
		/// Gets or sets the table footer. The footer will repeat at the bottom of each page.
		/// </summary>
		public Footer Footer
		{
			get { return _footer; }
			set { _footer = SetParent(value); }
		}

		/// <summary>
		/// Gets or sets the name of the detail data element.
		/// </summary>
		public string DetailDataElementName
		{
			get { return _detailDataElementName; }
			set { _detailDataElementName = value ?? ""; }
		}

		/// <summary>
		/// Gets or sets the name of the detail data collection.
		/// </summary>
		public string DetailDataCollectionName
		{
			get { return _detailDataCollectionName; }
			set { _detailDataCollectionName = value ?? ""; }
		}

		/// <summary>
		/// Gets or sets the output for the data element. The default is Output.
		/// </summary>
		public DataElementOutput DetailDataElementOutput
		{
			get { return _detailDataElementOutput; }
			set { _detailDataElementOutput = ReportValidator.Validate(value); }
		}

		internal bool FillPage { get; set; }

		/// <summary>
		/// This property is obsolete. Use <see cref="RepeatBlankRows"/> instead.
		/// </summary>
		[Obsolete("This property is obsolete. Use RepeatBlankRows instead.")]
		public bool RepeatToFill
		{
			get
			{
				// Any mode other than None counts as true, so reading back after setting true need
				// not give FillPage if another mode was already set.
				return RepeatBlankRows != RepeatBlankRows.None;
			}

			set
			{
				// Setting true keeps an existing non-None mode and only switches from None to
				// FillPage; setting false always resets to None.
				if (value && RepeatBlankRows == RepeatBlankRows.None)
					RepeatBlankRows = RepeatBlankRows.FillPage;
				if (!value && RepeatBlankRows != RepeatBlankRows.None)
					RepeatBlankRows = RepeatBlankRows.None;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether rows are repeated when the Table
		/// displays on multiple pages.
		/// </summary>
		public RepeatBlankRows RepeatBlankRows { get; set; }

		/// <summary>
		/// Gets or sets a Boolean value indicating whether to render the entire Table group header
		/// on a new page if there is only 1 available space on a page.
		/// </summary>
		public bool PreventOrphanedHeader { get; set; }

		/// <summary>
		/// Gets table components.
		/// </summary>
		public ReportComponentCollection Components
		{
			get
			{
				var components = new List<IReportComponent>();

				// A part whose Parent was cleared is left out of Components even though the field
				// still holds it.
				if (_header != null && _header.Parent != null)
				{
					components.Add(_header);
				}

				// Order is header, groups outer to inner, details, footer; consumers walking
				// Components see the table in that order.
				for (int i = 0; i < _tableGroups.Count; i++)
				{
					components.Add(_tableGroups[i]);
				}

				if (_details != null && _details.Parent != null)
				{
					components.Add(_details);
				}

				if (_footer != null && _footer.Parent != null)
				{
					components.Add(_footer);
				}

				return new ReportComponentCollection(components.ToArray());
			}
		}

		/// <summary>
		/// Returns array of all the validation errors for this Table.
		/// </summary>
		/// <param name="context">The validation context.</param>
		/// <returns>An array of validation errors. If the Table is valid, the array is empty.</returns>
		public override ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			var issues = new List<ValidationEntry>();
			if (TableColumns.Count == 0)
			{
				var ex = ValidationReportException.MissingRequiredElement(nameof(Table), nameof(TableColumns));
				issues.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
			}

			// Reported only when header, footer and details all have no rows; a table with just
			// group headers or footers still gets this error.
			if ((Header == null || Header.TableRows.Count == 0)
				&& (Footer == null || Footer.TableRows.Count == 0)
				&& (Details == null || Details.TableRows.Count == 0))
			{
				var message = string.Format(AssemblyResources.Resources.TableHasNoHeaderFooterDetails, Name);
				issues.Add(new ValidationEntry
				(
					Severity.Error,
					message,
					new InvalidOperationException(message),
					this
				));
			}

			// With no detail rows, page breaks on groups can only take effect through group header
			// or footer rows, so a break with none of those is reported as information.
			if (Details == null || Details.TableRows.Count == 0)
			{
				var pageBreakOnGroup = false;
				var headerFooterOnGroup = false;
				foreach (TableGroup tableGroup in TableGroups)
				{
					if (tableGroup.Grouping.PageBreak.BreakLocation != BreakLocation.None)
						pageBreakOnGroup = true;
					if (tableGroup.Header != null && tableGroup.Header.TableRows.Count > 0
						|| tableGroup.Footer != null && tableGroup.Footer.TableRows.Count > 0)
						headerFooterOnGroup = true;
				}
				if (pageBreakOnGroup && !headerFooterOnGroup)
				{
					var message = string.Format(AssemblyResources.Resources.TablePageBreakWithoutDetailAndHeaderFooterOnTableGroup, Name);
					issues.Add(new ValidationEntry
					(
						Severity.Information,
						message,
						new InvalidOperationException(message),
						this
					));
				}
			}

			if (Details != null && Details.Grouping != null)
			{
				// A details grouping with expressions needs a name; one with no expression, or a
				// single empty-string expression, is not validated at all.
				if (Details.Grouping.Name.Length == 0 && !IsNullOrEmptyGroupExpression())
				{
					var message = string.Format(AssemblyResources.Resources.TableWithoutDetailsGroupNameAssigned, Name);
					issues.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
				}
				else if (Details.Grouping.Name.Length > 0 && !IsNullOrEmptyGroupExpression())
				{
					issues.AddRange(Details.Grouping.Validate(context));
				}
			}

			// Inside a new section, page breaks and section groupings of the table's own groups
			// are ignored, and each ignored grouping gets its own message.
			if (NewSection)
			{
				var ig = ReportComponentValidation.FindNewSectionName(this);
				if (!String.IsNullOrEmpty(ig))
				{
					var message = String.Format(AssemblyResources.Resources.TablePagebreaksAreIgnored, Name, ig);
					issues.Add(new ValidationEntry(Severity.Information, message, this));
				}

				if (Details != null && Details.Grouping != null && Details.Grouping.NewSection)
				{
					var message = String.Format(AssemblyResources.Resources.TableInnermostGroupingInSectionIsIgnored, Name, Details.Grouping.Name);
					issues.Add(new ValidationEntry(Severity.Information, message, this));
                }

                foreach (TableGroup tableGroup in TableGroups)
				{
					Grouping g = tableGroup.Grouping;
					if (g.NewSection)
					{
						var message = String.Format(AssemblyResources.Resources.TableInnermostGroupingInSectionIsIgnored, Name, g.Name);
						issues.Add(new ValidationEntry(Severity.Information, message, this));
                    }
                }
			}
			else
			{
				// Outside a section, at most one grouping (details or any group) may start a new
				// section; two or more produce one message for the whole table.
				var c = (Details != null && Details.Grouping != null && Details.Grouping.NewSection) ? 1 : 0;
				foreach (TableGroup tableGroup in TableGroups)
				{
					if (tableGroup.Grouping != null && tableGroup.Grouping.NewSection)
						c++;
				}
				if (c > 1)
				{
					var message = String.Format(AssemblyResources.Resources.TableSectionGroupingsNotHavingSectionIsIgnored, Name);
					issues.Add(new ValidationEntry(Severity.Information, message, this));
				}
			}

			if (ReportComponentValidation.IsInFixedPage(this) && (PageBreakAtEnd || PageBreakAtStart))
			{
				var message = String.Format(AssemblyResources.Resources.InteractiveSizingPagebreakIsIgnored, this.GetType(), Name);
				issues.Add(new ValidationEntry(Severity.Information, message, this));
			}

			issues.AddRange(base.Validate(context));
			return issues.ToArray();
		}

		private bool IsNullOrEmptyGroupExpression()
		{
			if (Details != null)
			{
				if (Details.Grouping != null)
				{
					// Zero expressions, or exactly one that is an empty string, count as no
					// grouping; one empty plus another expression does not.
					return Details.Grouping.GroupExpressions.Count == 0 || Details.Grouping.GroupExpressions.Count == 1 && Details.Grouping.GroupExpressions[0].IsEmptyString;
				}
			}
			return true;
		}

		/// <summary>
		/// Compiles array of ExpressionInfo containing Visibility.Hidden expressions and Table MaxDetailsPerPage expression.
		/// </summary>
		/// <returns>Returns ExpressionInfo[]</returns>
		public override ExpressionInfo[] GetExpressions()
		{
			return base.GetExpressions()
				.Concat(Header?.GetExpressions() ?? Enumerable.Empty<ExpressionInfo>())
				.Concat(Details?.GetExpressions() ?? Enumerable.Empty<ExpressionInfo>())
				.Concat(Footer?.GetExpressions() ?? Enumerable.Empty<ExpressionInfo>())
				.Concat(TableGroups.Select(t => t.GetExpressions()).Aggregate(new List<ExpressionInfo>(), (l, e) =>
				{
					l.AddRange(e);
					return l;
				}))
				.Concat(TableColumns.Select(t => t.Visibility?.Hidden ?? ExpressionInfo.EmptyString).Aggregate(new List<ExpressionInfo>(), (l, e) => { l.Add(e); return l; }))
				.Concat(new[] { MaxDetailsPerPage })
				.Where(x => x != null)
				.ToArray();
		}

		/// <summary>
		/// Gets or sets the maximum number of detail rows per page.
		/// </summary>
		public ExpressionInfo MaxDetailsPerPage { get; set; }

		#region Scoping support

		public override IEnumerable ChildScopes
		{
			get
			{
				// Only the details and the outermost group are direct child scopes; inner groups
				// are reached through each group's own ChildScopes chain.
				var list = new List<IScopeDefinition>();
				if (Details != null)
				{
					list.Add(Details);
				}

				if (TableGroups.Count > 0)
				{
					list.Add(TableGroups[0]);
				}

				list.AddRange(ReportItemsInScope.OfType<IScopeDefinition>());
				return list;
			}
		}

		/// <summary>
		/// Only header and footer items are in the table's own scope; detail rows belong to the
		/// Details scope.
		/// </summary>
		public override IEnumerable ReportItemsInScope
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
	}
}
