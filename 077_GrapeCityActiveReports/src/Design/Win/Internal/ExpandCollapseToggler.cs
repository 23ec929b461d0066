/*
 * Sets up expand/collapse toggling for a table built by the wizard. A row or group is hidden at
 * first, and its ToggleItem names the first report item in a group header's first row and first
 * cell. AddExpandCollapseToDetails finds the last grouping marked both expand/collapse and with a
 * header. It looks up the table group at the same index and puts the toggle on the first details
 * row. SetToggleActionToTableGroup puts the same visibility on a whole group.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ExpandCollapseToggler
	{
		/// <summary>
		/// Scans from the end so the last matching grouping wins. For example, flags
		/// [expand+header, none, expand+header] give 2. Returns -1 when no grouping has both
		/// ExpandCollapseGroup and IncludeGroupHeader set.
		/// </summary>
		private static int GetLastExpandableGroupIndex(TableDataSettings tableWizardSettings)
		{
			for (int index = tableWizardSettings.TableGroupingsSettings.TableGroupings.Count() - 1; index >= 0; index--)
			{
				HeaderFooterGroupSettings grouping = tableWizardSettings.TableGroupingsSettings.TableGroupings.ElementAt(index);
				if (grouping.ExpandCollapseGroup && grouping.IncludeGroupHeader)
				{
					return index;
				}
			}
			return -1;
		}

		public static void AddExpandCollapseToDetails(TableDataSettings tableWizardSettings, Table targetTable, Details content)
		{
			int lastExpandableGroupIndex = GetLastExpandableGroupIndex(tableWizardSettings);
			if (lastExpandableGroupIndex == -1)
			{
				return;
			}
			if (targetTable.TableGroups.Any())
			{
				HeaderFooter headerFooter = null;
				// The settings index is used directly, so TableGroups must be in the same order as
				// the groupings and hold at least that many groups.
				TableGroup tableGroup = targetTable.TableGroups.ElementAt(lastExpandableGroupIndex);
				if (tableGroup.Header != null)
				{
					headerFooter = tableGroup.Header;
				}
				// An empty name means no header, rows, cells or items were found, and the details
				// are left untouched.
				string toogleElementName = GetToogleElementName(headerFooter);
				if (!string.IsNullOrWhiteSpace(toogleElementName))
				{
					PreviousGroupInfo toggleActionItem = new PreviousGroupInfo(true, toogleElementName);
					AddExpandCollapseActionsToDetails(content, toggleActionItem);
				}
			}
		}

		private static string GetToogleElementName(HeaderFooter headerFooter)
		{
			if (headerFooter == null || headerFooter.TableRows?.Count <= 0 || headerFooter.TableRows[0].TableCells.Count <= 0 || headerFooter.TableRows[0].TableCells[0].ReportItems.Count <= 0)
			{
				return string.Empty;
			}
			return headerFooter.TableRows[0].TableCells[0].ReportItems[0].Name;
		}

		/// <summary>
		/// Only the first details row gets the toggle, and an empty details section is skipped.
		/// </summary>
		private static void AddExpandCollapseActionsToDetails(Details content, PreviousGroupInfo toggleActionItem)
		{
			if (content.TableRows.Count > 0)
			{
				SetToogleActionToRowByGroup(content.TableRows[0], toggleActionItem);
			}
		}

		/// <summary>
		/// Hidden is the expression "true", the lowercased TrueString. The target starts collapsed
		/// and is revealed through the report item named in ToggleItem.
		/// </summary>
		private static Visibility CreateVisibility(PreviousGroupInfo toggleActionItem)
		{
			return new Visibility
			{
				Hidden = (ExpressionInfo)bool.TrueString.ToLowerInvariant(),
				ToggleItem = toggleActionItem.PreviousGroupName
			};
		}

		private static void SetToogleActionToRowByGroup(TableRow tableRow, PreviousGroupInfo toggleActionItem)
		{
			// Does nothing for a null row, for a previous group not marked expand/collapse, or for
			// a blank toggle name.
			if (tableRow != null && toggleActionItem.IsPreviousGroupExpandCollapse && !string.IsNullOrWhiteSpace(toggleActionItem.PreviousGroupName))
			{
				tableRow.Visibility = CreateVisibility(toggleActionItem);
			}
		}

		/// <summary>
		/// Group-level counterpart of the row method, with the same three guards, called by the
		/// group builder for every group after the first.
		/// </summary>
		public static void SetToggleActionToTableGroup(TableGroup tableGroup, PreviousGroupInfo toggleActionItem)
		{
			if (tableGroup != null && toggleActionItem.IsPreviousGroupExpandCollapse && !string.IsNullOrWhiteSpace(toggleActionItem.PreviousGroupName))
			{
				tableGroup.Visibility = CreateVisibility(toggleActionItem);
			}
		}
	}
}
