using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	/// <summary>
	/// Summary description for MatrixRowGroupsListPage.
	/// </summary>
    internal sealed class MatrixRowGroupsListPage : MatrixGroupsPageBase, ILayoutElement, ISortableCollectionWithAddEditor
    {
		#region Fields (13)

		private SmartPanelControl _childPanel;
		private bool _isInitialized;
		private CollectionToolbar _collectionToolbar;
		private ListBoxEx _listGroups;
		private AssociatedControlGroup _controlGroup;
		private DesignRowGroupingCollection _groupings;
        /// <summary>
        /// Index to restore when the list's binding context changes; Delete resets or clamps it to
        /// stay within the list.
        /// </summary>
        private int _selectedGroupIndex;
        /// <summary>
        /// Nesting counter for BeginUpdate and EndUpdate; selection events are only raised when it
        /// is zero.
        /// </summary>
        private int _supressSelectedGroupingChanged;
        /// <summary>
        /// Records that a selection change was suppressed, so the outermost EndUpdate raises it
        /// once.
        /// </summary>
        private bool _isSelectedGroupingChangePending;
        private Size _cachedSize = Size.Empty;

		#endregion Fields

		#region Constructors (2)

		/// <summary>
		/// MatrixRowGroupsListPage(MatrixDesigner matrixdesigner, int selectedGroupIndex)
		/// </summary>
		public MatrixRowGroupsListPage(MatrixDesigner matrixdesigner, int selectedGroupIndex)
			: base(matrixdesigner, "RowGroups_Panel")
		{
			_selectedGroupIndex = selectedGroupIndex;
			_supressSelectedGroupingChanged = 0;
			_isSelectedGroupingChangePending = false;
			// SetInitialValues also calls BindListBox, but the list box does not exist yet, so
			// that call does nothing; the second BindListBox after InitializeComponent does the
			// binding.
			SetInitialValues();
			InitializeComponent();
			BindListBox();
		}

		/// <summary>
		/// MatrixRowGroupsListPage(MatrixDesigner matrixdesigner)
		/// </summary>
		public MatrixRowGroupsListPage(MatrixDesigner matrixdesigner)
			: this(matrixdesigner, 0)
		{ }

		#endregion Constructors

		#region Implementation (8)

		/// <summary>
		/// InitializeComponent
		/// </summary>
		private void InitializeComponent()
		{
			_isInitialized = false;
			_childPanel = new SmartPanelControl(ServiceProvider);
			_listGroups = new ListBoxEx(ServiceProvider, null);
			_collectionToolbar = new CollectionToolbar(this, ServiceProvider);
			_childPanel = new SmartPanelControl(ServiceProvider);

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();

				_listGroups.BorderStyle = BorderStyle.None;
				_listGroups.IntegralHeight = false;
				_listGroups.TabIndex = 0;
				_listGroups.SelectedIndexChanged += OnSelectedIndexChanged;

				_controlGroup = new AssociatedControlGroup(_collectionToolbar, _listGroups, ServiceProvider);
				_controlGroup.BorderStyle = BorderStyle.FixedSingle;

				_childPanel.WizardGroup = MatrixSmartPanelBuilder.BuildRowGroupsSmartPanel(MatrixDesigner, this);
				_childPanel.Style = SmartPanelStyle.DocumentView;

				Controls.Add(_controlGroup);
				Controls.Add(_childPanel);

				_isInitialized = true;

			}
		}

		/// <summary>
		/// Dispose
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The child panel's wizard group is disposed by hand here, apart from the controls
			// collection.
			if (_childPanel.WizardGroup != null)
				_childPanel.WizardGroup.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// SelectedIndexChanged
		/// </summary>
		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			OnSelectedGroupingChanged();
		}

		/// <summary>
		/// SetInitialValues
		/// </summary>
		public void SetInitialValues()
		{
			// Builds a new wrapper around the matrix's row groupings; after any command that
			// changes them, this must run again before the list shows the change.
			_groupings = new DesignRowGroupingCollection(Matrix.RowGroupings, Matrix);
			BindListBox();
		}

		/// <summary>
		/// RefreshGroupingName
		/// </summary>
		public void RefreshGroupingName()
		{
			// Tells the bound list box to redraw the selected item after a rename.
			RowGroupings.NotifyListItemChanged(RowGrouping);
		}

		/// <summary>
		/// CheckForUniqueGroupingName
		/// </summary>
		public bool CheckForUniqueGroupingName(string name)
		{
			// Counts matching names and fails on the second match. Example: for names A, B, A,
			// checking A gives false and checking B gives true.
			int nameCount = 0;
			foreach (DesignRowGrouping grouping in RowGroupings)
			{
				if (grouping.Name == name)
					nameCount++;
				if (nameCount > 1)
					return false;
			}
			return true;
		}

		/// <summary>
		/// RowGroupingIndex
		/// </summary>
		public int RowGroupingIndex
		{
			get { return _listGroups.SelectedIndex; }
		}

		/// <summary>
		///RowGrouping
		/// </summary>
		public DesignRowGrouping RowGrouping
		{
			get
			{
				int index = _listGroups.SelectedIndex;
				// Null when there are no groupings or the index is past the end, as can happen
				// just after a rebind.
				if (RowGroupings == null || RowGroupings.Count == 0 || index >= RowGroupings.Count)
					return null;
				// With nothing selected (-1), the first grouping is treated as selected.
				if (index == -1 && RowGroupings.Count > 0)
					return RowGroupings[0];
				else
					return RowGroupings[index];
			}
		}

		/// <summary>
		/// BeginUpdate
		/// </summary>
		private void BeginUpdate()
        {
            _supressSelectedGroupingChanged++;
        }

		/// <summary>
		/// EndUpdate
		/// </summary>
		private void EndUpdate()
		{
			_supressSelectedGroupingChanged--;
			// Only the outermost EndUpdate raises the delayed event, and only when a change was
			// held back.
			if (_supressSelectedGroupingChanged == 0 && _isSelectedGroupingChangePending)
                    OnSelectedGroupingChanged();
		}

        protected override void OnSelectedGroupingChanged()
        {
            if (_supressSelectedGroupingChanged > 0)
            {
                // Inside an update block, remember the change and raise it once at the outermost
                // EndUpdate instead of once per step.
                _isSelectedGroupingChangePending = true;
                return;
            }
            // ItemChanged fires before SelectedGroupingChanged, so the toolbar refreshes before
            // the child pages rebind.
            OnItemChanged();
            base.OnSelectedGroupingChanged();
            _isSelectedGroupingChangePending = false;
        }

		/// <summary>
		///  Sets the DataSource of _listGroups to RowGroupings.
		/// </summary>
		private void BindListBox()
		{
			if (_listGroups == null)
				return;

			_listGroups.DisplayMember = "Name";
			_listGroups.ValueMember = "Name";
			// Every call adds another BindingContextChanged handler, so the handler may run more
			// than once per event.
			_listGroups.DataSource = RowGroupings; 
			_listGroups.BindingContextChanged += _listGroups_BindingContextChanged;
		}

		#region ISortableCollection Members

		/// <summary>
		/// Returns true if the list can have items deleted from it.
		/// </summary>
        public bool CanDelete
        {
            get
            {
                // The last remaining row group can never be deleted.
                return _listGroups.SelectedIndex >= 0 && _listGroups.Items.Count > 1;
            }
        }

		/// <summary>
		/// Returns a collection of all entries in the list
		/// </summary>
		public ICollection GetEntries()
		{
			return RowGroupings;
		}

		/// <summary>
		/// Fires when any of the items in the GetEntries() collection have changed.
		/// </summary>
		public event EventHandler ItemChanged;

		/// <summary>
		/// OnItemChanged
		/// </summary>
		private void OnItemChanged()
		{
			if (ItemChanged != null)
				ItemChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Returns true if the list can have the selected item moved down
		/// one spot in the list.
		/// </summary>
		public bool CanMoveDown
		{
			get
			{
				// Also true when nothing is selected (-1) and the list has at least one item;
				// MoveDown then passes -1 on.
				return _listGroups.SelectedIndex < _listGroups.Items.Count - 1;
			}
		}

		/// <summary>
		/// Moves the item selected by one position higher in the list
		/// </summary>
		public void MoveUp()
		{
			if (!CanMoveUp)
				return;

			int index = _listGroups.SelectedIndex;

			// The OnSelectedGroupingChanged call inside try is only marked pending; it is raised
			// once by EndUpdate in finally.
			BeginUpdate();

			//Suspend ListBox redrawing
			_listGroups.BeginUpdate();
			try
			{
				RowGroupings.MoveUp(index);
				ICollection param;
                // The matrix is refreshed after the reorder so the design surface shows the new
                // order.
                Properties.ExecuteCommand(ReportDesignerCommands.UpdateMatrix, new int[1] { 0 }, out param);
                OnSelectedGroupingChanged();
            }
			finally
			{   // Re-enable redrawing
				_listGroups.EndUpdate();
				EndUpdate();
			}
		}

		/// <summary>
		/// Moves the item selected by one position lower in the list
		/// </summary>
		public void MoveDown()
		{
			if (!CanMoveDown)
				return;

			int index = _listGroups.SelectedIndex;

			BeginUpdate();

			//Suspend ListBox redrawing
			_listGroups.BeginUpdate();
			try
			{
				RowGroupings.MoveDown(index);
				ICollection param;
                Properties.ExecuteCommand(ReportDesignerCommands.UpdateMatrix, new int[1] { 0 }, out param);
                OnSelectedGroupingChanged();
            }
			finally
			{   // Re-enable redrawing
				_listGroups.EndUpdate();
				EndUpdate();
			}
		}

		/// <summary>
		/// Adds a new row grouping and selects it in the list.
		/// </summary>
		public void AddItem()
		{
			// Returns the child wizard to its first step before the new grouping is selected.
			_childPanel.WizardGroup.CurrentStepIndex = 0;
            BeginUpdate();

			//Suspend ListBox redrawing
			_listGroups.BeginUpdate();
			try
			{
				ICollection param;
                var value = new int[1] { 0 };
                Properties.ExecuteCommand(ReportDesignerCommands.AddRowGroup, value, out param);
                // The add command changes the model, so the wrapper is rebuilt before the new last
                // item can be selected.
                SetInitialValues();
                // The new group is expected at the end of the list.
                _listGroups.SelectedIndex = _listGroups.Items.Count - 1;
                OnSelectedGroupingChanged();
            }
			finally
			{   // Re-enable redrawing
				_listGroups.EndUpdate();
				EndUpdate();
			}
		}

		/// <summary>
		/// GetRowGroupingRealIndex
		/// </summary>
		private int GetRowGroupingRealIndex()
		{
			try
			{
				// Maps the list position to the grouping's index in Matrix.RowGroupings; any
				// failure, such as nothing selected, gives -1.
				DesignRowGrouping currRowGrouping = (_listGroups.DataSource as DesignRowGroupingCollection)[_listGroups.SelectedIndex];
				return Matrix.RowGroupings.IndexOf((GrapeCity.ActiveReports.PageReportModel.RowGrouping)currRowGrouping);
			}
			catch 
			{ return -1; }
		}
		/// <summary>
		/// Removes the selected item from the list.
		/// </summary>
		public void Delete()
		{
			if (!CanDelete)
				return;

			int index = _listGroups.SelectedIndex;

			//change selected index
			if (_selectedGroupIndex == index)
				_selectedGroupIndex = 0;

			BeginUpdate();
			//Suspend ListBox redrawing
			_listGroups.BeginUpdate();
			try
			{
				ICollection param;
				var value = new int[1]{GetRowGroupingRealIndex()};
				Properties.ExecuteCommand(ReportDesignerCommands.DeleteDynamicRowGroup, value, out param);
				SetInitialValues();

				// Keeps the same position after a delete, or moves to the new last item when the
				// deleted one was last. Example: with 3 groups, deleting index 2 selects index 1.
				if (_listGroups.Items.Count > 0 && index >= _listGroups.Items.Count)
					_listGroups.SelectedIndex = _listGroups.Items.Count - 1;
				else
					_listGroups.SelectedIndex = (_listGroups.Items.Count == 0) ? -1 : index;

				OnSelectedGroupingChanged();

				// Keeps the remembered index within the shorter list.
				if (_selectedGroupIndex >= _listGroups.Items.Count)
					_selectedGroupIndex = _listGroups.Items.Count - 1;
			}
			finally
			{   // Re-enable redrawing
				_listGroups.EndUpdate();
				EndUpdate();
			}
		}
		#endregion

		#region Private Properties (2)

		/// <summary>
		/// Returns true if we can move the selected item up one item on
		/// the list.
		/// </summary>
		public bool CanMoveUp
		{
			get
			{
				return _listGroups.SelectedIndex > 0;
			}
		}
	
		/// <summary>
		/// Summary description for RowGroupings.
		/// </summary>
		private DesignRowGroupingCollection RowGroupings
		{
			get { return _groupings; }
		}

		#endregion Properties

		#region ILayoutElement Members

		/// <summary>
		/// OnLayout
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			// Clearing the cache makes DoLayout work out the bounds again from the current client
			// size.
			_cachedSize = Size.Empty;
			DoLayout();
		}

		/// <summary>
		/// DoLayout
		/// </summary>
		private Size DoLayout()
		{
			// Before InitializeComponent finishes, layout passes return the cached size without
			// touching children that do not exist yet.
			if (!_isInitialized)
				return _cachedSize;

			if (_cachedSize == Size.Empty)
			{
                using (new SuspendLayoutTransaction(this, true))
				{
					// Get the gap between the columns and the names and buttons
					int gap = LayoutUtils.GetGap(ControlRendering, _controlGroup, _childPanel);

					// The extra 6 pixels are added below the gap between the toolbar group and the
					// child panel.
					int y = _controlGroup.Bottom + gap + 6;

					// Get the indention level for the column group headings
					int indention = LayoutUtils.GetIndention(ControlRendering, _childPanel);

					// Position the group headings and sub-panel
					_childPanel.SetBounds(indention, y,
						ClientSize.Width - indention, ClientSize.Height - y);
					y = _childPanel.Bottom;

					// Return the desired height
					_cachedSize = new Size(ClientSize.Width, y);
				}
			}
			return _cachedSize;
		}

		/// <summary>
		/// GetDesiredSize
		/// </summary>
		public Size GetDesiredSize(Size constraint)
		{
			// The constraint is ignored; the size comes from the current client width and the
			// child panel's bottom edge.
			return DoLayout();
		}

		#endregion

		/// <summary>
		/// User Context
		/// </summary>
		public override Guid UserContext
		{
			// The help context follows the child wizard's current step.
			get { return _childPanel.WizardGroup.CurrentStep.Page.UserContext; }
		}

	    private void _listGroups_BindingContextChanged(object sender, EventArgs e)
	    {
            if (_listGroups.Items.Count > 0)
			{
                // Set the selected index to what it was before it was cleared.
				if (_selectedGroupIndex < _listGroups.Items.Count)
					_listGroups.SelectedIndex = _selectedGroupIndex;
			}

        }

        #endregion
    }
}
