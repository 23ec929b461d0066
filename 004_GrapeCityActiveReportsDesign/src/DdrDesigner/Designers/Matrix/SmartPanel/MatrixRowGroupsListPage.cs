using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	/// <summary>
	/// Represents a panel to add dynamic row groups.
	/// </summary>
	internal sealed class MatrixRowGroupsListPage : MatrixGroupsPageBase, ILayoutElement, ISortableCollectionWithAddEditor
	{
		private SmartPanelControl _childPanel;
		private bool _isInitialized;
		private CollectionToolbar _collectionToolbar;
		private ListBoxEx _listGroups;
		private AssociatedControlGroup _controlGroup;
		private DesignRowGroupingCollection _groupings;
		private int _selectedGroupIndex = 0;
		/// <summary>
		/// A nesting counter for BeginUpdate and EndUpdate. While it is above zero,
		/// selection-change notifications are recorded in the pending flag instead of being raised.
		/// </summary>
		private int _supressSelectedGroupingChanged = 0;
		private bool _isSelectedGroupingChangePending = false;

		/// <summary>
		/// Initializes a new instance of <see cref="MatrixRowGroupsListPage"/> class.
		/// </summary>
		/// <param name="matrixDesigner">Matrix designer.</param>
		/// <param name="selectedGroupIndex">Index of a group to select by default.</param>
		public MatrixRowGroupsListPage (MatrixDesigner matrixDesigner, int selectedGroupIndex) : base (matrixDesigner, "RowGroups_Panel")
		{
			// This must be set before SetInitialValues binds the list, because the binding-context
			// handler reads it to choose the initial selection.
			_selectedGroupIndex = selectedGroupIndex;
			// Runs before InitializeComponent, so its BindListBox call returns early on a null
			// list box. BindListBox is called again afterwards.
			SetInitialValues ();
			InitializeComponent ();
			BindListBox ();
		}

		/// <summary>
		/// Initializes a new instance of <see cref="MatrixRowGroupsListPage"/> class.
		/// </summary>
		/// <param name="matrixDesigner">Matrix designer.</param>
		public MatrixRowGroupsListPage (MatrixDesigner matrixDesigner) : this (matrixDesigner, 0)
		{ }
		

		private void InitializeComponent ()
		{
			_isInitialized = false;
			_childPanel = new SmartPanelControl (ServiceProvider);
			_listGroups = new ListBoxEx (ServiceProvider,null);
			_collectionToolbar = new CollectionToolbar (this, ServiceProvider);
			// This replaces the panel created a few lines above; only this second instance is
			// configured and added to Controls.
			_childPanel = new SmartPanelControl (ServiceProvider);

			using (new SuspendLayoutTransaction (this, true))
			{
				Controls.Clear ();
				_listGroups.BorderStyle = BorderStyle.None;
				_listGroups.IntegralHeight = false;
				_listGroups.TabIndex = 0;
				_listGroups.SelectedIndexChanged += new EventHandler (OnSelectedIndexChanged);
				_controlGroup = new AssociatedControlGroup (_collectionToolbar, _listGroups, ServiceProvider);
				_controlGroup.BorderStyle = BorderStyle.FixedSingle;
				_childPanel.WizardGroup = MatrixSmartPanelBuilder.BuildRowGroupsSmartPanel (MatrixDesigner, this);
				_childPanel.Style = SmartPanelStyle.DocumentView;
				Controls.Add (_controlGroup);
				Controls.Add (_childPanel);
				// DoLayout does nothing until this is true, so layout passes during construction
				// are ignored.
				_isInitialized = true;
			}
		}

		protected override void Dispose (bool disposing)
		{
			// The wizard group is disposed explicitly here; that is not left to the control tree.
			if (_childPanel.WizardGroup != null)
			{
				_childPanel.WizardGroup.Dispose ();
			}
			base.Dispose (disposing);
		}

		private void OnSelectedIndexChanged (object sender, EventArgs e)
		{
			OnSelectedGroupingChanged ();
		}

		/// <summary>
		/// Resets values.
		/// </summary>
		public void SetInitialValues ()
		{
			// Rebuilds the wrapper over Matrix.RowGroupings and rebinds. Commands that change the
			// model call this to refresh the list.
			_groupings = new DesignRowGroupingCollection (Matrix.RowGroupings, Matrix);
			BindListBox ();
		}

		public void RefreshGroupingName ()
		{
			RowGroupings.NotifyListItemChanged (RowGrouping);
		}

		/// <summary>
		/// A name counts as unique when it occurs at most once. The name being edited is itself in
		/// the collection, so one match is expected.
		/// </summary>
		public bool CheckForUniqueGroupingName (string name)
		{
			int countEqualityName = 0;
			foreach (DesignRowGrouping groupGrouping in RowGroupings)
			{
				if (groupGrouping.Name == name)
					countEqualityName++;
				if (countEqualityName > 1)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Indicates current index.
		/// </summary>
		public int RowGroupingIndex
		{
			get { return _listGroups.SelectedIndex; }
		}

		/// <summary>
		/// Indicates active grouping object.
		/// </summary>
		public DesignRowGrouping RowGrouping
		{
			get
			{
				int index = _listGroups.SelectedIndex;
				// A SelectedIndex equal to Count passes this check and then throws on the indexer.
				if (RowGroupings == null || RowGroupings.Count == 0 || index > RowGroupings.Count)
					return null;
				// With no list selection but a non-empty collection, the first group is treated as
				// selected.
				if (index == -1 && RowGroupings.Count > 0)
					return RowGroupings[0];
				return RowGroupings[index];
			}
		}

		private void BeginUpdate ()
		{
			_supressSelectedGroupingChanged++;
		}

		private void EndUpdate ()
		{
			_supressSelectedGroupingChanged--;
			// Only the outermost EndUpdate raises the deferred notification, and only if one was
			// suppressed meanwhile.
			if (_supressSelectedGroupingChanged == 0)
			{
				if (_isSelectedGroupingChangePending)
					OnSelectedGroupingChanged ();
			}
		}

		protected override void OnSelectedGroupingChanged ()
		{
			if (_supressSelectedGroupingChanged > 0)
			{
				_isSelectedGroupingChangePending = true;
				return;
			}
			
			// ItemChanged fires before SelectedGroupingChanged, so the toolbar refreshes before
			// the sub-pages reload.
			OnItemChanged ();
			base.OnSelectedGroupingChanged ();
			_isSelectedGroupingChangePending = false;
		}

		/// <summary>
		/// Bind ListBox with groupings data.
		/// </summary>
		private void BindListBox ()
		{
			if (_listGroups == null)
				return;

			_listGroups.DisplayMember = "Name";
			_listGroups.ValueMember = "Name";
			_listGroups.DataSource = RowGroupings;

			// It should be done after DataSource has been bounded.
			_listGroups.BindingContextChanged += new EventHandler (_listGroups_BindingContextChanged);
		}

		#region ISortableCollectionWithAddEditor Members

		/// <summary>
		/// Gets a value indicating whether <see cref="Delete"/> can be called.
		/// </summary>
		public bool CanDelete
		{
			// Deleting the last remaining group is not allowed.
			get { return _listGroups.SelectedIndex >= 0 && _listGroups.Items.Count > 1; }
		}

		/// <summary>
		/// Gets collection binded to editor.
		/// </summary>
		/// <returns>A collection.</returns>
		public ICollection GetEntries ()
		{
			return RowGroupings;
		}

		/// <summary>
		/// Occurs when an item changed.
		/// </summary>
		public event EventHandler ItemChanged;

		private void OnItemChanged ()
		{
			if (ItemChanged != null)
				ItemChanged (this, EventArgs.Empty);
		}

		/// <summary>
		/// Gets a value indicating whether <see cref="MoveDown"/> can be called.
		/// </summary>
		public bool CanMoveDown
		{
			get
			{
				int index = _listGroups.SelectedIndex;
				// With no selection the index is -1, so this is true for any non-empty list.
				return (index < _listGroups.Items.Count - 1);
			}
		}

		/// <summary>
		/// Moves the selected entry in the collection up one position.
		/// </summary>
		public void MoveUp ()
		{
			if (!CanMoveUp)
				return;

			int index = _listGroups.SelectedIndex;

			// Both update scopes cover the command, so the intermediate list changes raise one
			// selection notification when EndUpdate runs.
			BeginUpdate ();
			_listGroups.BeginUpdate ();
			try
			{
				RowGroupings.MoveUp (index);
				ICollection col;
				// UpdateMatrix is issued after every reorder so that the matrix layout reflects
				// the new group order.
				Properties.ExecuteCommand (ExplorerCommands.UpdateMatrix, new int[] { 0 }, out col);
				OnSelectedGroupingChanged ();
			}
			finally
			{
				_listGroups.EndUpdate ();
				EndUpdate ();
			}
		}

		/// <summary>
		/// Moves the selected entry in the collection down one position.
		/// </summary>
		public void MoveDown ()
		{
			if (!CanMoveDown)
				return;

			int index = _listGroups.SelectedIndex;

			BeginUpdate ();
			_listGroups.BeginUpdate ();
			try
			{
				RowGroupings.MoveDown (index);
				ICollection col;
				Properties.ExecuteCommand (ExplorerCommands.UpdateMatrix, new int[] { 0 }, out col);
				OnSelectedGroupingChanged ();
			}
			finally
			{
				_listGroups.EndUpdate ();
				EndUpdate ();
			}
		}

		/// <summary>
		/// Creates a instance of the collection's item type and adds the instance to the collection.
		/// </summary>
		public void AddItem ()
		{
			// Resets the child wizard to its first step before the new group is shown.
			_childPanel.WizardGroup.CurrentStepIndex = 0;
			BeginUpdate ();
			_listGroups.BeginUpdate ();
			try
			{

				ICollection col;
				Properties.ExecuteCommand (ExplorerCommands.AddRowGroup, new int[] { 0 }, out col);
				// The command adds to the model, so the wrapper is rebuilt before the new last
				// item is selected.
				SetInitialValues ();
				// select that item.
				(_listGroups).SelectedIndex = _listGroups.Items.Count - 1;
				OnSelectedGroupingChanged ();
			}
			finally
			{
				_listGroups.EndUpdate ();
				EndUpdate ();
			}
		}

		private int GetRowGroupingRealIndex ()
		{
			try
			{
				// Maps the list position to the group's index in Matrix.RowGroupings. On any
				// failure, such as no selection or a different data source, it returns -1.
				var dgd = (_listGroups.DataSource as DesignRowGroupingCollection)[_listGroups.SelectedIndex];
				return Matrix.RowGroupings.IndexOf (dgd);
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// Removes the selected entry from the collection.
		/// </summary>
		public void Delete ()
		{
			if (!CanDelete)
				return;

			int index = _listGroups.SelectedIndex;
			// If the remembered default group is the one being deleted, the default falls back to
			// the first group.
			if (_selectedGroupIndex == index)
				_selectedGroupIndex = 0;
			BeginUpdate ();
			_listGroups.BeginUpdate ();
			try
			{
				ICollection col;
				Properties.ExecuteCommand (ExplorerCommands.DeleteDynamicRowGroup, new int[] { GetRowGroupingRealIndex () }, out col);
				SetInitialValues ();
				// After the deletion the same position is kept, clamped to the new last item. For
				// example, deleting index 2 of 3 selects index 1.
				if (_listGroups.Items.Count > 0 && index >= _listGroups.Items.Count)
					(_listGroups).SelectedIndex = _listGroups.Items.Count - 1;
				else
					(_listGroups).SelectedIndex = (_listGroups.Items.Count == 0) ? -1 : index;

				OnSelectedGroupingChanged ();
				// Keeps the remembered default within range. For an empty list this becomes -1.
				if (_selectedGroupIndex >= _listGroups.Items.Count)
					_selectedGroupIndex = _listGroups.Items.Count - 1;
			}
			finally
			{
				_listGroups.EndUpdate ();
				EndUpdate ();
			}
		}

		/// <summary>
		/// Gets a value indicating whether <see cref="MoveUp"/> can be called.
		/// </summary>
		public bool CanMoveUp
		{
			get { return (_listGroups.SelectedIndex > 0); }
		}

		#endregion

		#region Private and Protected Properties

		private DesignRowGroupingCollection RowGroupings
		{
			get { return _groupings; }
		}

		#endregion

		#region Event handlers

		protected override void OnLayout (LayoutEventArgs levent)
		{
			base.OnLayout (levent);
			// Any layout pass invalidates the cached size, so DoLayout recomputes the bounds.
			_cachedSize = Size.Empty;
			DoLayout ();
		}

		private Size _cachedSize = Size.Empty;

		private Size DoLayout ()
		{
			if (_isInitialized)
			{
				if (_cachedSize == Size.Empty)
				{
					using (new SuspendLayoutTransaction (this, true))
					{
						int gap = GrapeCity.ActiveReports.Design.Controls.LayoutUtils.GetGap (ControlRendering, _controlGroup, _childPanel);
						// The child panel sits 6 pixels beyond the rendering gap below the toolbar
						// and list group, and fills the remaining client height.
						int top = _controlGroup.Bottom + gap + 6;
						int xIndent = GrapeCity.ActiveReports.Design.Controls.LayoutUtils.GetIndention (ControlRendering, _childPanel);
						_childPanel.SetBounds (xIndent, top, ClientSize.Width - xIndent, ClientSize.Height - top);
						top = _childPanel.Bottom;
						_cachedSize = new Size (ClientSize.Width, top);
					}
				}
			}
			return _cachedSize;
		}
		#endregion

		#region Public members

		#region ILayoutElement Members

		/// <summary>
		/// Gets the desired size of the control, in pixels, when last it was laid out using the specified available size.
		/// </summary>
		/// <param name="availableSize">The available space that a child element can allocate.</param>
		/// <returns>The desired size of the control.</returns>
		public Size GetDesiredSize (Size availableSize)
		{
			return DoLayout ();
		}

		#endregion

		/// <summary>
		/// Returns the Help contect ID when designer needs define help.
		/// </summary>
		public override Guid UserContext
		{
			// This throws if the wizard has no current step.
			get { return _childPanel.WizardGroup.CurrentStep.Page.UserContext; }
		}

		#endregion

		#region Event Handlers
		private void _listGroups_BindingContextChanged (object sender, EventArgs e)
		{
			if (_listGroups.Items.Count > 0)
			{
				// The constructor's default index is applied only when it is within range.
				// Otherwise the list keeps its own selection.
				if (_selectedGroupIndex < _listGroups.Items.Count)
					_listGroups.SelectedIndex = _selectedGroupIndex;
			}
		}
		#endregion
	}

}
