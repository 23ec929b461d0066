/*
 * Holds a DesignCollection together with a selected designer and carries out the add, delete and
 * reorder commands on them. Selection changes are reported through both PropertyChanged and
 * ItemChanged. The extension binds this model to a ListBox: the list is rebuilt on every
 * collection change, list selection writes back to the model, model selection writes to the list,
 * and the handlers are removed when the list is disposed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base
{
    internal class SortableCollectionViewModel<TItem, TDesigner> : ISortableCollectionEditor, INonSortableCollectionEditor, ICollectionWithAddEditor, INotifyPropertyChanged where TDesigner : class, IItemDesigner<TItem>
    {
        private readonly DesignCollection<TItem, TDesigner> _collection;

        private TDesigner _selectedItem;

        public DesignCollection<TItem, TDesigner> Items => _collection;

        public SortableCollectionViewModel(DesignCollection<TItem, TDesigner> collection)
        {
            _collection = collection ?? throw new ArgumentNullException(nameof(collection));
        }

        public TDesigner SelectedItem
        {
            get => _selectedItem;
            set
            {
                // This equality check ends the round trip when the ListBox binder echoes a
                // selection back, so setting the same item raises no events.
                if (_selectedItem == value)
                {
                    return;
                }

                _selectedItem = value;
                OnPropertyChanged();
                ItemChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Delete()
        {
            if (SelectedItem == null)
            {
                return;
            }

            var designer = SelectedItem;

            var index = _collection.IndexOf(designer);
            _collection.RemoveWithNotify(designer);

            // Keeps a neighbour selected. Deleting B at index 1 of [A,B,C] selects C, deleting C
            // at index 2 selects the new last item B, and deleting the only item clears the
            // selection.
            SelectedItem = _collection.Count == 0 ? default(TDesigner) : (index < _collection.Count ? _collection[index] : _collection.Last());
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
            {
                return;
            }

            // The designer's current index is passed along with it; CanMoveUp and CanMoveDown
            // report whether a move stays in range.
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

        public bool CanMoveUp => SelectedItem != null && _collection.IndexOf(SelectedItem) > 0;

        public bool CanMoveDown => SelectedItem != null && _collection.IndexOf(SelectedItem) < _collection.Count - 1;

        public void AddItem()
        {
            // The new designer becomes the selection, so bound views highlight it.
            SelectedItem = _collection.AddWithNotify();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    internal static class SortableCollectionViewModelExtensions
    {
        public static void BindToListBox<TI, TD>(this SortableCollectionViewModel<TI, TD> viewModel, ListBox list) where TD : class, IItemDesigner<TI>
        {
            var binder = new ListBoxBinder<TI, TD>(viewModel, list);
            binder.RebuildListItems();

            // These handlers are the only references to the binder; Disposed detaches them from
            // the collection and the view model.
            viewModel.Items.ListChanged += binder.OnItemsListChanged;
            list.SelectedIndexChanged += binder.OnListSelectedIndexChanged;
            viewModel.PropertyChanged += binder.OnViewModelPropertyChanged;
            list.Disposed += binder.UnhookListHandlers;
        }

        private sealed class ListBoxBinder<TI, TD> where TD : class, IItemDesigner<TI>
        {
            private readonly ListBox _list;

            private readonly SortableCollectionViewModel<TI, TD> _viewModel;

            private bool _guard;

            public ListBoxBinder(SortableCollectionViewModel<TI, TD> viewModel, ListBox list)
            {
                _viewModel = viewModel;
                _list = list;
            }

            internal void RebuildListItems()
            {
                _list.Items.Clear();
                foreach (var item in _viewModel.Items)
                {
                    _list.Items.Add(item);
                }

                // The guard keeps the SelectedIndexChanged raised by this assignment from writing
                // back into the view model during a rebuild.
                _guard = true;
                _list.SelectedItem = _viewModel.SelectedItem;
                _guard = false;

                _list.Refresh();
            }

            internal void OnItemsListChanged(object sender, ListChangedEventArgs args)
            {
                RebuildListItems();
            }

            internal void OnListSelectedIndexChanged(object sender, EventArgs args)
            {
                // A negative index, meaning nothing is selected, is ignored, so clearing the list
                // selection leaves the model's selection unchanged.
                if (!_guard && _list.SelectedIndex >= 0)
                {
                    _viewModel.SelectedItem = (TD)_list.Items[_list.SelectedIndex];
                }
            }

            internal void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
            {
                if (args.PropertyName == nameof(_viewModel.SelectedItem))
                {
                    // This assignment raises SelectedIndexChanged without the guard. The handler
                    // then sets the same item on the model, which returns early because of the
                    // equality check.
                    _list.SelectedItem = _viewModel.SelectedItem;
                }
            }

            internal void UnhookListHandlers(object sender, EventArgs args)
            {
                _viewModel.Items.ListChanged -= OnItemsListChanged;
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
                _list.SelectedIndexChanged -= OnListSelectedIndexChanged;
            }
        }
    }
}
