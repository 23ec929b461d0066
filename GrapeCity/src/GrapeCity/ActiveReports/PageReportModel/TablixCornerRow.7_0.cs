using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.Rdl.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	/// <summary>
	/// Row in a TablixCorner.
	/// </summary>
	[ToolboxItem(false)]
	public sealed class TablixCornerRow : ReportComponent, IReportComponentContainer, IValidateable
	{
		#region Initialization
		/// <summary>
		/// Initializes a new instance of the <see cref="TablixCornerRow"/>
		/// </summary>
		public TablixCornerRow()
		{
			_tablixCornerCell = new TablixItems<TablixCornerCell>(this);
		}
		#endregion

		#region Properties
		/// <summary>
		/// List of TablixCornerCell objects
		/// </summary>
		public TablixItems<TablixCornerCell> TablixCornerCell
		{
			get { return _tablixCornerCell; }
		}
		#endregion

		#region Validation
		/// <summary>
		/// Performs validation of component and its properties.
		/// </summary>
		/// <param name="context">Validation context</param>
		/// <returns>Array of <see cref='ValidationEntry'/> objects</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null) throw new ArgumentNullException(nameof(context));
			var validationEntryList = new ArrayList();

			#region The row must have at least a cell
			// A row with no cells is reported, and the size check against the row hierarchy is
			// skipped for it.
			if (this.TablixCornerCell.Count < 1)
			{
				var error = ValidationReportException.MissingRequiredElement(nameof(TablixCornerRow), nameof(TablixCornerCell));
				validationEntryList.Add(new ValidationEntry(Severity.Error, error.Message, error, this));
			}
			else
			{
				// Find the Tablix that we are a part of
				Tablix tablix = null;
				// The direct parent is the corner, so the loop walks up the containers until it
				// finds the owning Tablix.
				IReportComponentContainer parentContainer = this.Parent;
				while (parentContainer != null && tablix == null)
				{
					tablix = parentContainer as Tablix;
					parentContainer = parentContainer.Parent;
				}

				// We need to ensure that the header corner has the correct size for all the row headers
				var maxHeaderCount = 0;
				foreach (var rowHierarchyMember in tablix.TablixRowHierarchy.TablixMembers)
				{
					// The real count is the max of all the children
					maxHeaderCount = Math.Max(maxHeaderCount, GetHeaderCount(rowHierarchyMember));
				}
				// Only too few cells is reported here. The exact count is enforced by the
				// TablixCorner check.
				if (maxHeaderCount > this.TablixCornerCell.Count)
				{
					string message = Resources.TablixCornerSizeNotMatchRowHierarchy;
					validationEntryList.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
				}
			}
			#endregion

			return (ValidationEntry[])validationEntryList.ToArray(typeof(ValidationEntry));
		}

		/// <summary>
		/// Returns the header depth: 1 if this member has a header, plus the deepest child. For
		/// example, header → child with header → grandchild without header gives 2.
		/// </summary>
		private static int GetHeaderCount(TablixMember tablixMember)
		{
			var count = 0;

			// This is the count of the subtree
			if (tablixMember != null && tablixMember.TablixHeader != null)
			{
				count++;
			}

			if (tablixMember != null && tablixMember.TablixMembers != null)
			{
				// Add the members of the hierarchy
				var addCount = 0;
				foreach (var member in tablixMember.TablixMembers)
				{
					addCount = Math.Max(addCount, GetHeaderCount(member));
				}
				count += addCount;
			}

			return count;
		}
		#endregion

		#region IReportComponentContainer Members
		/// <summary>
		/// References to the components (typically report items) contained with the current container
		/// </summary>
		public ReportComponentCollection Components
		{
			get
			{
				IReportComponent[] rptComponents = this.TablixCornerCell.ToArray();
				return new ReportComponentCollection(rptComponents);
			}
		}
		#endregion

		#region Private
		private readonly TablixItems<TablixCornerCell> _tablixCornerCell;
		#endregion
	}
}
