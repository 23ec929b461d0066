/*
 * Wraps a DesignCollection so that a sortable-collection UI can delete and reorder items through
 * one tracked selection. The caller sets SelectedItem, and Delete, MoveUp and MoveDown then act on
 * that designer through the collection's notifying methods. The Can* properties look up the item's
 * current index on every read, so they reflect moves made since it was selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base
{
	internal class SortableCollectionAdapter<TItem, TDesigner> : ISortableCollectionEditor
		where TDesigner : class, IItemDesigner<TItem>
	{
		public SortableCollectionAdapter(DesignCollection<TItem, TDesigner> collection)
		{
			_collection = collection ?? throw new ArgumentNullException(nameof(collection));
		}

		/// <summary>
		/// Assigning the same designer again is ignored, so ItemChanged fires only on a real
		/// change. Assigning null clears the selection, which makes every Can* property false.
		/// </summary>
		public TDesigner SelectedItem
		{
			get { return _selectedItem; }
			set
			{
				if (_selectedItem == value)
					return;
				_selectedItem = value;
				ItemChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public void Delete()
		{
			if (SelectedItem == null)
				return;
			_collection.RemoveWithNotify(SelectedItem);
		}

		public bool CanDelete => SelectedItem != null;

		public ICollection GetEntries()
		{
			return _collection;
		}

		public event EventHandler ItemChanged;

		public void MoveUp()
		{
			if (SelectedItem == null)
				return;
			_collection.MoveUpWithNotify(SelectedItem, _collection.IndexOf(SelectedItem));
		}

		public void MoveDown()
		{
			if (SelectedItem == null)
				return;
			_collection.MoveDownWithNotify(SelectedItem, _collection.IndexOf(SelectedItem));
		}

		public bool CanMoveUp => SelectedItem != null && _collection.IndexOf(SelectedItem) > 0;

		public bool CanMoveDown => SelectedItem != null && _collection.IndexOf(SelectedItem) < _collection.Count - 1;

		private readonly DesignCollection<TItem, TDesigner> _collection;
		private TDesigner _selectedItem;
	}
}
