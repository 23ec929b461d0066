/*
 * Keeps an observable, bindable list of items plus one selected item for a collection editor, with
 * a delete command that is enabled only while an item is selected. Remove works only when
 * AvailableActions includes the Remove flag, and it moves the selection to a neighbouring item.
 */
#pragma warning disable CS8632
#nullable enable
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
#pragma warning restore CS8632

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class CollectionEditorBase<T>: ActiveModel where T : ActiveModel
	{
		protected T? _selectedItem;
        public BindingList<T> Items { get; }
		public DelegateCommand DeleteCommand { get; protected set; }
		public DelegateCommand AddCommand { get; protected set; }

		public virtual CollectionEditorAction AvailableActions { get; } =
			CollectionEditorAction.Add | CollectionEditorAction.Remove;

		public CollectionEditorBase()
		{
			Items = new BindingList<T>();
			DeleteCommand = new DelegateCommand(Remove, () => SelectedItem != null);
		}

		public virtual T? SelectedItem
		{
			get => _selectedItem;
			set => SetProperty(ref _selectedItem, value);
		}

		public void Remove()
		{
			if(!AvailableActions.HasFlag(CollectionEditorAction.Remove))
				return;
			var index = Items.IndexOf(_selectedItem);
			if (index < 0)
				return;
			Items.Remove(_selectedItem);
			// Selects the item that moved into the removed slot, or the last item when the removed
			// one was at the end. For example, removing C from A, B, C leaves index 2 equal to
			// Count, so B is selected; emptying the list selects null, which disables
			// DeleteCommand.
			SelectedItem = index < Items.Count? Items[index]: Items.LastOrDefault();
			DeleteCommand.RaiseCanExecuteChanged();
		}
	}
}
