/*
 * Provides a list-box editor for an externally supplied IList, with toolbar buttons that add,
 * delete and move items. Each entry in the list box wraps one object from the backing list, and
 * every edit is applied to both the backing list and the list box. The host plugs in through
 * events. ItemAdd supplies the new object, BeforeDelete and BeforeReorder can veto an action by
 * index, and SelectionChange reports the selected object or null. The host assigns ItemList, which
 * repopulates the box and selects the first item, so selection-driven hosts get their first
 * notification from that assignment.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
    internal sealed class CollectionEditor : UserControl
    {
        /// <summary>
        /// Values index into toolStripCmds.Items, so they must stay in the same order as the
        /// AddRange call in InitializeComponent.
        /// </summary>
        private enum ButtonIndex
        {
            Add,
            Delete,
            OrderUp,
            OrderDown
        }

        private Designer.Controls.ListBoxEx listBoxItems;
        private System.Windows.Forms.ImageList imageListCollCmds;
        private System.Windows.Forms.ToolStrip toolStripCmds;
        private System.Windows.Forms.ToolStripButton toolStripAddButton;
        private System.Windows.Forms.ToolStripButton toolStripDeleteButton;
        private System.Windows.Forms.ToolStripButton toolStripOrderUpButton;
        private System.Windows.Forms.ToolStripButton toolStripOrderDownButton;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Set only while UpdateItemName replaces an entry, so any SelectedIndexChanged raised by
        /// that replacement neither refreshes the buttons nor re-raises SelectionChange.
        /// </summary>
        private bool skipSelectionChange;
        /// <summary>
        /// The caller's list; edits made here are written straight into it.
        /// </summary>
        private System.Collections.IList itemsList;


        public CollectionEditor()
        {
            InitializeComponent();
            LocalizeComponent();
        }

        private void LocalizeComponent()
        {
            toolStripAddButton.ToolTipText = Globalization.strings.CollectionEditorButtonAddTooltipText;
            toolStripDeleteButton.ToolTipText = Globalization.strings.CollectionEditorButtonDeleteTooltipText;
            toolStripOrderUpButton.ToolTipText = Globalization.strings.CollectionEditorButtonUpTooltipText;
            toolStripOrderDownButton.ToolTipText = Globalization.strings.CollectionEditorButtonDownTooltipText;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // Drops the reference to the caller's list; the list itself is not cleared.
                itemsList = null;
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CollectionEditor));
            this.listBoxItems = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.ListBoxEx();
            this.imageListCollCmds = new System.Windows.Forms.ImageList(this.components);
            this.toolStripCmds = new System.Windows.Forms.ToolStrip();
            this.toolStripAddButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripDeleteButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripOrderUpButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripOrderDownButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripCmds.SuspendLayout();
            this.SuspendLayout();
            //
            // listBoxItems
            //
            this.listBoxItems.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.listBoxItems, "listBoxItems");
            this.listBoxItems.Name = "listBoxItems";
            this.listBoxItems.SelectedIndexChanged += new System.EventHandler(this.listBoxItems_SelectedIndexChanged);
            //
            // imageListCollCmds
            //
            this.imageListCollCmds.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListCollCmds.ImageStream")));
            this.imageListCollCmds.TransparentColor = System.Drawing.Color.Red;
            this.imageListCollCmds.Images.SetKeyName(0, "");
            this.imageListCollCmds.Images.SetKeyName(1, "");
            this.imageListCollCmds.Images.SetKeyName(2, "");
            this.imageListCollCmds.Images.SetKeyName(3, "");
            //
            // toolStripCmds
            //
            this.toolStripCmds.ImageList = this.imageListCollCmds;
            this.toolStripCmds.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripAddButton,
            this.toolStripDeleteButton,
            this.toolStripOrderUpButton,
            this.toolStripOrderDownButton});
            resources.ApplyResources(this.toolStripCmds, "toolStripCmds");
            this.toolStripCmds.Name = "toolStripCmds";
            this.toolStripCmds.TabStop = true;
            //
            // toolStripAddButton
            //
            resources.ApplyResources(this.toolStripAddButton, "toolStripAddButton");
            this.toolStripAddButton.Name = "toolStripAddButton";
            this.toolStripAddButton.Click += new System.EventHandler(this.toolStripAddButton_Click);
            //
            // toolStripDeleteButton
            //
            resources.ApplyResources(this.toolStripDeleteButton, "toolStripDeleteButton");
            this.toolStripDeleteButton.Name = "toolStripDeleteButton";
            this.toolStripDeleteButton.Click += new System.EventHandler(this.toolStripDeleteButton_Click);
            //
            // toolStripOrderUpButton
            //
            this.toolStripOrderUpButton.DoubleClickEnabled = true;
            resources.ApplyResources(this.toolStripOrderUpButton, "toolStripOrderUpButton");
            this.toolStripOrderUpButton.Name = "toolStripOrderUpButton";
            this.toolStripOrderUpButton.Click += new System.EventHandler(this.toolStripOrderUpButton_Click);
            //
            // toolStripOrderDownButton
            //
            resources.ApplyResources(this.toolStripOrderDownButton, "toolStripOrderDownButton");
            this.toolStripOrderDownButton.Name = "toolStripOrderDownButton";
            this.toolStripOrderDownButton.Click += new System.EventHandler(this.toolStripOrderDownButton_Click);
            //
            // CollectionEditor
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.listBoxItems);
            this.Controls.Add(this.toolStripCmds);
            this.Name = "CollectionEditor";
            this.toolStripCmds.ResumeLayout(false);
            this.toolStripCmds.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion



        // Represents items displayed in the list box in the collection editor
        private struct ListItem
        {
            /// <summary>
            /// Lookups such as Items.Contains and Items.IndexOf build a new ListItem around an
            /// object and rely on struct field-wise equality to find the existing entry wrapping
            /// that same object.
            /// </summary>
            private object _value;
            public object Value
            {
                get { return _value; }
            }

            public override string ToString()
            {
                return GetDisplayText(Value);
            }

            public ListItem(object value)
            {
                _value = value;
            }

            // display name of the item to the user in the listbox
            // if an item doesn't have a name property, it uses the name of the datatype
            private static string GetDisplayText(object item)
            {
                if (item == null)
                {
                    return string.Empty;
                }

                object component = item;
                string text;
                // Lookup order is a non-empty Name property, then the type converter's string,
                // then the runtime type name; for example, an object whose Name is "" and whose
                // converter yields "" is shown by its class name.
                PropertyDescriptor nameProperty = TypeDescriptor.GetProperties(component)["Name"];
                if (nameProperty != null)
                {
                    text = (string)nameProperty.GetValue(component);
                    if (!(text == null || text.Length <= 0))
                    {
                        return text;
                    }
                }

                text = TypeDescriptor.GetConverter(component).ConvertToString(component);
                if (text == null || text.Length == 0)
                {
                    text = component.GetType().Name;
                }

                return text;
            }
        }

        /// <summary>
        /// Swaps the entries at two list-box positions and the matching objects in the backing
        /// list, found by IndexOf (first occurrence). With no backing list it returns before
        /// touching the list box, and if either object is absent from the list only the list box is
        /// swapped.
        /// </summary>
        private void swapItems(int index1, int index2)
        {
            try
            {
                ListItem item1 = (ListItem)listBoxItems.Items[index1];
                ListItem item2 = (ListItem)listBoxItems.Items[index2];
                if (this.itemsList == null) return;
                // find the two items in the list that match
                int orderIndex1 = itemsList.IndexOf(item1.Value);
                int orderIndex2 = itemsList.IndexOf(item2.Value);
                // switch the items in the list
                if (orderIndex1 >= 0 && orderIndex2 >= 0)
                {
                    object temp = itemsList[orderIndex1];
                    itemsList[orderIndex1] = itemsList[orderIndex2];
                    itemsList[orderIndex2] = temp;
                }

                // switch the items in the listbox
                object switchItem = listBoxItems.Items[index1];
                listBoxItems.Items[index1] = listBoxItems.Items[index2];
                listBoxItems.Items[index2] = switchItem;
            }
            catch
            {
                // throw away any exceptions here
            }
        }

        /// <summary>
        /// Each call raises BeforeDelete and BeforeReorder for the indices involved, so those
        /// handlers run on every selection change and must not have side effects. With 3 items and
        /// index 2 selected, Up depends on CanReorder(2) and CanReorder(1), while Down is off
        /// because 2 &lt; 2 fails.
        /// </summary>
        private void updateButtonsState()
        {
            if (toolStripCmds == null)
            {
                return;
            }

            // -1 means no selection, which disables Delete, Up and Down.
            int index = listBoxItems != null ? listBoxItems.SelectedIndex : -1;

            this.toolStripCmds.Items[(int)ButtonIndex.Add].Enabled = true;
            this.toolStripCmds.Items[(int)ButtonIndex.Delete].Enabled = index >= 0 && CanDelete(index);
            this.toolStripCmds.Items[(int)ButtonIndex.OrderUp].Enabled = index > 0 && CanReorder(index) && CanReorder(index - 1);
            // We need two CanReorder checks - one for the selected item and one for the item we will swap
            this.toolStripCmds.Items[(int)ButtonIndex.OrderDown].Enabled = (index >= 0 && index < listBoxItems.Items.Count - 1 && CanReorder(index) && CanReorder(index + 1));
        }

        /// <summary>
        /// Fires for user clicks and for programmatic SelectedIndex changes made by Populate, add,
        /// delete and the reorder buttons, so those paths all notify the host.
        /// </summary>
        private void listBoxItems_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (skipSelectionChange)
            {
                return;
            }

            updateButtonsState();

            if (listBoxItems.SelectedItem != null)
            {
                ListItem item = (ListItem)listBoxItems.SelectedItem;
                OnSelectionChange(item.Value);
            }
        }

        [Browsable(false)]
        public IList ItemList
        {
            get
            {
                return itemsList;
            }
            // Repopulates even when the same list is assigned again, which lets callers refresh
            // the display after changing the list elsewhere.
            set
            {
                if (itemsList != value)
                {
                    this.itemsList = value;
                }

                Populate();
            }
        }

        [Browsable(false)]
        public ToolStrip Toolbar
        {
            get { return this.toolStripCmds; }
        }

        [Browsable(false)]
        public object SelectedItem
        {
            get
            {
                return listBoxItems.SelectedItem != null ? ((ListItem)listBoxItems.SelectedItem).Value : null;
            }
            // Selects the entry wrapping exactly this object, or clears the selection when no
            // entry matches.
            set
            {
                object selectItem = new ListItem(value);
                if (selectItem != null && listBoxItems.Items.Contains(selectItem))
                {
                    listBoxItems.SelectedItem = selectItem;
                }
                else
                {
                    listBoxItems.ClearSelected();
                }
            }
        }


        /// <summary>
        /// Rebuilds the entries from the backing list. A non-empty result selects index 0, and that
        /// change raises SelectionChange through the list-box handler. An empty one raises no index
        /// change, so the host is told null and the buttons are refreshed explicitly.
        /// </summary>
        public void Populate()
        {
            this.listBoxItems.Items.Clear();
            for (int i = 0; (itemsList != null) && (i < this.itemsList.Count); i++)
            {
                this.listBoxItems.Items.Add(new ListItem(itemsList[i]));
            }

            if (this.listBoxItems.Items.Count > 0)
            {
                this.listBoxItems.SelectedIndex = 0;
            }
            else
            {
                this.OnSelectionChange(null);
                updateButtonsState();
            }
        }

        /// <summary>
        /// A null item is ignored, which is how an ItemAdd handler that returns null adds nothing.
        /// The object goes into the backing list first; if that throws, the list box is left
        /// unchanged and a message box shows the error.
        /// </summary>
        public void AddItemToList(object newItem)
        {
            if (newItem != null)
            {
                if (this.itemsList != null)
                {
                    try
                    {
                        this.itemsList.Add(newItem);
                        // Selecting the new entry raises SelectionChange so the host can start
                        // editing it.
                        this.listBoxItems.SelectedIndex = this.listBoxItems.Items.Add(new ListItem(newItem));
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(string.Format(Globalization.strings.ErrorAddCollectionItemMsgBody, e.Message, e.StackTrace, e.ToString()), Globalization.strings.ErrorAddCollectionItemMsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the wrapper for this object with a fresh one so the list box re-reads its
        /// display text after a rename.
        /// </summary>
        public void UpdateItemName(object item)
        {
            item = new ListItem(item);
            int index = this.listBoxItems.Items.IndexOf(item);
            if (index >= 0)
            {
                skipSelectionChange = true;
                this.listBoxItems.Items[index] = item;
                skipSelectionChange = false;
            }
        }

        [Browsable(false)]
        public int ItemCount
        {
            get
            {
                return listBoxItems.Items.Count;
            }
        }

        /// <summary>
        /// Returns the whole command toolbar, not only its add button.
        /// </summary>
        [Browsable(false)]
        public System.Windows.Forms.Control ButtonAdd
        {
            get
            {
                return toolStripCmds;
            }
        }

        //--Delegate declaration
        internal delegate void ItemAddEvent(out object newItem);
        //--Event declaration
        public event ItemAddEvent ItemAdd;

        //--Delegate declaration
        internal delegate void SelectionChangeEvent(object selectedItem);
        //--Event declaration
        public event SelectionChangeEvent SelectionChange;

        //--Delegate declaration
        internal delegate void BeforeActionEvent(int index, ref bool Cancel);
        //--Event declaration
        public event BeforeActionEvent BeforeReorder;
        public event BeforeActionEvent BeforeDelete;

        //--Raise the event
        private void OnSelectionChange(object selectedItem)
        {
            if (this.SelectionChange != null)
            {
                this.SelectionChange(selectedItem);
            }
        }

        /// <summary>
        /// Removes only the first occurrence of the object from the backing list.
        /// </summary>
        private void OnItemDelete(object deletedItem)
        {
            if (itemsList != null)
            {
                if (itemsList.Contains(deletedItem))
                {
                    itemsList.Remove(deletedItem);
                }
            }
        }

        private void OnItemAdd(out object newItem)
        {
            if (ItemAdd != null)
            {
                ItemAdd(out newItem);
            }
            else
            {
                newItem = null;
            }
        }

        /// <summary>
        /// Any handler that sets Cancel to true vetoes the move; with no handler attached, moving
        /// is always allowed.
        /// </summary>
        private bool CanReorder(int index)
        {
            bool Cancel = false;
            if (BeforeReorder != null)
            {
                BeforeReorder(index, ref Cancel);
            }

            return !Cancel;
        }

        private bool CanDelete(int index)
        {
            bool Cancel = false;
            if (BeforeDelete != null)
            {
                BeforeDelete(index, ref Cancel);
            }

            return !Cancel;
        }

        private void toolStripAddButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                object item = null;
                OnItemAdd(out item);
                this.AddItemToList(item);
            }
            catch (Exception ex)
            {
                // Walks up the parent chain to the nearest Form so its caption can title the error
                // box; with no Form it uses an empty caption.
                Control parent = this;
                while (parent != null && !(parent is Form))
                {
                    parent = parent.Parent;
                }

                MessageBox.Show(this, ex.Message, (parent != null ? parent.Text : null) ?? string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
        }


        /// <summary>
        /// The backing list is changed before the list box. The next selection stays at the same
        /// index, or moves back one if the last entry was removed. For example, deleting index 2 of
        /// 3 selects index 1, and deleting the only item raises SelectionChange(null).
        /// </summary>
        private void toolStripDeleteButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                int index = listBoxItems.SelectedIndex;
                if (listBoxItems.SelectedItem != null && CanDelete(index))
                {
                    ListItem listItem = (ListItem)listBoxItems.SelectedItem;
                    OnItemDelete(listItem.Value);
                    int current = listBoxItems.SelectedIndex;
                    listBoxItems.Items.RemoveAt(current);
                    // RemoveAt has already shrunk Items, so an index equal to the new Count means
                    // the removed entry was last.
                    if (current >= listBoxItems.Items.Count)
                    {
                        current--;
                    }

                    if (current >= 0)
                    {
                        listBoxItems.SelectedIndex = current;
                    }
                    else if (listBoxItems.Items.Count == 0)
                    {
                        OnSelectionChange(null);
                    }
                }
            }
            catch (Exception ex)
            {

                Control parent = this;
                while (parent != null && !(parent is Form))
                {
                    parent = parent.Parent;
                }

                MessageBox.Show(this, ex.Message, (parent != null ? parent.Text : null) ?? string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// The vetoes are checked again because the button state could be stale by the time of the
        /// click.
        /// </summary>
        private void toolStripOrderUpButton_Click(object sender, System.EventArgs e)
        {
            int index = listBoxItems.SelectedIndex;
            if (index > 0)
            {
                if (CanReorder(index) && CanReorder(index - 1))
                {
                    swapItems(index, index - 1);
                    // Need to call this again because the listbox will swap to the last item on a swap
                    listBoxItems.SelectedIndex = index - 1;
                }
            }
        }


        private void toolStripOrderDownButton_Click(object sender, System.EventArgs e)
        {
            int index = listBoxItems.SelectedIndex;
            if (index >= 0)
            {
                if (index < listBoxItems.Items.Count - 1)
                {
                    if (CanReorder(index) && CanReorder(index + 1))
                    {
                        swapItems(index, index + 1);
                        // Need to call this again because the listbox will swap to the last item on a swap
                        listBoxItems.SelectedIndex = index + 1;
                    }
                }
            }
        }
    }
}
