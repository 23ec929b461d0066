namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
	using System;
	using System.ComponentModel;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;
	using Services.UI.DataWindowControls;
	using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
	using GrapeCity.ActiveReports.Design.Controls;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;

	/// <summary>
	/// Summary description for BandedListGroupsListPage.
	/// </summary>
	[ToolboxItem( false )]
	internal sealed class BandedListGroupsListPage : BandedListGroupsPageBase, ILayoutElement, ISortableCollectionWithAddEditor
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="designer">the parent's BandedList designer</param>
		/// <param name="groupOnDetail">index of the BandedListGroup which is currently active</param>
		public BandedListGroupsListPage( BandedListDesigner designer, int groupOnDetail ) : base( designer )
		{
			_cachedSize = Size.Empty;
			// Index of the group to select once the list is bound; the single-argument constructor
			// passes 0.
			_selectedGroupIndex = groupOnDetail;
			// Nesting counter for BeginUpdate/EndUpdate; selection-change notifications are
			// deferred while it is above zero.
			_supressSelectedBandedListGroupChanged = 0;
			_isSelectedBandedListGroupChangePending = false;

			// Builds the group collection before InitializeComponent; BindListBox returns early if
			// the list control does not exist yet.
			SetInitialValues();			
			InitializeComponent();
			BindListBox();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="designer">the parent's BandedList designer</param>
		public BandedListGroupsListPage( BandedListDesigner designer ) : this( designer, 0 )
		{
		}

		public override void ValidatePage( CancelEventArgs e )
		{
			if( _childPanel.WizardGroup != null )
			{
				_childPanel.Validate( e );
			}
		}
		
		protected override void Dispose( bool disposing )
		{
			if( _childPanel.WizardGroup != null )
			{
				_childPanel.WizardGroup.Dispose();
			}

			base.Dispose( disposing );
		}

		public void RefreshGroupName()
		{
			_bandedListGroups.NotifyListItemChanged( BandedListGroup );
		}

		/// <summary>
		/// Checks if the name of the group is unique
		/// </summary>
		/// <param name="groupName">Group name to be checked</param>
		/// <returns>true if the group is unique</returns>
		public bool CheckForUniqueGroupName(string groupName)
		{
			// Returns false only when the name occurs more than once, because the group being
			// checked is itself in the collection and counts once.
			int groupNameCount = 0;
			foreach(DesignBandedListGroup bandedListgroup in BandedListGroups)
			{
				if (bandedListgroup.Name == groupName)
					groupNameCount++;

				if (groupNameCount > 1)
					return false;
			}

			return true;
		}

		/// <summary>
		///		Requests view refresh.
		/// </summary>
		private void OnListGroups_SelectedIndexChanged( object sender, EventArgs e )
		{
			OnSelectedBandedListGroupChanged();
		}
		
		/// <summary>
		///	Retrieves the value of BandedListGroups property set from DataProperties.
		///	Re-Assigns the BandedListGroups collection.
		/// </summary>
		public void SetInitialValues()
		{
			//Retriving the Groups collection.
			object groups = Properties["Groups"]; 
			PropertyDescriptor pd = Properties.GetPropertyDescriptor("Groups");
			//Making a wrapper of the groups coolection to handle the Up or Down Property.
			if( groups != null )
			{
				if( pd != null )
				{
					_bandedListGroups = new DesignBandedListGroupCollection( (GroupCollection)groups );
				}
			}
			BindListBox();
		}

		/// <summary>
		/// Fetches the index of the selected group.
		/// </summary>
		public int GroupIndex
		{
			get
			{
				return _listGroups.SelectedIndex;
			}
		}

		/// <summary>
		/// Fetches the DesignBandedListGroup of which group corresponds to the current selection of the list.
		/// </summary>
		public DesignBandedListGroup BandedListGroup
		{
			get
			{
				int index = _listGroups.SelectedIndex;
				// SelectedIndex equal to Count is not rejected here, so the indexer below receives
				// it.
				if ( BandedListGroups == null || BandedListGroups.Count == 0 || index > BandedListGroups.Count )
					return null;
				else if ( index == -1 && BandedListGroups.Count > 0 )
					return (DesignBandedListGroup)BandedListGroups[ 0 ];
				else
					return (DesignBandedListGroup)BandedListGroups[ index ];
			}
		}

		private void BeginUpdate()
		{
			// Calls may nest; only the outermost EndUpdate fires the deferred notification.
			_supressSelectedBandedListGroupChanged++;
		}

		private void EndUpdate()
		{
			_supressSelectedBandedListGroupChanged--;
			if( _supressSelectedBandedListGroupChanged == 0 )
			{				
				if( _isSelectedBandedListGroupChangePending )
				{
					OnSelectedBandedListGroupChanged();
				}
			}
		}

		/// <summary>
		///	Fires the layout up through the ancestors if we're not in an update.
		/// </summary>
		protected override void OnSelectedBandedListGroupChanged()
		{
			// The child panel's enabled state is refreshed even while notifications are
			// suppressed.
			SetChildPanelEnabledState();
			if( _supressSelectedBandedListGroupChanged > 0 )
			{
				// Remembers that a change happened so EndUpdate can raise it once the outermost
				// update ends.
				_isSelectedBandedListGroupChangePending = true;
				return;
			}

			OnItemChanged();
			base.OnSelectedBandedListGroupChanged();
			_isSelectedBandedListGroupChangePending = false;
		}

		private void BindListBox()
		{
			if( _listGroups == null )
				return;
			
			_listGroups.DisplayMember = "Name";
			_listGroups.ValueMember = "Name";
			_listGroups.DataSource = BandedListGroups;
			// The handler applies _selectedGroupIndex when the list gets its binding context,
			// because setting SelectedIndex before the list is bound has no effect.
			_listGroups.BindingContextChanged += _listGroups_BindingContextChanged;
			SetChildPanelEnabledState();
		}
		
		private void SetChildPanelEnabledState()
		{
			// The child panel is disabled when there are no groups.
			_childPanel.Enabled = BandedListGroups.Count > 0;
		}

		/// <summary>
		///		Fetches all of the entries for the editor.
		/// </summary>
		public ICollection GetEntries()
		{
			return BandedListGroups;
		}

		/// <summary>
		///		Moves the selected item up one position.
		/// </summary>
		public void MoveUp()
		{
			if( !CanMoveUp )
				return;

			ICollection convertCommands = null;
			int selectedIndex = _listGroups.SelectedIndex;

			BeginUpdate();
			_listGroups.BeginUpdate();
			try
			{
				using( new ComponentUpdate( ReportItem ) )
				{
					// Moves the group in the collection, then the command rebuilds the banded list
					// from the new order.
					BandedListGroups.MoveUp( selectedIndex );
					Properties.ExecuteCommand(ReportCommands.UpdateBandedList, new int[] { 0 }, out convertCommands);

					// Only records a pending change, because BeginUpdate is active; EndUpdate in
					// finally raises it.
					OnSelectedBandedListGroupChanged();
				}
			}
			finally
			{
				_listGroups.EndUpdate();
				EndUpdate();
			}
		}

		/// <summary>
		///		Moves the selected item down one position.
		/// </summary>
		public void MoveDown()
		{
			if( !CanMoveDown )
				return;

			ICollection convertCommands = null;
			int selectedIndex = _listGroups.SelectedIndex;

			BeginUpdate();
			_listGroups.BeginUpdate();
			try
			{
				using( new ComponentUpdate( ReportItem ) )
				{
					BandedListGroups.MoveDown( selectedIndex );

					Properties.ExecuteCommand(ReportCommands.UpdateBandedList, new int[] { 0 }, out convertCommands);

					OnSelectedBandedListGroupChanged();
				}
			}
			finally
			{
				_listGroups.EndUpdate();
				EndUpdate();
			}
		}

		public void AddItem()
		{
			CancelEventArgs e = new CancelEventArgs();
			// The current group's settings must validate before a new group is added; a cancelled
			// validation aborts the add.
			_childPanel.Validate( e );
			if( e.Cancel )
				return;

			// Returns the wizard to its first step so the new group starts from the beginning.
			_childPanel.WizardGroup.CurrentStepIndex = 0;

			ICollection convertCommands = null;

			BeginUpdate();
			_listGroups.BeginUpdate();
			try
			{
				using( new ComponentUpdate( ReportItem ) )
				{					
					// Passing Count as the index appends the new group at the end, which is why
					// the last list item is selected next.
					Properties.ExecuteCommand( ReportCommands.InsertBandedListGroup, new int[] { BandedListGroups.Count }, out convertCommands );

					// Rebuilds the wrapper collection and rebinds the list so it contains the
					// inserted group.
					SetInitialValues();
					_listGroups.SelectedIndex = _listGroups.Items.Count - 1;							
				
					OnSelectedBandedListGroupChanged();
				}
			}
			finally
			{
				_listGroups.EndUpdate();
				EndUpdate();
			}
		}
			
		public void Delete()
		{
			if( !CanDelete )
				return;

			int selectedIndex = _listGroups.SelectedIndex;
			// If the group to be selected on open is being deleted, the selection falls back to
			// the first group.
			if( _selectedGroupIndex == selectedIndex )
			{
				// forbid only if group on detail is selected
				_selectedGroupIndex = 0;
			}

			BeginUpdate();
			_listGroups.BeginUpdate();
			try
			{
				using( new ComponentUpdate( ReportItem ) )
				{
					BandedListDesigner.RunActionWithLockResource(() => BandedListDesigner.DeleteGroups(new[] { selectedIndex }));

					SetInitialValues();
					// Deleting the last item leaves selectedIndex one past the end, so the new
					// last item is selected; e.g. 3 items, delete index 2, select 1.
					if( _listGroups.Items.Count > 0 && selectedIndex >= _listGroups.Items.Count )
					{
						// Nobbled trying to delete the last item in the list.
						_listGroups.SelectedIndex = _listGroups.Items.Count - 1;
					}
					else
					{
						// An empty list gets -1, meaning no selection.
						_listGroups.SelectedIndex = _listGroups.Items.Count == 0 ? -1 : selectedIndex;
					}
					OnSelectedBandedListGroupChanged();
				}

				// move selected group to new bounds
				if( _selectedGroupIndex >= _listGroups.Items.Count )
				{
					_selectedGroupIndex = _listGroups.Items.Count - 1;
				}
			}
			finally
			{
				_listGroups.EndUpdate();
				EndUpdate();
			}
		}

		/// <summary>
		///		Event for when the total number of items in the collection changed,
		///		or a given item changed significantly.
		/// </summary>
		public event EventHandler ItemChanged;

		private void OnItemChanged()
		{
			if( ItemChanged != null )
			{
				ItemChanged( this, EventArgs.Empty );
			}
		}

		/// <summary>
		///		True if the currently selected item can be moved down.
		/// </summary>
		public bool CanMoveDown
		{
			get
			{
				return _listGroups.SelectedIndex >= 0 &&
					_listGroups.SelectedIndex < _listGroups.Items.Count - 1;
			}
		}

		/// <summary>
		///		True if the currently selected item can be moved up.
		/// </summary>
		public bool CanMoveUp
		{
			get
			{						
				return _listGroups.SelectedIndex > 0;
			}
		}

		/// <summary>
		///		Banded List Grouping fields for Group collection 
		/// </summary>
		public DesignBandedListGroupCollection BandedListGroups
		{
			get
			{
				return _bandedListGroups;
			}
		}

		/// <summary>
		///		True if the currently selected item can be deleted.
		/// </summary>
		public bool CanDelete
		{
			get
			{
				return _listGroups.SelectedIndex >= 0;
			}
		}

		/// <summary>
		///		Lays out the control.
		/// </summary>
		/// <remarks>
		///		Overloaded from Control to visually position the controls.
		///	</remarks>
		/// <param name="levent">
		///		Not used, but needed for the function signature.
		///	</param>
		protected override void OnLayout( LayoutEventArgs levent )
		{
			base.OnLayout( levent );

			if( _listGroups == null )
				return;

			// Any layout pass invalidates the cached size so DoLayout measures again.
			_cachedSize = Size.Empty;
			DoLayout();
		}

		private Size DoLayout()
		{
			if( _isInitialized )
			{
				if( _cachedSize == Size.Empty )
				{
					using( new SuspendLayoutTransaction( this, true ) )
					{
						int gap = LayoutUtils.GetGap( ControlRendering, _controlGroup, _childPanel );
						// The extra 6 pixels is added on top of the rendering gap between the
						// control group and the child panel.
						int top = _controlGroup.Bottom + gap + 6;
						int indent = LayoutUtils.GetIndention( ControlRendering, _childPanel );

						_childPanel.SetBounds( indent, top, ClientSize.Width - indent, ClientSize.Height - top );
						top = _childPanel.Bottom;

						// The desired height ends at the child panel's bottom; until
						// initialisation this stays Size.Empty.
						_cachedSize = new Size( ClientSize.Width, top );
					}
				}
			}
			return _cachedSize;
		}

		#region ILayoutElement Members

		Size ILayoutElement.GetDesiredSize( Size availableSize )
		{
			return DoLayout();
		}

		#endregion
	
		public override Guid UserContext
		{
			get
			{
				// Follows the wizard's current step, so the context changes as the user moves
				// between steps.
				return _childPanel.WizardGroup.CurrentStep.Page.UserContext;
			}
		}

		// Select the active BandedList group in the list when the Group Selection dialog is opened.
		private void _listGroups_BindingContextChanged(object sender, EventArgs e)
		{
			if (_listGroups.Items.Count > 0)
				_listGroups.SelectedIndex = _selectedGroupIndex;
		}
	}
}
