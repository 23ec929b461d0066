using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	/// <summary>
	/// Corner portion of the Tablix that is used to describe the region above row headers and to the left of column headers
	/// </summary>
	[ToolboxItem(false)]
	public sealed class TablixCorner : ReportComponent, IReportComponentContainer, IValidateable
	{
		#region Initialization
		/// <summary>
		/// Initializes a new instance of the <see cref="TablixCorner"/>
		/// </summary>
		public TablixCorner()
		{
			_tablixCornerRows = new TablixItems<TablixCornerRow>(this);
		}
		#endregion

		#region Properties
		/// <summary>
		/// List of TablixCornerRow objects
		/// </summary>
		public TablixItems<TablixCornerRow> TablixCornerRows
		{
			get { return _tablixCornerRows; }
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

			// The corner needs to fit the count of headers of the row and col hierarchies

			// Columns
			var hierarchyLevels = GetHierarchyLevels(((Tablix)this.Parent).TablixColumnHierarchy.TablixMembers);
			// GetHierarchyLevels returns one key per distinct header start offset plus a final key
			// for the deepest end, so Count - 1 is the number of header levels. For example,
			// column headers 0.25in and 0.5in deep, nested, give starts {0, 0.25in} and end
			// 0.75in, so the map has 3 entries and the corner needs 2 rows.
			if (TablixCornerRows.Count != hierarchyLevels.Count - 1)
			{
				var message = Resources.TablixCornerSizeNotMatchHierarchies;
				validationEntryList.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
			}

			// Rows
			var rowHierarchyLevels = GetHierarchyLevels(((Tablix)this.Parent).TablixRowHierarchy.TablixMembers);
			// Every corner row must have exactly as many cells as the row hierarchy has header
			// levels, counted the same way as the column levels above.
			if (TablixCornerRows.Any(r => r.TablixCornerCell.Count != rowHierarchyLevels.Count - 1))
			{
				var message = Resources.TablixCornerSizeNotMatchRowHierarchy;
				validationEntryList.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
			}

			// Ensure that there is a single Cell that creates each cell.
			int rowCount = TablixCornerRows.Count;
			// The grid width comes from the first row. The loop bound below also stops at each
			// row's own cell count, so shorter rows are only read up to their length.
			int colCount = rowCount > 0 ? TablixCornerRows[0].TablixCornerCell.Count : 0;
			bool[,] cellCreatedAlready = new bool[rowCount, colCount];

			for (int i = 0; i < rowCount; i++)
			{
				TablixCornerRow cornerRow = TablixCornerRows[i];
				for (int k = 0; k < colCount && k < cornerRow.TablixCornerCell.Count; k++)
				{
					TablixCornerCell cell = cornerRow.TablixCornerCell[k];
					// A position covered by an earlier cell's RowSpan or ColSpan may hold an empty
					// placeholder cell but must not have its own contents.
					if (cellCreatedAlready[i, k])
					{
						if (cell.CellContents != null)
						{
							var errorMessage = Resources.TablixCornerCellOverlapsOtherCell;
							validationEntryList.Add(new ValidationEntry(Severity.Error, errorMessage, new InvalidOperationException(errorMessage), cell));
						}
					}
					else
					{
						if (cell.CellContents != null)
						{
							// Spans start at j = 1, so a 1x1 cell marks nothing. RowSpan 2 marks
							// only the cell directly below it.
							for (int j = 1; j < cell.CellContents.RowSpan && i + j < rowCount; j++) cellCreatedAlready[i + j, k] = true;
							for (int j = 1; j < cell.CellContents.ColSpan && k + j < colCount; j++) cellCreatedAlready[i, k + j] = true;
							if (ReportComponentValidation.ContainsPageBreak(cell.CellContents))
							{
								var warningMessage = Resources.ContainerReportItemIsUsedForCellReportItem;
								validationEntryList.Add(new ValidationEntry(Severity.Warning, warningMessage, cell));
							}
						}
					}
				}
			}

			return (ValidationEntry[])validationEntryList.ToArray(typeof(ValidationEntry));
		}

		/// <summary>
		/// Keys 0..n-1 hold the distinct header start offsets in ascending order. Key n holds the
		/// furthest header end.
		/// </summary>
		private static Dictionary<int, Length> GetHierarchyLevels(IEnumerable<TablixMember> members)
		{
			var maxDistance = Length.Zero;
			var distances = new HashSet<Length>();
			foreach (var member in members)
			{
				var dist = CollectDistances(member, Length.Zero, distances);
				if (dist > maxDistance) maxDistance = dist;
			}

			var map = distances.OrderBy(d => d).Select((d, i) => new { Index = i, Distance = d }).ToDictionary(a => a.Index, a => a.Distance);
			// This is added after the ordered entries, so its key equals the number of distinct
			// start offsets.
			map.Add(map.Count, maxDistance);
			return map;
		}

		/// <summary>
		/// Records the start offset of every member that has a header, and returns the furthest end
		/// offset reached in this subtree.
		/// </summary>
		private static Length CollectDistances(TablixMember member, Length start, HashSet<Length> distances)
		{
			if (member.TablixHeader != null) // subtotals are always defined... and have a null header
			{
				// Offsets within 5 twips of an existing one count as the same level, so small
				// rounding differences do not create an extra level.
				if (!distances.Any(d => Math.Abs(d.ToTwips() - start.ToTwips()) < 5.0f)) // in case we have a rounding issue
				{
					distances.Add(start);
				}
			}
			var end = member.TablixHeader != null ? start + member.TablixHeader.Size : Length.Zero;
			foreach (var sm in member.TablixMembers)
			{
				// A member without a header passes its start offset through unchanged, so subtotal
				// members do not shift the levels of their children.
				var m = CollectDistances(sm, start + (member.TablixHeader != null ? member.TablixHeader.Size : Length.Zero), distances);
				if (m > end) end = m;
			}

			return end;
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
				IReportComponent[] rptComponents = TablixCornerRows.ToArray();
				return new ReportComponentCollection(rptComponents);
			}
		}
		#endregion

		#region Private
		private readonly TablixItems<TablixCornerRow> _tablixCornerRows;
		#endregion
	}
}
