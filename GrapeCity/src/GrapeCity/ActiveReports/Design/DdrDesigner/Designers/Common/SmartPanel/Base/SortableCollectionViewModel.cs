/*
 * Keeps a selected item over a DesignCollection and carries out the delete, move and add commands
 * of the collection editor interfaces on it, each through the collection's notifying methods. A
 * change of selection raises PropertyChanged for SelectedItem and then ItemChanged. BindToListBox
 * links the model to a ListBox both ways: collection changes refill the list, the list's selection
 * sets SelectedItem, and SelectedItem changes reselect the item in the list.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base
{
    internal class SortableCollectionViewModel<TItem, TDesigner> : ISortableCollectionEditor, INonSortableCollectionEditor, ICollectionWithAddEditor, INotifyPropertyChanged
        where TDesigner : class, IItemDesigner<TItem>
    {
        private readonly DesignCollection<TItem, TDesigner> _collection;
        private TDesigner _selectedItem;

        public DesignCollection<TItem, TDesigner> Items => _collection;

        public SortableCollectionViewModel(DesignCollection<TItem, TDesigner> collection)
        {
            _collection = collection ?? throw new System.ArgumentNullException(nameof(collection));
        }

        public TDesigner SelectedItem
        {
            get => _selectedItem;
            set
            {
                // The generic class constraint makes this a reference comparison. Setting the
                // current item again raises no events, which also ends any echo of a selection
                // between the list and the model.
                if (_selectedItem == value)
                    return;
                _selectedItem = value;
                OnPropertyChanged();
                ItemChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        public void Delete()
        {
            if (SelectedItem == null)
                return;

            var itemToDelete = SelectedItem;
            var posToDelete = _collection.IndexOf(itemToDelete);
            _collection.RemoveWithNotify(itemToDelete);
            // After removal, the selection goes to the item now at the deleted one's position, to
            // the last item if the deleted one was last, or to null if none remain. For example,
            // deleting index 2 of three items leaves two; since 2 is not below 2, the item at
            // index 1 is selected.
            SelectedItem = _collection.Count != 0 ? (posToDelete < _collection.Count ? _collection[posToDelete] : _collection.Last()) : (TDesigner)null;
        }

        public bool CanDelete => SelectedItem != null;

        public ICollection GetEntries() => _collection;

        public event System.EventHandler ItemChanged;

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

        /// <summary>
        /// A newly added item becomes the selection.
        /// </summary>
        public void AddItem() => SelectedItem = _collection.AddWithNotify();

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    internal static class SortableCollectionViewModelExtensions
    {
        public static void BindToListBox<TI, TD>(this SortableCollectionViewModel<TI, TD> viewModel, ListBox list) where TD : class, IItemDesigner<TI>
        {
            // binding sequence is: list <=> viewModel
            bool guard = false;
            // The guard is raised while the list is refilled, so the selection events this causes
            // don't write back into the model.
            void ViewModelChanged(object sender, ListChangedEventArgs args)
            {
                guard = true;
                list.Items.Clear();
                foreach (var item in viewModel.Items)
                    list.Items.Add(item);
                list.SelectedItem = viewModel.SelectedItem;
                guard = false;
                list.Refresh();
            }
            // Called once directly to fill the list before listening; the handler ignores its
            // arguments.
            ViewModelChanged(null, null);
            ((IBindingList)viewModel.Items).ListChanged += ViewModelChanged;

            void ListSelectedIndexChanged(object sender, System.EventArgs args)
            {
                if (guard)
                    return;
                // An index of -1 would throw here; the list is cleared inside the guard.
                viewModel.SelectedItem = (TD)list.Items[list.SelectedIndex];
            }
            list.SelectedIndexChanged += ListSelectedIndexChanged;

            void SelectedItemChanged(object sender, PropertyChangedEventArgs args)
            {
                if (args.PropertyName != nameof(SortableCollectionViewModel<TI, TD>.SelectedItem))
                    return;
                // Setting the list's selection here raises SelectedIndexChanged, which assigns the
                // same item back; the setter's equality check ends that round trip.
                list.SelectedItem = viewModel.SelectedItem;
            }
            viewModel.PropertyChanged += SelectedItemChanged;

            // Disposing the list removes all three handlers, so the model no longer refers to it.
            list.Disposed += (sender, args) =>
            {
                viewModel.Items.ListChanged -= ViewModelChanged;
                viewModel.PropertyChanged -= SelectedItemChanged;
                list.SelectedIndexChanged -= ListSelectedIndexChanged;
            };
        }
    }
}
