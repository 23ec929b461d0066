/*
 * Edits a list of item view models for a collection editor. Items holds the entries, SelectedItem
 * holds the current one, and four commands add, delete, or move the selection up or down. Every
 * command needs ReadOnly to be false and its flag set in AvailableActions. Add also needs a
 * CreateItem factory, and the other three need a selection. The move commands are told to re-query
 * whenever the selection or its position changes, because whether they can run depends on where
 * the selected item sits.
 */
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal class CollectionItemsViewModel<TViewModel> : ActiveModel where TViewModel : ActiveModel
	{
		private bool _readOnly;

		protected TViewModel _selectedItem;

		public BindingList<TViewModel> Items { get; }

		public bool ReadOnly
		{
			get
			{
				return _readOnly;
			}
			set
			{
				SetProperty(ref _readOnly, value, null, "ReadOnly");
			}
		}

		public virtual TViewModel SelectedItem
		{
			get
			{
				return _selectedItem;
			}
			set
			{
				SetProperty(ref _selectedItem, value, null, "SelectedItem");
				((DelegateCommand<object>)MoveUpCommand)?.RaiseCanExecuteChanged();
				((DelegateCommand<object>)MoveDownCommand)?.RaiseCanExecuteChanged();
			}
		}

		public DelegateCommand DeleteCommand { get; }

		public DelegateCommand AddCommand { get; }

		public DelegateCommand MoveUpCommand { get; }

		public DelegateCommand MoveDownCommand { get; }

		public Func<TViewModel> CreateItem { get; set; }

		public virtual CollectionEditorAction AvailableActions { get; }

		/// <summary>
		/// Without explicit flags only Add and Remove are allowed, so moving stays disabled.
		/// </summary>
		public CollectionItemsViewModel(IList<TViewModel> items = null)
			: this(CollectionEditorAction.Add | CollectionEditorAction.Remove, items)
		{
		}

		public CollectionItemsViewModel(CollectionEditorAction availableActions, IList<TViewModel> items = null)
		{
			AvailableActions = availableActions;
			if (items == null)
			{
				Items = new BindingList<TViewModel>();
			}
			else
			{
				// BindingList wraps the given list rather than copying it, so adds, removes and
				// moves made here also change the caller's list.
				Items = new BindingList<TViewModel>(items);
				if (Items.Count > 0)
				{
					// A non-empty list starts with its first item selected; a null or empty list
					// leaves no selection.
					SelectedItem = Items.First();
				}
			}
			AddCommand = new DelegateCommand(Add, () => CreateItem != null && !ReadOnly && AvailableActions.HasFlag(CollectionEditorAction.Add));
			DeleteCommand = new DelegateCommand(Remove, () => SelectedItem != null && !ReadOnly && AvailableActions.HasFlag(CollectionEditorAction.Remove));
			MoveUpCommand = new DelegateCommand(MoveUp, () => SelectedItem != null && !ReadOnly && AvailableActions.HasFlag(CollectionEditorAction.Move) && Items.IndexOf(SelectedItem) > 0);
			MoveDownCommand = new DelegateCommand(MoveDown, () => SelectedItem != null && !ReadOnly && AvailableActions.HasFlag(CollectionEditorAction.Move) && Items.IndexOf(SelectedItem) < Items.Count - 1);
		}

		private void Add()
		{
			TViewModel item = CreateItem();
			Items.Add(item);
			SelectedItem = item;
			RaisePropertyChanged("SelectedItem");
			((DelegateCommand<object>)DeleteCommand).RaiseCanExecuteChanged();
		}

		private void Remove()
		{
			if (AvailableActions.HasFlag(CollectionEditorAction.Remove))
			{
				int index = Items.IndexOf(_selectedItem);
				if (index >= 0)
				{
					Items.Remove(_selectedItem);
					// Selects the item that slid into the removed slot, or the new last item if
					// the tail was removed. Removing C from A,B,C gives index 2, which is not
					// below the new count of 2, so B is selected. An emptied list leaves the
					// default value.
					SelectedItem = ((index < Items.Count) ? Items[index] : Items.LastOrDefault());
					((DelegateCommand<object>)DeleteCommand).RaiseCanExecuteChanged();
				}
			}
		}

		private void MoveUp()
		{
			int index = Items.IndexOf(SelectedItem);
			if (index != 0 && index >= 0)
			{
				// Removing and reinserting keeps the same object selected, so raising SelectedItem
				// lets bound views re-sync their selection after the list changed. For A,B,C with
				// C selected, the result is A,C,B.
				TViewModel selectedItem = SelectedItem;
				Items.RemoveAt(index);
				Items.Insert(index - 1, selectedItem);
				RaisePropertyChanged("SelectedItem");
				((DelegateCommand<object>)MoveUpCommand).RaiseCanExecuteChanged();
				((DelegateCommand<object>)MoveDownCommand).RaiseCanExecuteChanged();
			}
		}

		private void MoveDown()
		{
			int index = Items.IndexOf(SelectedItem);
			// The last item cannot move down. A selection missing from Items gives -1 and is
			// skipped as well.
			if (index != Items.Count - 1 && index >= 0)
			{
				TViewModel selectedItem = SelectedItem;
				Items.RemoveAt(index);
				Items.Insert(index + 1, selectedItem);
				RaisePropertyChanged("SelectedItem");
				((DelegateCommand<object>)MoveUpCommand).RaiseCanExecuteChanged();
				((DelegateCommand<object>)MoveDownCommand).RaiseCanExecuteChanged();
			}
		}
	}
}
