/*
 * Shows the task items of registered providers in a two-column list and lets the user jump to one.
 * Providers are kept in a list whose index serves as their id. RefreshTasks clears the view and
 * refills it from one provider's TaskItems, storing each task in its row's Tag. Activating a row
 * uses that Tag to call NavigateTo on the task. Clicking a column header sorts by that column's
 * text, and the description column is re-stretched whenever the list is resized.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Viewer.Win;
using TaskProviderBase = GrapeCity.ActiveReports.Design.Win.Internal.ITaskProvider;
using TaskListItem = GrapeCity.ActiveReports.Design.Win.Internal.ITaskItem;
using ITaskListProviderService = GrapeCity.ActiveReports.Design.Win.Internal.ITaskListService;
using CommandGroupIds = GrapeCity.ActiveReports.Design.Win.Internal.UIContexts;

namespace GrapeCity.ActiveReports.Design.Controls
{
    /// <summary>
    /// Summary description for TaskList.
    /// </summary>
    internal class TaskListControl :
            System.Windows.Forms.UserControl, ITaskListProviderService, ICoreToolWindow, IContextSelector
    {
        #region Private members

        /// <summary>
        /// Registered providers: an entry's index is its provider id, and an unregistered slot
        /// holds null.
        /// </summary>
        private ArrayList _taskProviders = new ArrayList();
        private bool _isSilentOutputMode;
        private System.IServiceProvider _serviceProvider;
        private System.Windows.Forms.ListView listTaskItems;
        private System.Windows.Forms.ColumnHeader columnExclamation;
        private System.Windows.Forms.ColumnHeader columnDescription;
        private System.ComponentModel.IContainer components;

        #endregion

        #region "Constructor, Dispose, InitializeComponent"

        /// <summary>
        /// The constructor.
        /// </summary>
        public TaskListControl()
        {
            InitializeComponent();
            // The application default font is applied after InitializeComponent has applied the
            // resources.
            Font = DefaultFontFactory.ApplicationDefaultFont;
            // ColumnClick is attached here rather than in InitializeComponent, and Dispose
            // detaches it again.
            listTaskItems.ColumnClick += listTaskItems_ColumnClick;
        }

        /// <summary>
        /// Releases the resources used by the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // have to do this so I don't try to operate on them
                listTaskItems.ColumnClick -= listTaskItems_ColumnClick;

                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a details-view list with a warning column and a description column.
        /// ApplyResources supplies their texts and layout from the resources for the current UI
        /// culture. Rows activate on two clicks, and at most one row can be selected.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TaskListControl));
            this.listTaskItems = new System.Windows.Forms.ListView();
            this.columnExclamation = new System.Windows.Forms.ColumnHeader();
            this.columnDescription = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // listTaskItems
            // 
            this.listTaskItems.Activation = System.Windows.Forms.ItemActivation.TwoClick;
            this.listTaskItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnExclamation,
																						this.columnDescription});
            resources.ApplyResources(this.listTaskItems, "listTaskItems");
            this.listTaskItems.FullRowSelect = true;
            this.listTaskItems.MultiSelect = false;
            this.listTaskItems.Name = "listTaskItems";
            this.listTaskItems.UseCompatibleStateImageBehavior = false;
            this.listTaskItems.View = System.Windows.Forms.View.Details;
            this.listTaskItems.ItemActivate += new System.EventHandler(this.listTaskItems_ItemActivate);
            this.listTaskItems.SizeChanged += new System.EventHandler(this.listTaskItems_SizeChanged);
            // 
            // columnExclamation
            // 
            resources.ApplyResources(this.columnExclamation, "columnExclamation");
            // 
            // columnDescription
            // 
            resources.ApplyResources(this.columnDescription, "columnDescription");
            // 
            // TaskListControl
            // 
            this.Controls.Add(this.listTaskItems);
            this.Name = "TaskList";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
        #endregion
        #region Internal helper methods

        /// <summary>
        /// Returns null for an id outside the list, for an unregistered slot and for an entry that
        /// is not a provider.
        /// </summary>
        private TaskProviderBase GetTaskProviderById(int providerId)
        {
            if (providerId < 0 || providerId >= _taskProviders.Count)
                return null;

            return _taskProviders[providerId] as TaskProviderBase;
        }
        #endregion
        #region ITaskListProviderService implementation

        /// <summary>
        /// ArrayList.Add returns the new entry's index, so ids count up from 0 in registration
        /// order. Registering the same provider twice gives it two ids.
        /// </summary>
        public int RegisterTaskProvider(TaskProviderBase provider)
        {
            return _taskProviders.Add(provider);
        }

        public void UnregisterTaskProvider(int providerId)
        {
            // The slot is cleared, not removed, so later providers keep their ids. An out-of-range
            // id throws here rather than being ignored.
            _taskProviders[providerId] = null;
        }

        /// <summary>
        /// The list is cleared before the lookup, so an unknown or unregistered id leaves the view
        /// empty. Only one provider's items are shown at a time.
        /// </summary>
        public void RefreshTasks(int providerId)
        {
            listTaskItems.Items.Clear();

            TaskProviderBase provider = GetTaskProviderById(providerId);
            if (provider == null)
                return;

            IEnumerator items = provider.TaskItems;
            while (items.MoveNext())
            {
                TaskListItem item = items.Current as TaskListItem;
                // Items with SubCategoryIndex 0 are shown as warnings, with a red bold ! in the
                // first column; all other items leave that column blank.
                bool warning = (item.SubCategoryIndex == 0);
                ListViewItem list = new ListViewItem(new string[] { (warning) ? "!" : "", item.Text });
                // Needed so the per-cell font and color set below take effect instead of the row's
                // style.
                list.UseItemStyleForSubItems = false;
                if (warning)
                {
                    list.SubItems[0].Font = new Font("Arial", 10, FontStyle.Bold);
                    list.SubItems[0].ForeColor = Color.Red;
                }
                // The task is kept in Tag so that listTaskItems_ItemActivate can navigate to it.
                list.Tag = item;
                listTaskItems.Items.Add(list);
            }
        }

        /// <summary>
        /// Gets or sets if the current process it's on Silent Output Mode to localize the error messages
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool IsSilentOutputMode
        {
            get { return _isSilentOutputMode; }
            set { _isSilentOutputMode = value; }
        }

        #endregion

        #region ICoreToolWindow Members

        public void Initialize(System.IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        #endregion

        #region IContextSelector Members

        /// <summary>
        /// Gets a unique identifier that represents the availability of this <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils.IContextSelector" /> implementor.
        /// </summary>
        public System.Guid UserContext
        {
            // Always returns the default UI context.
            get { return CommandGroupIds.DefaultUIContext; }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Runs on a two-click activation. With MultiSelect off, this loop sees at most one row,
        /// and rows whose Tag is not a task item are skipped.
        /// </summary>
        private void listTaskItems_ItemActivate(object sender, System.EventArgs e)
        {
            foreach (ListViewItem item in listTaskItems.SelectedItems)
            {
                TaskListItem taskItem = item.Tag as TaskListItem;
                if (taskItem != null)
                    taskItem.NavigateTo();                
            }
        }
        #endregion

        #region ICoreToolWindow Members

        public Control Control
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Returns false for every message, so this window handles no accelerator keys itself.
        /// </summary>
        bool ICoreToolWindow.TranslateAccelerators(ref Message message)
        {
            return false;
        }

        #endregion

        #region Help classes
        /// <summary>
        /// Orders rows by the text of one column using String.Compare; descending order swaps the
        /// two arguments.
        /// </summary>
        internal class ListViewItemComparer : System.Collections.IComparer
        {
            /// <summary>
            /// Sorts on column 0. The sort order stays at its default value, None, which Compare
            /// treats the same as Descending.
            /// </summary>
            public ListViewItemComparer()
            {
                _col = 0;
            }
            public ListViewItemComparer(int column, SortOrder sortOrder)
            {
                _sortOrder = sortOrder;
                _col = column;
            }
            /// <summary>
            /// Any order other than Ascending, None included, compares y to x. Both arguments are
            /// cast to ListViewItem, and the column index has to exist in each row.
            /// </summary>
            public int Compare(object x, object y)
            {
                if (_sortOrder == SortOrder.Ascending)
                    return String.Compare(((ListViewItem)x).SubItems[_col].Text, ((ListViewItem)y).SubItems[_col].Text);
                else
                    return String.Compare(((ListViewItem)y).SubItems[_col].Text, ((ListViewItem)x).SubItems[_col].Text);
            }
            private int _col;
            private SortOrder _sortOrder;
        }
        #endregion
        #region ListView events

        private int _previousColumn = -1; //setted to the value of the last column when we clicked on the list
        private SortOrder _setSortOrder = SortOrder.Ascending; // the current sort order

        /// <summary>
        /// Example: the first click on column 1 keeps Ascending, because the previous column is -1,
        /// and a second click on column 1 switches to Descending. A click on column 0 after that
        /// also sorts Descending, since the order flips only on repeat clicks. A new comparer is
        /// assigned before every Sort.
        /// </summary>
        private void listTaskItems_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // detect if we clicked on the same column, to toggle sorting
            if (this._previousColumn == e.Column)
                _setSortOrder = _setSortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            // assign and instanciate new ListViewItemComparer to this control
            listTaskItems.ListViewItemSorter = new ListViewItemComparer(e.Column, _setSortOrder);
            // sort the column!
            listTaskItems.Sort();
            // assign column clicked to local variable
            _previousColumn = e.Column;
        }
        #endregion

        private void listTaskItems_SizeChanged(object sender, System.EventArgs e)
        {
            if (listTaskItems.Columns.Count > 1)
            {
                // A width of -2 makes the last column, the description, fill the remaining width
                // of the list.
                listTaskItems.Columns[1].Width = -2;
            }
        }
    }
}
