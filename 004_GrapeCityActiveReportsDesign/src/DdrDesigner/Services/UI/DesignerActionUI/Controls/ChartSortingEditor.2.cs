/*
 * Rebinds the chart's sort-expression list while keeping the user's selection where it still fits.
 * Edited sorts are written back through the property provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal sealed class ChartSortingEditor : SortingEditor
	{
		public ChartSortingEditor(IServiceProvider serviceProvider, SortingPropertyProvider propertyProvider)
			: base(serviceProvider, propertyProvider)
		{
		}

		protected override void BindSortingsList()
		{
			// The indices are copied before the base rebind so that the earlier selection can be
			// reapplied afterwards.
			List<int> oldSelectedIndices = new List<int>(SortingExpressionsListView.SelectedIndices.Cast<int>());
			base.BindSortingsList();
			SortingExpressionsListView.Select();
			SortingExpressionsListView.SelectedItems.Clear();
			bool hasSelectedItem = false;
			if (oldSelectedIndices.Count > 0)
			{
				foreach (int index in oldSelectedIndices)
				{
					// Indices past the new count are dropped. For example, an old selection {3}
					// with two sortings selects nothing here, so the fallback below selects index
					// 1.
					if (index < SortingCollection.Count)
					{
						SortingExpressionsListView.SelectedIndices.Add(index);
						hasSelectedItem = true;
					}
				}
			}
			if (!hasSelectedItem && SortingCollection.Count > 0)
			{
				SortingExpressionsListView.SelectedIndices.Add(SortingCollection.Count - 1);
			}
			OnItemChanged();
		}

		protected override void DoActualCollectionUpdate(IEnumerable<SortBy> tmp)
		{
			// The edited sorts go to the provider's SynchronizeSorting instead of being written to
			// the collection here.
			this.SortingPropertyProvider.SynchronizeSorting(tmp);
		}
	}
}
