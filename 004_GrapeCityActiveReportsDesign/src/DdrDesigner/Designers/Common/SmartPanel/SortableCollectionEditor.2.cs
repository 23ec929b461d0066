using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel
{
	/// <summary>
	/// Adds move-up and move-down to CollectionEditor. The list view follows each move through the
	/// base class's ItemMoved handling, which keeps the moved row selected.
	/// </summary>
	internal class SortableCollectionEditor<TItem, TDesigner> : CollectionEditor<TItem, TDesigner>, ISortableCollectionWithAddEditor where TDesigner : class, IItemDesigner<TItem>
	{
		public SortableCollectionEditor(IServiceProvider serviceProvider, DesignCollection<TItem, TDesigner> collection)
			: base(serviceProvider, collection) { }

		public SortableCollectionEditor(
			IServiceProvider serviceProvider,
			DesignCollection<TItem, TDesigner> collection,
			string toolbarTitleText)
			: base(serviceProvider, collection, toolbarTitleText) { }

		public void MoveUp()
		{
			if (!CanMoveUp)
			{
				return;
			}

			// The selected designer and its index are passed together, and the collection notifies
			// the move, which the base turns into a row move.
			Collection.MoveUpWithNotify(Collection[SelectedIndex], SelectedIndex);
		}

		public void MoveDown()
		{
			if (!CanMoveDown)
			{
				return;
			}

			Collection.MoveDownWithNotify(Collection[SelectedIndex], SelectedIndex);
		}

		/// <summary>
		/// With three items, index 0 cannot move up. Index -1 (no selection) also fails this test.
		/// </summary>
		public bool CanMoveUp => SelectedIndex > 0;

		/// <summary>
		/// With three items, only indices 0 and 1 can move down, since 2 is the last.
		/// </summary>
		public bool CanMoveDown => SelectedIndex >= 0 && SelectedIndex < Collection.Count - 1;
	}
}
