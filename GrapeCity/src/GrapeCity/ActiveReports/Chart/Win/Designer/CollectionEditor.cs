/*
 * Shows the elements of an IList in a list box and edits them with add, delete and move toolbar
 * buttons. Each element is wrapped in a ListItem for display, and each command changes both the
 * backing list and the list box. The host supplies new items through ItemAdd, can veto deletes and
 * moves through BeforeDelete and BeforeReorder, and hears of the selection through
 * SelectionChange. A selection change runs listBoxItems_SelectedIndexChanged, which refreshes the
 * button states and raises SelectionChange unless skipSelectionChange is set. Setting ItemList
 * rebuilds the list box through Populate.
 */
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
    internal sealed partial class CollectionEditor : UserControl
    {
        #region Private Members
        private IList _itemsList;

        /// <summary>
        /// Values are positions in toolStripCmds.Items and follow the order the buttons are added
        /// in InitializeComponent; updateButtonsState indexes the toolbar with them, so reordering
        /// either one breaks the enabling logic.
        /// </summary>
        private enum ButtonIndex
        {
            Add = 0,
            Delete,
            OrderUp,
            OrderDown
        }
        #endregion

        #region Constructors
        public CollectionEditor()
        {
            // InitializeComponent has to run first, because it creates the toolbar buttons that
            // LocalizeComponent sets tooltips on.
            InitializeComponent();
            LocalizeComponent();
        }

        private void LocalizeComponent()
        {
            this.toolStripAddButton.ToolTipText = strings.Tip_Add;
            this.toolStripDeleteButton.ToolTipText = strings.Tip_Remove;
            this.toolStripOrderDownButton.ToolTipText = strings.Tip_Down;
            this.toolStripOrderUpButton.ToolTipText = strings.Tip_Up;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the item container.
        /// </summary>
        [Browsable(false)]
        public IList ItemList
        {
            get { return this._itemsList; }
            set
            {
                if (this._itemsList != value)
                {
                    this._itemsList = value;
                }
                // Populate runs even when the same list is assigned again, so reassigning a list
                // rebuilds the display after outside edits to it.
                Populate();
            }
        }

        [Browsable(false)]
        public ToolStrip Toolbar
        {
            get { return this.toolStripCmds; }
        }


        /// <summary>
        /// Gets or sets selected item.
        /// </summary>
        [Browsable(false)]
        public object SelectedItem
        {
            get
            {
                if (this.listBoxItems.SelectedItem == null)
                    return null;
                CollectionEditor.ListItem selectedItem = (ListItem)this.listBoxItems.SelectedItem;
                return selectedItem.Value;
            }
            set
            {
                // The value is wrapped because the list box holds ListItem structs; struct
                // equality compares the wrapped object, so Contains finds the entry that Populate
                // or AddItemToList created for the same instance.
                object val = new ListItem(value);
                value = val;

                if ((value == null) || !(this.listBoxItems.Items.Contains(value)))
                    this.listBoxItems.ClearSelected();
                else
                    this.listBoxItems.SelectedItem = value;
            }
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// To called as soon as the Items container is set.
        /// </summary>
        public void Populate()
        {
            // The list box is rebuilt in the backing list's order, so index i in the list box
            // shows element i.
            this.listBoxItems.Items.Clear();
            if (_itemsList != null)
            {
                for (int i = 0; (_itemsList != null) && (i < _itemsList.Count); i++)
                {
                    listBoxItems.Items.Add(new CollectionEditor.ListItem(_itemsList[i]));
                }
            }
            // Selecting index 0 raises SelectedIndexChanged, which updates the buttons and
            // notifies the host. An empty list raises no such event, so the else branch clears the
            // host's selection and updates the buttons directly.
            if (this.listBoxItems.Items.Count > 0)
                this.listBoxItems.SelectedIndex = 0;
            else
            {
                this.OnSelectionChange(null);
                updateButtonsState();
            }
        }

        /// <summary>
        /// Adds item to the list
        /// </summary>
        /// <param name="newItem">New item instance.</param>
        public void AddItemToList(object newItem)
        {
            if (newItem == null) return;
            if (_itemsList != null)
            {
                try
                {
                    // The backing list is changed first, so if Add throws, the list box is left
                    // untouched and the error is shown instead.
                    _itemsList.Add(newItem);
                    // Items.Add returns the new row's index, and selecting that row makes the
                    // handler refresh the buttons and report the new item to the host.
                    this.listBoxItems.SelectedIndex = this.listBoxItems.Items.Add(new CollectionEditor.ListItem(newItem));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format(strings.CollectionEditor_ErrMsg, ex.Message, ex.StackTrace, ex.ToString()), strings.CollectionEditor_ExceptionMsg, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Notifies the editor that item name was updated
        /// </summary>
        /// <param name="item">Item which text was updated</param>
        public void UpdateItemName(object item)
        {
            // A new wrapper compares equal to the stored one, and putting it back into the same
            // slot makes the list box call ToString again and redraw the updated text.
            object newItem = new ListItem(item);
            int selectedIndex = listBoxItems.Items.IndexOf(newItem);
            if (selectedIndex >= 0)
            {

                // The flag makes listBoxItems_SelectedIndexChanged return early for any event
                // raised by the slot replacement, so the host gets no spurious SelectionChange.
                skipSelectionChange = true;
                this.listBoxItems.Items[selectedIndex] = newItem;
                skipSelectionChange = false;
            }
        }

        [Browsable(false)]
        public int ItemCount
        {
            get
            {
                return this.listBoxItems.Items.Count;
            }
        }

        [Browsable(false)]
        public Control ButtonAdd
        {
            get
            {
                return this.toolStripCmds;
            }
        }


        #endregion

        #region Event handling

        bool skipSelectionChange = false;

        /// <summary>
        /// The handler returns the created item through the out parameter; OnItemAdd passes null
        /// when no handler is attached, and AddItemToList then ignores it.
        /// </summary>
        internal delegate void ItemAddEvent(out object newItem);
        internal delegate void SelectionChangeEvent(object selectedItem);
        /// <summary>
        /// Handlers set Cancel to true to veto the action at the given list index. All handlers
        /// share the one ref variable, so a later handler can overwrite an earlier one's value.
        /// </summary>
        internal delegate void BeforeActionEvent(int index, ref bool Cancel);

        public event ItemAddEvent ItemAdd;
        public event SelectionChangeEvent SelectionChange;
        public event BeforeActionEvent BeforeReorder;
        public event BeforeActionEvent BeforeDelete;

        private void OnSelectionChange(object selectedItem)
        {
            if (this.SelectionChange != null)
            {
                this.SelectionChange(selectedItem);
            }
        }

        private void OnItemDelete(object deletedItem)
        {
            if (_itemsList != null)
            {
                if (_itemsList.Contains(deletedItem))
                {
                    // The Contains check means an element that is no longer in the backing list is
                    // skipped rather than passed to Remove.
                    _itemsList.Remove(deletedItem);
                }
            }
        }

        private void OnItemAdd(out object newItem)
        {
            if (this.ItemAdd != null)
            {
                this.ItemAdd(out newItem);
            }
            else
                newItem = null;
        }

        private bool CanReorder(int index)
        {
            bool cancel = false;

            if (this.BeforeReorder != null)
            {
                this.BeforeReorder(index, ref cancel);
            }

            return !cancel;
        }

        private bool CanDelete(int index)
        {
            bool cancel = false;

            if (this.BeforeDelete != null)
            {
                this.BeforeDelete(index, ref cancel);
            }

            return !cancel;
        }

        #endregion

        #region Event Handlers

        private void toolStripAddButton_Click(object sender, EventArgs e)
        {
            try
            {
                object newItem = null;
                OnItemAdd(out newItem);
                AddItemToList(newItem);
            }
            catch (Exception ex)
            {
                Control parentWindow = this;
                // Walks up the parent chain to the nearest Form so its title can serve as the
                // message box caption; with no Form, the caption is empty.
                while (!(parentWindow is Form) && parentWindow != null)
                {
                    parentWindow = parentWindow.Parent;
                }

                MessageBox.Show(this, ex.Message, parentWindow?.Text ?? string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void toolStripDeleteButton_Click(object sender, EventArgs e)
        {
            try
            {
                int index = this.listBoxItems.SelectedIndex;
                if ((index >= 0) && (this.listBoxItems.SelectedItem != null) && (CanDelete(index)))
                {
                    CollectionEditor.ListItem listItem = (ListItem)this.listBoxItems.SelectedItem;
                    // The element is removed from the backing list before its row is removed from
                    // the list box.
                    this.OnItemDelete(listItem.Value);

                    int listIndex = this.listBoxItems.SelectedIndex;
                    this.listBoxItems.Items.RemoveAt(listIndex);
                    // Keeps the selection at the same position, or moves it to the new last row.
                    // For example, deleting row 2 of 3 leaves 2 rows, so listIndex drops to 1.
                    // Deleting the only row gives -1, and the host is told there is no selection.
                    if (listIndex >= this.listBoxItems.Items.Count)
                        listIndex--;

                    if (listIndex >= 0)
                    {
                        this.listBoxItems.SelectedIndex = listIndex;
                    }
                    else if (this.listBoxItems.Items.Count == 0)
                    {
                        this.OnSelectionChange(null);
                    }
                }
            }
            catch (Exception ex)
            {
                Control parentWindow = this;
                while (!(parentWindow is Form) && parentWindow != null)
                {
                    parentWindow = parentWindow.Parent;
                }

                MessageBox.Show(this, ex.Message, parentWindow?.Text ?? string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void toolStripOrderUpButton_Click(object sender, EventArgs e)
        {
            int index = this.listBoxItems.SelectedIndex;
            // Both rows being swapped must allow reordering. swapItems exchanges them in the
            // backing list and the list box, then the selection follows the moved item.
            if (index > 0 && CanReorder(index) && CanReorder(index - 1))
            {
                this.swapItems(index, index - 1);
                this.listBoxItems.SelectedIndex = index - 1;
            }
        }

        private void toolStripOrderDownButton_Click(object sender, EventArgs e)
        {
            int index = this.listBoxItems.SelectedIndex;
            // The upper bound excludes the last row, since it has no row below it to swap with.
            if (index >= 0 && index < this.listBoxItems.Items.Count - 1
                && CanReorder(index) && CanReorder(index + 1))
            {
                this.swapItems(index, index + 1);
                this.listBoxItems.SelectedIndex = index + 1;
            }
        }
        #endregion



    }
}
