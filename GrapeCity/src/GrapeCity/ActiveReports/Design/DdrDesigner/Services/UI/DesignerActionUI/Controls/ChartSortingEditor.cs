/*
 * Sorting editor for charts that keeps the list selection when the list is rebound and sends
 * collection updates through the provider's SynchronizeSorting.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal sealed class ChartSortingEditor : SortingEditor
	{
		public ChartSortingEditor(System.IServiceProvider serviceProvider, SortingPropertyProvider provider) : base(serviceProvider, provider)
		{
		}

		/// <summary>
		/// Restores each previously selected index that is still in range, or else selects the last
		/// item. For example, with 3 items, {1,3} reselects 1 and {5} selects 2. An empty
		/// collection is left with no selection.
		/// </summary>
		protected override void BindSortingsList()
		{
			// The indices are copied first because rebinding the list loses the current selection.
			var indexes = new List<int>(SortingExpressionsListView.SelectedIndices.Cast<int>());
			base.BindSortingsList();
			SortingExpressionsListView.Select();
			SortingExpressionsListView.SelectedItems.Clear();
			var wasSelected = false;
			if (indexes.Count > 0)
			{
				foreach (var desired in indexes)
				{
					if (desired < SortingCollection.Count)
					{
						SortingExpressionsListView.SelectedIndices.Add(desired);
						wasSelected = true;
					}
				}
			}

			if (wasSelected == false && SortingCollection.Count > 0)
			{
				SortingExpressionsListView.SelectedIndices.Add(SortingCollection.Count - 1);
			}

			OnItemChanged();
		}

		protected override void DoActualCollectionUpdate(IEnumerable<SortBy> value)
		{
			SortingPropertyProvider.SynchronizeSorting(value);
		}
	}
}
