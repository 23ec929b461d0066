/*
 * Generic list editor model: a BindingList of items with one selected item, plus commands to add,
 * delete and move it. Each command is enabled only when ReadOnly is false and its flag is in
 * AvailableActions. Add also needs the CreateItem factory, and the move commands need the
 * selection not to be at that end already. The handlers raise CanExecuteChanged again after they
 * change the list or selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ItemListModel<T0> : ActiveModel where T0 : ActiveModel
	{
		private bool _readOnly;

		public bool ReadOnly
		{
			get => _readOnly;
			set => this.SetProperty(ref _readOnly, value, null, nameof (ReadOnly));
		}

		protected T0 _selectedItem;
		public virtual T0 SelectedItem
		{
			get => _selectedItem;
			set
			{
				this.SetProperty(ref _selectedItem, value, null, nameof (SelectedItem));
				(MoveUpCommand as DelegateCommand<object>)?.RaiseCanExecuteChanged();
				(MoveDownCommand as DelegateCommand<object>)?.RaiseCanExecuteChanged();
			}
		}

		public BindingList<T0> Items { get; }

		public DelegateCommand DeleteCommand { get; }

		public DelegateCommand AddCommand { get; }

		public DelegateCommand MoveUpCommand { get; }

		public DelegateCommand MoveDownCommand { get; }

		public Func<T0> CreateItem { get; set; }

		public virtual CollectionEditorAction AvailableActions { get; }

		/// <summary>
		/// Defaults to adding and removing only; moving stays off unless Move is passed.
		/// </summary>
		public ItemListModel(IList<T0> items = null) : this(CollectionEditorAction.Add | CollectionEditorAction.Remove, items)
		{
		}

		public ItemListModel(CollectionEditorAction availableActions, IList<T0> items = null)
		{
			AvailableActions = availableActions;
			if (items == null) {
				Items = new BindingList<T0>();
			} else {
				Items = new BindingList<T0>(items);
				// A non-empty starting list has its first item selected.
				if (Items.Count > 0)
					SelectedItem = Items.First();
			}
			AddCommand = new DelegateCommand(Add, () => CreateItem != null && !ReadOnly && AvailableActions.HasFlag(CollectionEditorAction.Add));
			DeleteCommand = new DelegateCommand(Remove, () => SelectedItem != null && !ReadOnly && AvailableActions.HasFlag(CollectionEditorAction.Remove));
			MoveUpCommand = new DelegateCommand(MoveUp, () => SelectedItem != null && !ReadOnly && AvailableActions.HasFlag(CollectionEditorAction.Move) && Items.IndexOf(SelectedItem) > 0);
			MoveDownCommand = new DelegateCommand(MoveDown, () => SelectedItem != null && !ReadOnly && AvailableActions.HasFlag(CollectionEditorAction.Move) && Items.IndexOf(SelectedItem) < (Items.Count - 1));
		}

		private void Add()
		{
			// CreateItem must be set; the command's can-execute check requires it.
			var output = CreateItem();
			Items.Add(output);
			SelectedItem = output;
			RaisePropertyChanged(nameof(SelectedItem));
			DeleteCommand.RaiseCanExecuteChanged();
		}

		private void Remove()
		{
			if (!AvailableActions.HasFlag(CollectionEditorAction.Remove))
				return;

			var index = Items.IndexOf(_selectedItem);
			if (index < 0)
				return;

			Items.Remove(_selectedItem);
			// Selects the item that moved into the removed slot, or the new last item when the
			// last one was removed: with A, B, C, deleting B selects C and deleting C selects B.
			// An emptied list gives null.
			SelectedItem =  index < Items.Count ? Items[index] : Items.LastOrDefault();
			DeleteCommand.RaiseCanExecuteChanged();
		}

		private void MoveUp()
		{
			var oldSelectedItemIndex = Items.IndexOf(SelectedItem);
			if (oldSelectedItemIndex == 0 || oldSelectedItemIndex < 0)
				return;
			var oldSelectedItem = SelectedItem;
			// The same object is reinserted one place up, so SelectedItem stays the moved item and
			// only notifications are raised.
			Items.RemoveAt(oldSelectedItemIndex);
			Items.Insert(oldSelectedItemIndex - 1, oldSelectedItem);
			RaisePropertyChanged(nameof(SelectedItem));
			MoveUpCommand.RaiseCanExecuteChanged();
			MoveDownCommand.RaiseCanExecuteChanged();
		}

		private void MoveDown()
		{
			var oldSelectedItemIndex = Items.IndexOf(SelectedItem);
			// Returns when the item is already last or nothing is selected, since IndexOf then
			// gives -1.
			if (oldSelectedItemIndex == Items.Count - 1 || oldSelectedItemIndex < 0)
				return;
			var oldSelectedItem = SelectedItem;
			Items.RemoveAt(oldSelectedItemIndex);
			Items.Insert(oldSelectedItemIndex + 1, oldSelectedItem);
			RaisePropertyChanged(nameof(SelectedItem));
			MoveUpCommand.RaiseCanExecuteChanged();
			MoveDownCommand.RaiseCanExecuteChanged();
		}
	}
}
