using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
    partial class CollectionEditor
    {

        #region Private Members

        private ListBoxEx listBoxItems;
        private ImageList imageListCollCmds;
        private ToolStrip toolStripCmds;
        private ToolStripButton toolStripAddButton;
        private ToolStripButton toolStripDeleteButton;
        private ToolStripButton toolStripOrderUpButton;
        private ToolStripButton toolStripOrderDownButton;
        #endregion

        #region Component Designer generated code

        private IContainer components;
        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                _itemsList = null;
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CollectionEditor));
            this.listBoxItems = new ListBoxEx();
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
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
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
        #endregion
        #region Private Methods
        private void swapItems(int index1, int index2)
        {
            try
            {
                CollectionEditor.ListItem item1 = (ListItem)listBoxItems.Items[index1];
                CollectionEditor.ListItem item2 = (ListItem)listBoxItems.Items[index2];
                if (_itemsList != null)
                {
                    int indx1 = _itemsList.IndexOf(item1.Value);
                    int indx2 = _itemsList.IndexOf(item2.Value);
                    if ((indx1 >= 0) && (indx2 >= 0))
                    {
                        object val = _itemsList[indx1];
                        _itemsList[indx1] = _itemsList[indx2];
                        _itemsList[indx2] = val;
                    }
                    object temp = listBoxItems.Items[index1];
                    listBoxItems.Items[index1] = listBoxItems.Items[index2];
                    listBoxItems.Items[index2] = temp;
                }
            }
            catch { }
        }

        //
        // Decides whether the user can click on the items editor buttons.
        // The decision is based on the selected item.
        //
        private void updateButtonsState()
        {
            if (this.toolStripCmds == null) return;
            int index = (listBoxItems != null) ? listBoxItems.SelectedIndex : -1;
            this.toolStripCmds.Items[(int)ButtonIndex.Add].Enabled = true;
            this.toolStripCmds.Items[(int)ButtonIndex.Delete].Enabled = ((index >= 0) && CanDelete(index));
            this.toolStripCmds.Items[(int)ButtonIndex.OrderUp].Enabled = (index > 0) && CanReorder(index) && CanReorder(index - 1);
            this.toolStripCmds.Items[(int)ButtonIndex.OrderDown].Enabled = (index >= 0) && (index < (listBoxItems.Items.Count - 1)) && CanReorder(index) && CanReorder(index + 1);
        }

        //
        // Upon the item change - refresh the buttons and notify about the selected item
        //
        private void listBoxItems_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (skipSelectionChange)
                return;
            updateButtonsState();
            if (listBoxItems.SelectedItem == null)
            {
                return;
            }
            CollectionEditor.ListItem listItem = (ListItem)listBoxItems.SelectedItem;
            OnSelectionChange(listItem.Value);
        }

        #endregion
        #region Internals
        private struct ListItem
        {
            private object _value;

            public override string ToString()
            {
                return GetDisplayText(this.Value);
            }

            private static string GetDisplayText(object item)
            {
                if (item == null) return string.Empty;
                string disp;
                PropertyDescriptor prop = TypeDescriptor.GetProperties(item)[ResourceLoader.LookupData(16475)];
                if (prop != null)
                {
                    disp = (string)prop.GetValue(item);
                    if (disp != null && disp.Length > 0)
                    {
                        return disp;
                    }
                }
                disp = TypeDescriptor.GetConverter(item).ConvertToString(item);
                if (disp == null || disp.Length == 0)
                {
                    disp = item.GetType().Name;
                }
                return disp;
            }

            public object Value
            {
                get { return this._value; }
            }

            public ListItem(object value)
            {
                this._value = value;
            }
        }
        #endregion
    }
}
