/*
 * Shows a table's groups in a list box and lets the smart panel add, delete and reorder them, with
 * a child panel that edits the selected group. Each change runs the same way: it captures the
 * selection, suppresses change notification through a nesting counter, changes the table inside a
 * ComponentUpdate scope, then rebuilds the group collection and reselects a row. While the counter
 * is above zero, a selection change only sets a pending flag. The last EndUpdate turns that flag
 * into a single notification, and subscribed pages read SelectedTableGroup from it.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Collections;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	internal partial class TableGroupsListPage : TableGroupsPageBase, ISortableCollectionWithAddEditor
	{	
		#region Constructors

		/// <summary>
		/// int.MinValue is the marker for "no preselected group", so the list keeps its default
		/// selection.
		/// </summary>
		public TableGroupsListPage(TableDesigner tableDesigner)
			: this(tableDesigner, int.MinValue)
		{
		}

		public TableGroupsListPage(TableDesigner tableDesigner, int selectedGroupIndex)
			: base(tableDesigner, false)
		{
			// A real index is held here until the list box has items;
			// _listGroups_BindingContextChanged then applies it and clears it.
			this._selectedGroupIndex = selectedGroupIndex;
			this._supressSelectedTableGroupChanged = 0;
			this._isSelectedTableGroupChangePending = false;
			// SetInitialValues already calls BindListBox, but that call returns at once while
			// _listGroups is null, so binding is repeated after InitializeComponent.
			SetInitialValues();
			InitializeComponent();
			BindListBox();

		}		
	
		public override void ValidatePage(CancelEventArgs e)
		{
			// Validation is skipped while the child panel has no wizard group.
			if(_childPanel.WizardGroup!=null)
			{
				_childPanel.Validate(e);
			}
		}

		public void RefreshTableGroupName()
		{
			// Raises a change for the selected group's entry so the list box shows its edited
			// Name.
			_tableGroups.NotifyListItemChanged(TableGroup);
		}

		/// <summary>
		/// Counts the groups that carry groupName and returns false once a second match appears. A
		/// single match, such as the group already holding that name, still counts as unique; with
		/// names A, B, A and "A", the third entry makes the count 2 and the result false.
		/// </summary>
		public bool CheckForUniqueTableGroupName(string groupName)
		{
			int i = 0;
			foreach (object o in _tableGroups)
			{
				if (((DesignTableGroup)o).Name == groupName)
				{
					i += 1;
				}
				if (i > 1)
				{
					return false;
				}
			}
			return true;
		}
		#endregion
		#region Event Handlers
		private void OnListGroups_SelectedIndexChanged(object sender, EventArgs e)
		{
			OnSelectedTableGroupChanged();
		}
		#endregion 

        /// <summary>
        /// The collection is rebuilt only when the table has both a TableGroups value and a
        /// descriptor for it; otherwise the previous _tableGroups is kept and rebound.
        /// </summary>
        public void SetInitialValues()
        {
            object component = Properties["TableGroups"];
            PropertyDescriptor propertyDescriptor = Properties.GetPropertyDescriptor("TableGroups");
            if (component != null)
            {
                if (propertyDescriptor != null)
                {
                    _tableGroups = new DesignTableGroupCollection((PageReportModel.TableGroupCollection)component);
                }
            }
            BindListBox();
        }

		#region Properties
		  

		public int TableGroupIndex
		{
			get 
			{
				return _listGroups.SelectedIndex;
			}

		}

		/// <summary>
		/// The selected table group.  
		/// </summary>
		/// <returns>Returns null if either no table group is currently selected, or there are no table groups for the selected table.</returns>
		public DesignTableGroup TableGroup
		{
			get
			{
				int index = _listGroups.SelectedIndex;
				if (TableGroups == null || TableGroups.Count == 0 || index > TableGroups.Count )
				{
					return null;
				}
				// With no selection and a pending preselected index, that group is returned.
				// Otherwise the first group is returned, so with 3 groups and no selection the
				// result is TableGroups[0].
				if (index == -1 && TableGroups.Count > 0)
				{
					if (_selectedGroupIndex != int.MinValue)
						return TableGroups[_selectedGroupIndex];

					return TableGroups[0];
				}
				return TableGroups[index];
			}
		}
		#endregion
		
		#region Helper Methods
		/// <summary>
		/// Calls may nest; each BeginUpdate needs a matching EndUpdate, which the move, add and
		/// delete methods pair in finally blocks.
		/// </summary>
		private void BeginUpdate()
		{
			_supressSelectedTableGroupChanged++;
		}

		private void EndUpdate()
		{
			_supressSelectedTableGroupChanged--;

			//Additional checks by ActiveReports in order to avoid missing value on ListBox and ListBox flash.
			if (_supressSelectedTableGroupChanged == 0)
			{
				if (_isSelectedTableGroupChangePending)
				{
					//we don't need additional SetInitialValues to call this method just refreshing binding.
					OnSelectedTableGroupChanged();
				}
			}
		}

		protected override void OnSelectedTableGroupChanged()
		{
			SetChildPanelEnabledState();
			// The child panel's enabled state above is updated even while notification is
			// suppressed; only the event and tab refresh are deferred.
			if (_supressSelectedTableGroupChanged > 0)
			{
				_isSelectedTableGroupChangePending = true;
				return;
			}
			OnItemChanged();
			base.OnSelectedTableGroupChanged();
			_isSelectedTableGroupChangePending = false;

			CheckStateOfTabs();
		}

		
		public void CheckStateOfTabs()
		{
			if(SelectedTableGroup==null)
			{
				return;
			}
			// Tabs other than the active one follow whether the selected group has a non-empty
			// group expression.
			_childPanel.SetStateOfNonactiveTabs(SelectedTableGroup.HasNotEmptyGroupExpression);
		}

		protected override void Dispose(bool disposing)
		{
			// The wizard group is disposed before the base page.
			if(_childPanel.WizardGroup!=null)
				_childPanel.WizardGroup.Dispose();
			
			base.Dispose(disposing);
		}
		
		private void BindListBox()
		{
			if (_listGroups == null)
				return;

			_listGroups.DisplayMember = "Name";
			_listGroups.ValueMember = "Name";
			_listGroups.DataSource = TableGroups;
			// The handler is attached here so the preselected index is applied once binding gives
			// the list its items.
			_listGroups.BindingContextChanged += _listGroups_BindingContextChanged;

			SetChildPanelEnabledState();
		}
		
		private void SetChildPanelEnabledState()
		{
			_childPanel.Enabled = TableGroups.Count > 0;
		}

		#endregion

		#region ISortableCollectionWithAddEditor Members

		public ICollection GetEntries()
		{
			return TableGroups;
		}

		public void MoveUp()
		{
			if (CanMoveUp == true)
			{
				ICollection returnValues = null;
				// The index is read before any update, because it names the group to move.
				int selectedIndex = _listGroups.SelectedIndex;
				this.BeginUpdate();
				_listGroups.BeginUpdate();
				try
				{
					using (new ComponentUpdate(Table))
					{
						TableGroups.MoveUp(selectedIndex);
						// Passes a one-element array holding 0 to the UpdateTable command after
						// the collection is reordered.
						Properties.ExecuteCommand(ReportCommands.UpdateTable, new int[1], out returnValues);
						// Inside the suppression this only marks the change as pending; it fires
						// in this.EndUpdate.
						OnSelectedTableGroupChanged();
					}

				}
				finally
				{
					// List painting resumes before this.EndUpdate, so the deferred notification
					// runs against the redrawn list.
					_listGroups.EndUpdate();
					this.EndUpdate();
				}
			}
		}

		public void MoveDown()
		{
			if (CanMoveDown == true)
			{
				ICollection returnValues = null;
				int selectedIndex = _listGroups.SelectedIndex;
				this.BeginUpdate();
				_listGroups.BeginUpdate();
				try
				{
					using (new ComponentUpdate(Table))
					{					
						 TableGroups.MoveDown(selectedIndex);
						Properties.ExecuteCommand(ReportCommands.UpdateTable, new int[1], out returnValues);
						OnSelectedTableGroupChanged();
					}
				}
				finally
				{
					_listGroups.EndUpdate();
					this.EndUpdate();
				}
			}
		}
		public void AddItem()
		{
			var e = new CancelEventArgs();
			// A cancelled validation of the current group stops the add, so an invalid group is
			// not left behind.
			_childPanel.Validate(e);
			if (e.Cancel == true)
			{
				return;
			}
			_childPanel.WizardGroup.CurrentStepIndex = 0;

			ICollection returnValues = null;
			this.BeginUpdate();
			_listGroups.BeginUpdate();
			try
			{
				using (new ComponentUpdate(Table))
				{
					// Inserting at index Count appends the group; SetInitialValues then rereads
					// the collection so the new group is listed and can be selected as the last
					// item.
					Properties.ExecuteCommand(ReportCommands.InsertGroup, new int[] { TableGroups.Count }, out returnValues);
					SetInitialValues();
					_listGroups.SelectedIndex = _listGroups.Items.Count - 1;
					OnSelectedTableGroupChanged();
					_childPanel.ShowFirstTab();
				}
			}
			finally
			{
				_listGroups.EndUpdate();
				this.EndUpdate();
			}
			
		}
		public void Delete()
		{
			if (CanDelete == true)
			{
				// When the last remaining group is deleted, the child panel is first moved to its
				// first tab.
				if (TableGroups.Count == 1)
					_childPanel.ShowFirstTab();
				
				int selectedIndex = _listGroups.SelectedIndex;
				this.BeginUpdate();
				_listGroups.BeginUpdate();
				try
				{
					using (new ComponentUpdate(Table))
					{
						TableDesigner.DeleteGroups(new int[] { selectedIndex });
						SetInitialValues();

						// Reselects after deletion. With 3 groups, deleting index 2 leaves 2
						// items, so index 1 is selected. Deleting index 0 keeps index 0, which is
						// now the former second group. An empty list selects -1.
						if (_listGroups.Items.Count > 0 && selectedIndex >= _listGroups.Items.Count)
						{
							_listGroups.SelectedIndex = _listGroups.Items.Count - 1;
						}
						else
						{
							 _listGroups.SelectedIndex =  (_listGroups.Items.Count == 0) ? -1 : selectedIndex ;
						}
						OnSelectedTableGroupChanged();
					}
				}
				finally
				{
					_listGroups.EndUpdate();
					this.EndUpdate();
				}
			}	
		}

		public event EventHandler ItemChanged;

		private void OnItemChanged()
		{
			if (ItemChanged != null)
			{
				ItemChanged(this, EventArgs.Empty);
			}
		}

		public bool CanMoveDown
		{
			get
			{
				return _listGroups.SelectedIndex < _listGroups.Items.Count - 1;
			}
		}

		public bool CanMoveUp
		{
			get
			{
				return _listGroups.SelectedIndex > 0;
			}
		}

		public DesignTableGroupCollection TableGroups
		{
			get { return this._tableGroups; }
		}

		public bool CanDelete
		{
			get
			{
				return _listGroups.SelectedIndex >= 0;
			}
		}
		public override Guid UserContext
		{
			get
			{
				// Context comes from the page of the child wizard's current step, so it changes as
				// the user moves between steps.
				return _childPanel.WizardGroup.CurrentStep.Page.UserContext;
			}
		}
		#endregion

        private void _listGroups_BindingContextChanged(object sender, EventArgs e)
        {
            // The preselected index is applied on the first binding that gives the list items. It
            // is then reset to the marker so later binding changes leave the user's selection
            // alone.
            if (_selectedGroupIndex != int.MinValue)
            {
                if (_listGroups.Items.Count > 0)
                {
                    _listGroups.SelectedIndex = _selectedGroupIndex;
                    _selectedGroupIndex = int.MinValue;
                }
            }
        }
    }
}
