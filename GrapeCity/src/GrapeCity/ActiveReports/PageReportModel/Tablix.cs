/*
 * Models a tablix as a corner, a body and row and column member hierarchies, each pointing back to
 * this tablix as its parent. Components gathers the report items in the corner cells, column
 * headers, row headers and body cells. ReportItemsInScope and ChildScopes expose those parts for
 * scope walking. Validate runs ValidateCommon and then the base checks. ValidateCommon walks every
 * nested member of both hierarchies through GetAllTablixMembers. The PageBreak and ActionInfo
 * setters also update inherited properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	/// <summary>
	/// Represents a design of a Tablix for a report.
	/// </summary>
	[LocalizedDisplayName("TablixDisplayName")]
	[ToolboxItem(false)]
	public sealed class Tablix : DataRegion, IReportComponentContainer
	{
		/// <summary>
		/// May be null; it gets its parent only through the TablixCorner setter, unlike the body
		/// and hierarchies below.
		/// </summary>
		private TablixCorner _tablixCorner;
		private LayoutDirection _layoutDirection;
		private int _groupsBeforeRowHeader;
		private bool _repeatColumnHeaders;
		private bool _repeatRowHeaders;
		private bool _fixedColumnHeaders;
		private bool _fixedRowHeaders;
		private bool _omitBorderOnPageBreak;
		private ActionInfo _actionInfo;
		private int _frozenRows;
		private int _frozenColumns;
		private bool _repeatToFill;

		/// <summary>
		/// Created with the instance and readonly, so these parts are never null and Components and
		/// ReportItemsInScope can read them without checks.
		/// </summary>
		private readonly TablixBody _tablixBody = new TablixBody();
		private readonly TablixHierarchy _columnHierarchy = new TablixHierarchy();
		private readonly TablixHierarchy _rowHierarchy = new TablixHierarchy();
		private PageBreak _pageBreak = new PageBreak();
		private readonly SortByCollection _sorting = new SortByCollection();

		/// <summary>
		/// Class constructor.
		/// </summary>
		public Tablix()
		{
			// Links the parts created by the field initializers back to this tablix.
			_tablixBody.Parent = this;
			_columnHierarchy.Parent = this;
			_rowHierarchy.Parent = this;
		}

		/// <inheritdoc />
		public int FrozenRows
		{
			get { return _frozenRows; }
			set
			{
				// Validation runs before the assignment, so if it throws, the field keeps its
				// previous value.
				ReportValidator.ValidateInteger(value);
				_frozenRows = value;
			}
		}

		/// <inheritdoc />
		public int FrozenColumns
		{
			get { return _frozenColumns; }
			set
			{
				ReportValidator.ValidateInteger(value);
				_frozenColumns = value;
			}
		}

		/// <inheritdoc />
		public TablixCorner TablixCorner
		{
			get { return _tablixCorner; }
			set
			{
				_tablixCorner = value;
				// A null corner is stored as is; only a non-null corner gets its parent set.
				if (_tablixCorner != null)
				{
					_tablixCorner.Parent = this;
				}
			}
		}

		/// <inheritdoc />
		public TablixBody TablixBody
		{
			get { return _tablixBody; }
		}

		/// <inheritdoc />
		public TablixHierarchy TablixColumnHierarchy
		{
			get { return _columnHierarchy; }
		}

		/// <inheritdoc />
		public TablixHierarchy TablixRowHierarchy
		{
			get { return _rowHierarchy; }
		}

		/// <inheritdoc />
		public LayoutDirection LayoutDirection
		{
			get { return _layoutDirection; }
			set
			{
				ReportValidator.ValidateEnum(value, typeof(LayoutDirection));
				_layoutDirection = value;
			}
		}

		/// <inheritdoc />
		public int GroupsBeforeRowHeaders
		{
			get { return _groupsBeforeRowHeader; }
            set
			{
				ReportValidator.ValidateInteger(value);
				_groupsBeforeRowHeader = value;
			}
		}

		/// <inheritdoc />
		public bool OmitBorderOnPageBreak
		{
			get { return _omitBorderOnPageBreak; }
			set { _omitBorderOnPageBreak = value; }
		}

		/// <inheritdoc />
		public bool RepeatColumnHeaders
		{
			get { return _repeatColumnHeaders; }
			set { _repeatColumnHeaders = value; }
		}

		/// <inheritdoc />
		public bool RepeatRowHeaders
		{
			get { return _repeatRowHeaders; }
			set { _repeatRowHeaders = value; }
		}

		/// <inheritdoc />
		public bool FixedColumnHeaders
		{
			get { return _fixedColumnHeaders; }
			set { _fixedColumnHeaders = value; }
		}

		/// <inheritdoc />
		public bool FixedRowHeaders
		{
			get { return _fixedRowHeaders; }
            set { _fixedRowHeaders = value; }
		}

		/// <inheritdoc />
		public bool RepeatToFill
		{
			get { return _repeatToFill; }
			set { _repeatToFill = value; }
		}

        /// <inheritdoc />
        public bool CanScroll { get; set; }

        /// <inheritdoc />
        public Length BottomMargin { get; set; }

        /// <inheritdoc />
        public Length LeftMargin { get; set; }

        /// <inheritdoc />
        public Length RightMargin { get; set; }

        /// <inheritdoc />
        public Length TopMargin { get; set; }

		/// <summary>
		/// Get or sets a PageBreak design in the tablix.
		/// </summary>
		public PageBreak PageBreak
		{
			get
			{
				return _pageBreak;
			}
			set
			{
				// Mirrors the break location into the inherited flags: StartAndEnd sets both to
				// true, while End sets only PageBreakAtEnd and clears PageBreakAtStart. A null
				// value is stored but leaves both flags as they were.
				if (value != null)
				{
					PageBreakAtStart = value.BreakLocation == BreakLocation.Start ||
									   value.BreakLocation == BreakLocation.StartAndEnd;
					PageBreakAtEnd = value.BreakLocation == BreakLocation.End ||
									 value.BreakLocation == BreakLocation.StartAndEnd;
				}

				_pageBreak = value;
			}
		}

		/// <inheritdoc />
		public SortByCollection Sorting
		{
			get
			{
				return _sorting;
			}
		}

		/// <inheritdoc />
		public ActionInfo ActionInfo
		{
			get { return _actionInfo; }
			set
			{
                if (value != null)
                {
	                // Only the first action is copied into Action; an empty list yields null, and
	                // a null ActionInfo leaves Action untouched.
	                Action = value.Actions.FirstOrDefault();
				}
				_actionInfo = value;
			}
		}

		/// <summary>
		/// Gets the collection of ReportComponent objects contained in this ReportComponentCollection.
		/// </summary>
		public ReportComponentCollection Components
		{
			get
			{
				// A cell without contents yields null here; the nulls are dropped at the end.
				var cornersReportItems =
					(TablixCorner?.TablixCornerRows ?? Enumerable.Empty<TablixCornerRow>()).SelectMany(row => row.TablixCornerCell,
						(row, cell) => cell.CellContents?.ReportItem);

				// Expands nested members through their TablixMembers so that headers at every
				// depth are included; members without a header are skipped.
				var columHeaders =
					((IEnumerable<TablixMember>) TablixColumnHierarchy.TablixMembers).Flatten(
							c => c.TablixMembers)
						.Select(m => new {TablixMember = m, Header = m.TablixHeader})
						.Where(by => by.Header != null)
						.Select(by => by.Header.CellContents?.ReportItem);

				var rowsHeaders =
					((IEnumerable<TablixMember>) TablixRowHierarchy.TablixMembers).Flatten(
							c => c.TablixMembers)
						.Select(m => new {TablixMember = m, Header = m.TablixHeader})
						.Where(by => by.Header != null)
						.Select(by => by.Header.CellContents?.ReportItem);

				var cellsValues =
					TablixBody.TablixRows.SelectMany(
						row => row.TablixCells, (row, cell) => cell.CellContents?.ReportItem);

				// The resulting order is corner, column headers, row headers and then body cells,
				// with empty entries removed.
				return
					new ReportComponentCollection(
						cornersReportItems
						.Concat(columHeaders)
						.Concat(rowsHeaders)
						.Concat(cellsValues)
						.Where(x => x != null).Cast<IReportComponent>().ToArray());
			}
		}

		/// <inheritdoc />
		public BandLayoutOptions BandLayoutOptions { get; set; }

		/// <summary>
		/// Gets a collection of child scopes for the current table region.
		/// </summary>
		public override IEnumerable ChildScopes
		{
			get
			{
#pragma warning disable 618
				// Lists top-level row members, then top-level column members, then each in-scope
				// report item that itself defines a scope.
				ArrayList items = new ArrayList();

				items.AddRange(TablixRowHierarchy.TablixMembers);
				items.AddRange(TablixColumnHierarchy.TablixMembers);

				foreach (ReportItem item in ReportItemsInScope)
				{
					if (item is IScopeDefinition)
						items.Add(item);
				}

				return items;
#pragma warning restore 618
			}
		}

		/// <summary>
		/// Gets an enumerator which enumerates report items in the scope of current table.
		/// </summary>
		public override IEnumerable ReportItemsInScope
		{
			get
			{
#pragma warning disable 618
				// Order: corner (if any), body, row hierarchy, column hierarchy; each part is
				// expanded recursively into the report items it holds.
				ArrayList result = new ArrayList();
				if (TablixCorner != null)
				{
					foreach (ReportItem item in RomUtils.GetReportItemsFromScopeRecursively(TablixCorner.Components))
						result.Add(item);
				}

				foreach (ReportItem item in RomUtils.GetReportItemsFromScopeRecursively(TablixBody.Components))
					result.Add(item);

				foreach (ReportItem item in RomUtils.GetReportItemsFromScopeRecursively(TablixRowHierarchy.Components))
					result.Add(item);

				foreach (ReportItem item in RomUtils.GetReportItemsFromScopeRecursively(TablixColumnHierarchy.Components))
					result.Add(item);

				return result;
#pragma warning restore 618
			}
		}

		/// <summary>
		/// Checks the validity of this instance's settings.
		/// </summary>
		/// <returns>The list of warnings and errors.</returns>
		public override ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));

			// ValidateCommon entries come first, then the entries from the base class.
			ArrayList entries = new ArrayList();
			entries.AddRange(ValidateCommon( context ));
			entries.AddRange(base.Validate( context ));
			return (ValidationEntry[]) entries.ToArray(typeof(ValidationEntry));
		}

		/// <summary>
		/// Checks the validity of this instance's settings.
		/// </summary>
		/// <returns>The list of warnings and errors.</returns>
		public ValidationEntry[] ValidateCommon( ValidationContext context )
		{
			ArrayList entries = new ArrayList();

			// With NewSection set on the tablix, an information entry is added when a section name
			// is found, plus one per row member whose grouping also uses NewSection.
			if (NewSection)
			{
				string sectionName = ReportComponentValidation.FindNewSectionName(this);

				if (!string.IsNullOrEmpty(sectionName))
				{
					string msg = string.Format(Resources.TablixWithNewSectionApplied, Name, sectionName);
					entries.Add(new ValidationEntry(Severity.Information, msg, this));
				}

				foreach (TablixMember member in GetAllTablixMembers(TablixRowHierarchy.TablixMembers))
					if (member.Grouping != null && member.Grouping.NewSection)
					{
						string msg = string.Format(Resources.TablixWithGroupLevelInCombinationWithNewSection, Name, member.Grouping.Name);
						entries.Add(new ValidationEntry(Severity.Information, msg, this));
					}
			}
			else
			{
				// Without NewSection on the tablix, a single grouping with NewSection is accepted;
				// two or more give one information entry, for example three such groups still add
				// only one message.
				int sectionsCount = 0;

				foreach (TablixMember member in GetAllTablixMembers(TablixRowHierarchy.TablixMembers))
					if (member.Grouping != null && member.Grouping.NewSection)
						sectionsCount++;

				if (sectionsCount > 1)
				{
					string msg = string.Format(Resources.TablixWithMultipleGroupLevelsInCombinationWithNewSection, Name);
					entries.Add(new ValidationEntry(Severity.Information, msg, this));
				}

			}

			//validating columns ---------------------------
			foreach (TablixMember member in GetAllTablixMembers(TablixColumnHierarchy.TablixMembers))
			{
				// Column members may not repeat on a new page or keep with a group; each violation
				// is an error tied to the member.
				if( member.RepeatOnNewPage )
				{
					string msg = Resources.RdlValidations_RepeatOnNewPageParentError;
					entries.Add( new ValidationEntry(Severity.Error, msg, new System.InvalidOperationException(msg), member) );
				}

				if( member.KeepWithGroup != KeepWithGroup.None )
				{
					string msg = Resources.RdlValidations_MemberKeepWithGroupParentError;
					entries.Add( new ValidationEntry(Severity.Error, msg, new System.InvalidOperationException(msg), member) );
				}

				if( member.Grouping != null )
				{
					// Under a detail grouping, every descendant that has its own grouping adds an
					// error tied to that descendant, at any depth.
					if( IsDetail( member.Grouping ) && member.TablixMembers != null )
						foreach( TablixMember child in GetAllTablixMembers( member.TablixMembers ) )
							if( child.Grouping != null )
							{
								string msg = Resources.RdlValidations_TablixParentGroupingError_Detail;
								entries.Add( new ValidationEntry(Severity.Error, msg, new System.InvalidOperationException(msg), child) );
							}
				}
				else if( member.Sorting.Count > 0 )
				{
					// Sorting needs a grouping; a member without one but with sort entries is an
					// error.
					string msg = Resources.RdlValidations_MemberSortingWithNullGrouping;
					entries.Add( new ValidationEntry(Severity.Error, msg, new System.InvalidOperationException(msg), member) );
				}
			}

			//validating rows ---------------------------
			foreach (TablixMember member in GetAllTablixMembers(TablixRowHierarchy.TablixMembers))
			{
				// For row members, KeepWithGroup is rejected only when the member has a grouping.
				if( member.Grouping != null )
				{
					if( member.KeepWithGroup != KeepWithGroup.None )
					{
						string msg = Resources.RdlValidations_SubgroupKeepWithGroupParentError;
						entries.Add( new ValidationEntry(Severity.Error, msg, new System.InvalidOperationException(msg), member) );
					}

					// Same detail-nesting rule as for columns; since the outer loop also visits
					// nested members, a deep descendant can be reported once for each detail
					// ancestor.
					if( IsDetail( member.Grouping ) && member.TablixMembers != null )
						foreach( TablixMember child in GetAllTablixMembers( member.TablixMembers ) )
							if( child.Grouping != null )
							{
								string msg = Resources.RdlValidations_TablixParentGroupingError_Detail;
								entries.Add( new ValidationEntry(Severity.Error, msg, new System.InvalidOperationException(msg), child) );
							}
				}
				else if( member.Sorting.Count > 0 )
				{
					string msg = Resources.RdlValidations_MemberSortingWithNullGrouping;
					entries.Add( new ValidationEntry(Severity.Error, msg, new System.InvalidOperationException(msg), member) );
				}

				// A member that keeps with its group adds one error per grouped descendant, all
				// tied to this member, so one member can produce several entries.
				if( member.KeepWithGroup != KeepWithGroup.None )
					foreach( TablixMember child in GetAllTablixMembers( member.TablixMembers ) )
						if( child.Grouping != null )
						{
							string msg = Resources.RdlValidations_KeepWithGroupNoChildMembers;
							entries.Add( new ValidationEntry(Severity.Error, msg, new System.InvalidOperationException(msg), member) );
						}
			}

			// The tablix's own visibility checks come last.
			entries.AddRange(this.Visibility.Validate(context));

			return (ValidationEntry[]) entries.ToArray(typeof(ValidationEntry));
		}

		/// <summary>
		/// A grouping counts as detail when it has no group expressions or its first expression is
		/// an empty string, for example expressions [""] give true.
		/// </summary>
		private static bool IsDetail( Grouping grouping )
		{
			// Only the first expression is checked, so a grouping with expressions ["",
			// "=Fields!A.Value"] is still treated as detail.
			return grouping.GroupExpressions.Count == 0 || grouping.GroupExpressions[0].IsEmptyString;
		}

		/// <summary>
		/// Walks members depth-first with a stack and yields each member before its children.
		/// Pushing siblings in order pops them in reverse: top members A and B, with A having A1
		/// and A2, come out as B, A, A2, A1. Top-level members are included, and the walk runs
		/// lazily as the caller enumerates.
		/// </summary>
		private static IEnumerable<TablixMember> GetAllTablixMembers( TablixItems<TablixMember> tablixMembers )
		{
			var stack = new Stack<TablixMember>();
			foreach( TablixMember tm in tablixMembers )
				stack.Push( tm );

			while( stack.Count > 0 )
			{
				var member = stack.Pop();
				yield return member;
				// Leaf members may have no child collection, so a null collection simply ends that
				// branch.
				if (member.TablixMembers != null)
				{
					foreach( TablixMember tm in member.TablixMembers )
						stack.Push( tm );
				}
			}
		}
	}

}
