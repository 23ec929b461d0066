/*
 * Shows the task items of one registered provider in a two-column list, and lets the user sort by
 * clicking a column or jump to a task by activating its row. Providers register to get an integer
 * id, and later pass that id to RefreshTasks to have their items shown. Each refresh replaces the
 * whole list with the given provider's items. Every row keeps its TaskItem in Tag, and activating
 * the row calls that item's NavigateTo. Column clicks swap in a new ListViewItemComparer built
 * from the remembered last column and sort order.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal partial class TaskList : UserControl, ITaskWindow, ICoreToolWindow, IActivatablePage
	{
		public TaskList()
		{
			// Provider ids are list indexes handed out by RegisterTaskProvider; removed slots are
			// left empty, so ids stay valid.
			_taskProviders = new ArrayList();
			// -1 matches no column index, so the first column click always keeps the starting
			// Ascending order.
			_previousColumn = -1;
			_setSortOrder = SortOrder.Ascending;

			InitializeComponent();

			this.Font = DefaultFontFactory.ApplicationDefaultFont;
			listTaskItems.ColumnClick += listTaskItems_ColumnClick;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				listTaskItems.ColumnClick -= listTaskItems_ColumnClick;

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskList));
			this.listTaskItems = new System.Windows.Forms.ListView();
			this.columnExclamation = new System.Windows.Forms.ColumnHeader();
			this.columnDescription = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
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
			this.listTaskItems.SizeChanged += listTaskItems_SizeChanged;
			resources.ApplyResources(this.columnExclamation, "columnExclamation");
			resources.ApplyResources(this.columnDescription, "columnDescription");
			this.Controls.Add(this.listTaskItems);
			this.Name = "TaskList";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Returns null both for ids outside the list and for slots cleared by
		/// UnregisterTaskProvider, so callers need only one null check.
		/// </summary>
		private ITaskProvider GetTaskProviderById( int providerId)
		{
			if (providerId < 0 || _taskProviders.Count <= providerId)
			{
				return null;
			}
			ITaskProvider taskProvider = _taskProviders[providerId] as ITaskProvider;
			return taskProvider;
		}

		#region ITaskWindow implementation

		public int RegisterTaskProvider(ITaskProvider taskProvider)
		{
			// ArrayList.Add returns the index of the new entry, and that index becomes the
			// provider id: the first provider gets 0, the next 1, and so on.
			return _taskProviders.Add(taskProvider);
		}

		public void UnregisterTaskProvider(int providerId)
		{
			// The slot is cleared rather than removed, so ids issued after this one still
			// point at their own provider.
			_taskProviders[providerId] = null;
		}

		public void RefreshTasks(int providerId)
		{
			// The list is cleared before the lookup, so an unknown or unregistered id leaves the
			// list empty instead of showing the previous provider's items.
			this.listTaskItems.Items.Clear();
			ITaskProvider taskProvider = GetTaskProviderById(providerId);
			if (taskProvider == null)
			{
				return;
			}
			IEnumerator taskItemsEnumerator = taskProvider.TaskItems;
			while ( taskItemsEnumerator.MoveNext())
			{
				TaskItem taskItem = taskItemsEnumerator.Current as TaskItem;
				// Only items with SubCategoryIndex 0 get a bold red "!" in the first column; other
				// rows leave it blank.
				bool hasIcon = taskItem.SubCategoryIndex == 0;
				ListViewItem listItem = new ListViewItem( new string[] {hasIcon ? "!" : "", taskItem.Text});
				// Without this, the row style would override the per-cell font and color set just
				// below.
				listItem.UseItemStyleForSubItems = false;
				if ( hasIcon)
				{
					listItem.SubItems[0].Font = new Font("Arial", 10, FontStyle.Bold);
					listItem.SubItems[0].ForeColor = Color.Red;
				}
				listItem.Tag = taskItem;
				this.listTaskItems.Items.Add(listItem);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool IsSilentOutputMode
		{
			get { return _isSilentOutputMode; }
			set { _isSilentOutputMode = value; }
		}

		public void Initialize(IServiceProvider serviceProvider)
		{
			_serviceProvider = serviceProvider;
		}

		#endregion

		#region IActivatablePage implementation

		public Guid UserContext
		{
			get { return DesignUIContexts.DefaultUIContext; }
		}
		#endregion

		private void listTaskItems_ItemActivate(object sender, System.EventArgs e)
		{
			// MultiSelect is off, so at most one item is selected; the break handles only the
			// first one in any case.
			foreach (object listItem in this.listTaskItems.SelectedItems)
			{
				TaskItem taskItem = ((ListViewItem)listItem).Tag as TaskItem;
				if (taskItem != null)
				{
					taskItem.NavigateTo();
				}
				break;
			}
		}

		#region ICoreToolWindow Members
		public Control Control
		{
			get { return this; }
		}

		bool ICoreToolWindow.TranslateAccelerators(ref Message message)
		{
			return false;
		}
		#endregion ICoreToolWindow Members

		private void listTaskItems_ColumnClick(object o, ColumnClickEventArgs e)
		{
			// Clicking the same column again flips the order. Clicking a different column keeps
			// the current order: ascending on column 1, a second click gives descending, and a
			// click on column 0 then sorts column 0 descending too.
			if ( _previousColumn == e.Column)
			{
				_setSortOrder = ( _setSortOrder == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending;
			}
			this.listTaskItems.ListViewItemSorter = new ListViewItemComparer(e.Column, _setSortOrder);
			this.listTaskItems.Sort();
			_previousColumn = e.Column;
		}

		private void listTaskItems_SizeChanged(object sender, EventArgs e)
		{
			if (this.listTaskItems.Columns.Count > 1)
			{
				// A width of -2 auto-sizes the column, and because the description is the last
				// column it fills the remaining width when the list is resized.
				this.listTaskItems.Columns[1].Width = -2;
			}
		}

		internal partial class ListViewItemComparer : IComparer
		{
			public ListViewItemComparer()
			{
				_col = 0;
			}
			public ListViewItemComparer(int column, SortOrder setSortOrder)
			{
				_sortOrder = setSortOrder;
				_col = column;
			}
			/// <summary>
			/// Compares the chosen column's text, and swaps the arguments to reverse the order when
			/// the sort order is not Ascending.
			/// </summary>
			public int Compare(object x, object y)
			{
				if ( this._sortOrder == SortOrder.Ascending)
				{
					return String.Compare(((ListViewItem)x).SubItems[_col].Text, ((ListViewItem)y).SubItems[_col].Text);
				}
				else
				{
					return String.Compare(((ListViewItem)y).SubItems[_col].Text, ((ListViewItem)x).SubItems[_col].Text);
				}
			}
		}
	}
}
