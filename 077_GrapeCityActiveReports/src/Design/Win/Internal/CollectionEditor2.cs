using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// CollectionEditor for ViewModels.
	/// </summary>
	/// <typeparam name="T">The item type.</typeparam>
	internal class CollectionEditor2<T>
		: ActiveModel
		where T : ActiveModel
	{
		#region fields
		private bool _readOnly;
		protected T _selectedItem;
		#endregion

		#region property
		/// <summary>
		/// Gets or sets if the control is readonly or not.
		/// </summary>

		public bool ReadOnly
		{
			get { return _readOnly; }
			set { SetProperty(ref _readOnly, value); }
		}

		/// <summary>
		/// Gets or sets the selected item in the collection.
		/// </summary>
		public virtual T SelectedItem
		{
			get { return _selectedItem; }
			set
			{
				SetProperty(ref _selectedItem, value);
				// Any change of selection can change whether the selected item has a neighbour
				// above or below, so the move commands must recheck their state. The null checks
				// guard against this setter running before the commands exist.
				if (MoveUpCommand != null) MoveUpCommand.RaiseCanExecuteChanged();
				if (MoveDownCommand != null) MoveDownCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// Gets the collection items.
		/// </summary>
		public BindingList<T> Items { get; }

		/// <summary>
		/// Gets the DeleteCommand.
		/// </summary>
		public DelegateCommand DeleteCommand { get; }

		/// <summary>
		/// Gets the AddCommand.
		/// </summary>
		public DelegateCommand AddCommand { get; }

		/// <summary>
		/// Gets the MoveUpCommand.
		/// </summary>
		public DelegateCommand MoveUpCommand { get; }

		/// <summary>
		/// Gets the MoveDownCommand.
		/// </summary>
		public DelegateCommand MoveDownCommand { get; }

		/// <summary>
		/// Gets or sets the CreateItem dunction.
		/// </summary>
		public Func<T> CreateItem { get; set; }

		/// <summary>
		/// Collect enabled actions.
		/// </summary>
		public virtual CollectionEditorAction AvailableActions { get; }
		#endregion
		#region ctor

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="items">The initial items.</param>
		public CollectionEditor2(IList<T> items = null) : this( CollectionEditorAction.Add | CollectionEditorAction.Remove, items)
		{
			// nothing.
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="availableActions">The enabled actions.</param>
		/// <param name="items">The initial items.</param>
		public CollectionEditor2(CollectionEditorAction availableActions, IList<T> items = null)
		{
			AvailableActions = availableActions;
			if (items == null)
			{
				Items = new BindingList<T>();
			}
			else
			{
				Items = new BindingList<T>(items);
				// The first item is selected by default so that Delete and the move commands have
				// a target as soon as the dialog opens.
				if (Items.Count > 0) SelectedItem = Items.First();
			}

			// Add stays disabled until CreateItem is assigned after construction. CanExecute is
			// not raised again when it is assigned, so the view only sees the change on its next
			// requery.
			AddCommand = new DelegateCommand(Add,
				() => !ReadOnly && CreateItem != null && AvailableActions.HasFlag(CollectionEditorAction.Add));

			DeleteCommand = new DelegateCommand(Remove,
				() => !ReadOnly && SelectedItem != null && AvailableActions.HasFlag(CollectionEditorAction.Remove));

			MoveUpCommand = new DelegateCommand(MoveUp,
				() =>  !ReadOnly && SelectedItem != null && AvailableActions.HasFlag(CollectionEditorAction.Move) && Items.IndexOf(SelectedItem) > 0);

			// The last item cannot move down. For an empty list the bound is -1, and SelectedItem
			// is null anyway, so the command is disabled.
			MoveDownCommand = new DelegateCommand(MoveDown,() =>
				 !ReadOnly && SelectedItem != null && AvailableActions.HasFlag(CollectionEditorAction.Move) &&
				 Items.IndexOf(SelectedItem) < Items.Count - 1);
		}
		#endregion

		#region method
		/// <summary>
		/// Add Command.
		/// </summary>
		private void Add()
		{
			var item = CreateItem();
			Items.Add(item);
			SelectedItem = item;
			// This raises the change a second time after the setter. It also fires if SetProperty
			// skipped the notification because the same item was selected again.
			RaisePropertyChanged(nameof(SelectedItem));
			DeleteCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Remove Command.
		/// </summary>
		private void Remove()
		{
			if (!AvailableActions.HasFlag(CollectionEditorAction.Remove)) return;
			// The index is taken before removal so that the item that slides into the freed slot
			// becomes the new selection.
			int ndex = Items.IndexOf(_selectedItem);
			if (ndex < 0) return;
			Items.Remove(_selectedItem);
			// For example, removing index 2 of 3 leaves 2 items, so the selection falls back to
			// the last one, index 1. If the list becomes empty, LastOrDefault yields null and
			// Delete disables itself.
			SelectedItem = ndex < Items.Count ? Items[ndex] : Items.LastOrDefault();
			DeleteCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// MoveUp Command
		/// </summary>
		private void MoveUp()
		{
			int index = Items.IndexOf(SelectedItem);
			// This covers the first item, which has nowhere to go, and a selection that is not in
			// the list (-1).
			if (index == 0 || index < 0) return;
			T tmp = SelectedItem;
			// Removing and inserting the item, rather than swapping, keeps the same instance. This
			// makes the list raise delete and add events, which can clear the view's selection, so
			// SelectedItem is re-announced afterwards.
			Items.RemoveAt(index);
			Items.Insert(index - 1, tmp);
			RaisePropertyChanged(nameof(SelectedItem));
			MoveUpCommand.RaiseCanExecuteChanged();
			MoveDownCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// MoveDown Command.
		/// </summary>
		private void MoveDown()
		{
			int index = Items.IndexOf(SelectedItem);
			// For an empty list, Count - 1 is -1 and equals the -1 from IndexOf, so the index < 0
			// check overlaps here.
			if (index == Items.Count - 1 || index < 0) return;
			T tmp = SelectedItem;
			Items.RemoveAt(index);
			Items.Insert(index + 1, tmp);
			RaisePropertyChanged(nameof(SelectedItem));
			MoveUpCommand.RaiseCanExecuteChanged();
			MoveDownCommand.RaiseCanExecuteChanged();
		}
		#endregion
	}
}
