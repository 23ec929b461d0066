using System;
using System.Collections;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

// Suppress warnings about missing xml comments
#pragma warning disable 1591

namespace GrapeCity.ActiveReports.PageReportModel
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	/// <summary>
	/// Row or column in a TablixHierarchy.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public sealed class TablixMember : ReportComponent, IReportComponentContainer, IValidateable, IScopeDefinition
	{
		#region Initialization
		///<summary>
		/// Initializes a new instance of the <see cref="TablixMember"/>
		///</summary>
		public TablixMember()
		{
			// These defaults mean a new member has no grouping, no header, an empty
			// DataElementName and empty sorting.
			this.CustomProperties = new CustomPropertyDefinitionCollection();
			this.DataElementOutput = DataElementOutput.Auto;
			this.DataElementName = String.Empty;
			this.KeepWithGroup = KeepWithGroup.None;
			this.Sorting = new SortByCollection();
			this.Visibility = new Visibility();
			// Child members are parented to this member, so ParentScope walks pass through it.
			this.TablixMembers = new TablixItems<TablixMember>(this);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Expression that defines the data grouping for the row or column
		/// </summary>
		public Grouping Grouping { get; set; }

		/// <summary>
		/// Expressions that specify the grouping and order of the detail rows or columns.
		/// </summary>
		public SortByCollection Sorting { get; private set; }

		/// <summary>
		/// Definition of visibility of the row or column
		/// </summary>
		public Visibility Visibility { get; set; }

		/// <summary>
		/// List containing TablixMember objects.
		/// </summary>
		public TablixItems<TablixMember> TablixMembers { get; private set; }

		/// <summary>
		/// Defines headers for a row or column member. Do not specify for Subtotal rows or columns.
		/// </summary>
		public TablixHeader TablixHeader { get; set; }

        /// <summary>
        /// Collection containing custom properties and values.
        /// </summary>
        public CustomPropertyDefinitionCollection CustomProperties { get; private set; }

        /// <summary>
        /// True if data in the group or details are fixed (do not sort or filter at render time).
        /// </summary>
        public bool FixedData { get; set; }

        /// <summary>
        /// True if the level should be hidden if there are no details.
        /// </summary>
        public bool HideIfNoRows { get; set; }

        /// <summary>
        /// The keep-with-group attribute tells where to keep a header row with respect to its associated
        /// group of detail rows - that is, it prevents a page break from occurring between the header
        /// and its associated group of detail rows. If the keep-with-group attribute is set to after, a
        /// page break is prevented from occurring between the table header row and its group of detail
        /// rows, so the table header row appears as the last line on the page. It is then repeated on
        /// every page that has rows from the detail group. If the keep-with-group attribute is set to
        /// before, a page break is prevented from occurring between the table footer row and its group
        /// of detail rows, so the table footer row appears as the first row on the page. It is then
        /// repeated on every page that has rows from the detail group.
        /// </summary>
        /// <remarks>For a detail row, the keep-with-group attribute instructs the report not to allow a page
        /// break between the detail row and its associated header or footer rows.</remarks>
        public KeepWithGroup KeepWithGroup { get; set; }

        /// <summary>
        /// True if the column or table headers should be repeated on a new page when the data is split
        /// across multiple pages.
        /// </summary>
        public bool RepeatOnNewPage { get; set; }

        /// <summary>
        /// True if the row or column is an additional row or column that is added if a subtotal is defined
        /// for group header.
        /// </summary>
        public bool IsExtraTotal { get; set; }

        /// <summary>
        /// Default height or width for new pages when SpanRows or SpanColumns is true. If not specified,
        /// the above Tablix Size is used.
        /// Ignored if the definition is not corresponds to RowMember or ColumnMember
        /// </summary>
        /// <see cref="TablixRow.Height"/>
        /// <see cref="TablixColumn.Width"/>
        public Length? ExtraTotalSize { get; set; }

        /// <summary>
        /// True/<c>true</c> if the level should span no cells. If the level has no header and has no footer,
        /// the number of cells spanned by the level is one; otherwise, the number of cells spanned is zero.
        /// </summary>
        public bool IsZeroSpan { get; set; }

        /// <summary>
        /// The element name used to tag XML data. The name must be a valid XML element name and be unique 
        /// in the scope of the data set.
        /// </summary>
        public string DataElementName { get; set; }

        /// <summary>
        /// Defines how item will be rendered to data (XML) output.
        /// </summary>
        public DataElementOutput DataElementOutput { get; set; }

        /// <summary>
        /// A string (true or false) determining whether or not the data rendered to an element should be 
        /// grouped together. The default behavior is to group all data for an element together. The elements 
        /// are only grouped when the data is rendered to the XML format.
        /// </summary>
        public bool KeepTogether { get; set; }
		#endregion
		#region Validation
		/// <summary>
		/// Performs validation of component and it's properties
		/// </summary>
		/// <param name="context">Validation context</param>
		/// <returns>Array of <see cref='ValidationEntry'/> objects</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null) throw new ArgumentNullException(nameof(context));
			ArrayList validationEntryList = new ArrayList();

            // A name is only required when the header actually shows a report item.
            if (string.IsNullOrEmpty(DataElementName))
            {
                if (TablixHeader != null && TablixHeader.CellContents != null && TablixHeader.CellContents.ReportItem != null)
                {
                    string message = Resources.MemberDataElementNameShouldBeSpecifed;
                    validationEntryList.Add(new ValidationEntry(Severity.Error, message, this));
                }
            }
            else
            {
                // A name that is given must be a valid CLR identifier. This reuses the same
                // message as a missing name.
                if (!ReportComponentValidation.IsValidCLRIdentifier(DataElementName))
                {
                    string message = Resources.MemberDataElementNameShouldBeSpecifed;
                    validationEntryList.Add(new ValidationEntry(Severity.Error, message, this));
                }
            }

			return (ValidationEntry[])validationEntryList.ToArray(typeof(ValidationEntry));
		}
		#endregion

		#region IReportComponentContainer Members
		/// <summary>
		/// References to the components (typically report items) contained within the current container
		/// </summary>
		public ReportComponentCollection Components
		{
			get
			{
				// Header first, then child members. Containers are enumerated in this order.
				ArrayList subComponents = new ArrayList();
				if (this.TablixHeader != null)
					subComponents.Add(this.TablixHeader);

				if (TablixMembers != null)
					subComponents.AddRange(TablixMembers.ToArray());

				return new ReportComponentCollection((IReportComponent[]) subComponents.ToArray(typeof (IReportComponent)));
			}
		}
		#endregion

		#region IScopeDefinition Members

		string IScopeDefinition.ScopeName
		{
			// A member without grouping reports an empty scope name, not null.
			get { return this.Grouping == null ? "" : this.Grouping.Name; }
		}

		IScopeDefinition IScopeDefinition.ParentScope
		{
			get
			{
				// Skips containers that are not scopes, such as TablixHierarchy. Returns null when
				// no scope is found above this member.
				IReportComponentContainer parent = this.Parent;
				while (!(parent is IScopeDefinition) && parent != null) parent = parent.Parent;
				return parent as IScopeDefinition;
			}
		}

		IEnumerable IScopeDefinition.ChildScopes
		{
			get
			{
				ArrayList childScopes = new ArrayList();

				// Get the first generation group children
				if (TablixMembers != null)
				{
					foreach (TablixMember tablixMember in this.TablixMembers)
						childScopes.Add(tablixMember);
				}

				// Special case for Tablix definitions: We also need to return the children that are stackable...
				foreach (ReportItem item in ((IScopeDefinition)this).ReportItemsInScope)
				{
					if (item is IScopeDefinition)
						childScopes.Add(item);
				}

				return childScopes;
			}
		}

		IEnumerable IScopeDefinition.ReportItemsInScope
		{
			get
			{
				// At most one item is in scope: the report item of the header's contents.
				if (this.TablixHeader != null)
				{
					if (this.TablixHeader.CellContents != null)
					{
						if (this.TablixHeader.CellContents.ReportItem != null)
						{
							return new ReportItem[] { this.TablixHeader.CellContents.ReportItem };
						}
					}
				}
				return new ReportItem[0];
			}
		}

		#endregion
	}
	// Restore warning disable for missing xml comments
#pragma warning restore 1591
}
