/*
 * Adapts a DesignCollection to the sortable-editor interface used by the smart-panel toolbar. The
 * selected designer is held here, and deleting and moving act on it through the collection's
 * notifying methods. The Can* properties let the caller enable or disable buttons, and choosing a
 * different selection raises ItemChanged so listeners can refresh.
 */
using System;
using System.Collections;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base
{
    internal class SortableCollectionAdapter<TItem, TDesigner> : ISortableCollectionEditor
        where TDesigner : class, IItemDesigner<TItem>
    {
        private readonly DesignCollection<TItem, TDesigner> _collection;

        public SortableCollectionAdapter(DesignCollection<TItem, TDesigner> collection)
        {
            _collection = collection ?? throw new ArgumentNullException(nameof(collection));
        }

        private TDesigner _selectedItem;

        public TDesigner SelectedItem
        {
            get => _selectedItem;
            set
            {
                // Assigning the designer that is already selected is ignored, so ItemChanged fires
                // only on an actual change.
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
            // The collection receives the item together with its current position, which IndexOf
            // finds at call time.
            _collection.MoveUpWithNotify(SelectedItem, _collection.IndexOf(SelectedItem));
        }

        public void MoveDown()
        {
            if (SelectedItem == null)
                return;
            _collection.MoveDownWithNotify(SelectedItem, _collection.IndexOf(SelectedItem));
        }

        public bool CanMoveUp => SelectedItem != null && _collection.IndexOf(SelectedItem) > 0;

        /// <summary>
        /// With three items, an item at index 2 gives 2 &lt; 2, which is false, while an item at
        /// index 1 can still move down. CanMoveUp likewise rejects index 0.
        /// </summary>
        public bool CanMoveDown => SelectedItem != null && _collection.IndexOf(SelectedItem) < _collection.Count - 1;
    }
}
