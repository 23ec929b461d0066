/*
 * Rebinds the sort list while keeping the user's selection where it still fits. Otherwise it falls
 * back to the last entry, and edited sortings go to the sorting property provider's
 * SynchronizeSorting.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal sealed class ChartSortingEditor : SortingEditor
	{
		public ChartSortingEditor(IServiceProvider serviceProvider, SortingPropertyProvider sortingPropertyProvider)
			: base(serviceProvider, sortingPropertyProvider)
		{
		}

		protected override void BindSortingsList()
		{
			// Selected indices are copied before the base rebind so they can be reapplied to the
			// rebuilt list.
			var selectedIndices = new List<int>(SortingExpressionsListView.SelectedIndices.Cast<int>());

			base.BindSortingsList();

			SortingExpressionsListView.Select();
			SortingExpressionsListView.SelectedItems.Clear();

			var hasSelection = false;
			if (selectedIndices.Count > 0)
			{
				foreach (var index in selectedIndices)
				{
					// Stale indices are dropped. For example, if a 4-item list had index 3
					// selected and is now 3 items long, index 3 fails and nothing is reselected
					// here.
					if (index < SortingCollection.Count)
					{
						SortingExpressionsListView.SelectedIndices.Add(index);
						hasSelection = true;
					}
				}
			}

			// With nothing restored, the last item is chosen instead (index 2 in the example
			// above). An empty collection leaves no selection.
			if (!hasSelection && SortingCollection.Count > 0)
			{
				SortingExpressionsListView.SelectedIndices.Add(SortingCollection.Count - 1);
			}

			OnItemChanged();
		}

		protected override void DoActualCollectionUpdate(IEnumerable<SortBy> sortings)
		{
			SortingPropertyProvider.SynchronizeSorting(sortings);
		}
	}
}
