/*
 * Holds a design collection together with a current selection and carries out the editor actions
 * on it: delete, move up, move down and add, each acting on SelectedItem. Changing SelectedItem
 * raises PropertyChanged. BindToListBox keeps a ListBox in step with the view model. Any
 * ListChanged on the collection rebuilds the list, list selection writes back to the view model,
 * and view model selection updates the list. A shared flag blocks write-back during a rebuild, and
 * the handlers are detached when the list is disposed.
 */
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base
{
	internal class SortableCollectionViewModel<TItem, TDesigner> :
		ISortableCollectionEditor,
		INonSortableCollectionEditor,
		ICollectionWithAddEditor,
		INotifyPropertyChanged
		where TDesigner : class, IItemDesigner<TItem>
	{
		#region Collections
		private readonly DesignCollection<TItem, TDesigner> _collection;
		public DesignCollection<TItem, TDesigner> Items => _collection;
		#endregion

		public SortableCollectionViewModel(DesignCollection<TItem, TDesigner> collection)
		{
			_collection = collection ?? throw new System.ArgumentNullException("collection");
		}

		private TDesigner _selectedItem;
		public TDesigner SelectedItem
		{
			get => _selectedItem;
			set
			{
				// This is a reference comparison for the class-constrained type. Setting the same
				// item again raises no event, which also ends the round trip between the list and
				// the view model.
				if (_selectedItem == value)
				{
					return;
				}
				_selectedItem = value;
				OnPropertyChanged();
			}
		}

		#region Actions support
		public void Delete()
		{
			if (SelectedItem == null)
			{
				return;
			}
			var item = SelectedItem;
			// The index is taken before removal so that the neighbour at that position can be
			// selected. Deleting B from A,B,C selects C, deleting C selects B through Last, and
			// deleting the only item selects null.
			int ind = _collection.IndexOf(item);
			_collection.RemoveWithNotify(item);
			SelectedItem = _collection.Count > 0
				? ind < _collection.Count
					? _collection[ind]
					: _collection.Last()
				: default;
		}

		public bool CanDelete => SelectedItem != null;

		public ICollection GetEntries() => _collection;
		#endregion

		#region Events
		public event System.EventHandler ItemChanged;
		#endregion

		#region MoveUp, MoveDown
		public void MoveUp()
		{
			if (SelectedItem == null)
			{
				return;
			}
			// The current index is passed along with the item, and the move itself is done by the
			// collection.
			_collection.MoveUpWithNotify(SelectedItem, _collection.IndexOf(SelectedItem));
		}

		public void MoveDown()
		{
			if (SelectedItem == null)
			{
				return;
			}
			_collection.MoveDownWithNotify(SelectedItem, _collection.IndexOf(SelectedItem));
		}


		/// <summary>
		/// With items A,B,C, CanMoveUp is false for A and CanMoveDown is false for C.
		/// </summary>
		public bool CanMoveUp => SelectedItem != null && _collection.IndexOf(SelectedItem) > 0;

		public bool CanMoveDown => SelectedItem != null && _collection.IndexOf(SelectedItem) < _collection.Count - 1;
		#endregion

		#region Add items
		/// <summary>
		/// The newly created item becomes the selection, which raises PropertyChanged.
		/// </summary>
		public void AddItem() => SelectedItem = _collection.AddWithNotify();
		#endregion
		#region Implementation of INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

	}

	internal static class SortableCollectionViewModelExtensions
	{
		public static void BindToListBox<TI, TD>(this SortableCollectionViewModel<TI, TD> viewModel, ListBox list)
			where TD : class, IItemDesigner<TI>
		{
			var binding = new ListBoxBinding<TI, TD>();
			binding.List = list;
			binding.ViewModel = viewModel;
			binding.Guard = new bool[1];

			// The list is filled once, before any handler is attached.
			binding.RefreshList();

			((IBindingList)binding.ViewModel.Items).ListChanged += binding.OnItemsListChanged;
			binding.List.SelectedIndexChanged += binding.OnListSelectionChanged;
			binding.ViewModel.PropertyChanged += binding.OnViewModelPropertyChanged;
			binding.List.Disposed += binding.OnListDisposed;
		}

		private sealed class ListBoxBinding<TI, TD>
			where TD : class, IItemDesigner<TI>
		{
			public ListBox List;
			public SortableCollectionViewModel<TI, TD> ViewModel;
			public bool[] Guard;

			internal void RefreshList()
			{
				// The flag stops the list's selection events from writing back to the view model
				// while the list is cleared and rebuilt.
				Guard[0] = true;
				List.Items.Clear();
				foreach (var item in ViewModel.Items)
				{
					List.Items.Add(item);
				}
				List.SelectedItem = ViewModel.SelectedItem;
				Guard[0] = false;
				List.Refresh();
			}

			internal void OnItemsListChanged(object sender, ListChangedEventArgs e)
			{
				RefreshList();
			}

			internal void OnListSelectionChanged(object sender, System.EventArgs e)
			{
				if (!Guard[0])
				{
					// SelectedIndex -1 would make this indexer throw; RefreshList clears the list
					// inside the guard.
					ViewModel.SelectedItem = (TD)List.Items[List.SelectedIndex];
				}
			}

			internal void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				if (e.PropertyName == nameof(ViewModel.SelectedItem))
				{
					// Setting the list's selection raises SelectedIndexChanged, which writes the
					// same item back; the setter's equality check stops the loop there.
					List.SelectedItem = ViewModel.SelectedItem;
				}
			}

			/// <summary>
			/// Detaches the collection, view model and selection handlers; the Disposed handler
			/// itself stays attached.
			/// </summary>
			internal void OnListDisposed(object sender, System.EventArgs e)
			{
				ViewModel.Items.ListChanged -= OnItemsListChanged;
				ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
				List.SelectedIndexChanged -= OnListSelectionChanged;
			}
		}
	}
}
