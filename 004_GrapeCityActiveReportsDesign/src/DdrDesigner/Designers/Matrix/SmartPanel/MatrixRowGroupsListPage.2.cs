/*
 * Smart-panel page listing a matrix's row groupings, with add, delete and reorder support for the
 * sortable collection editor. Each edit runs a report command against the matrix. The page then
 * rebuilds its wrapper collection from Matrix.RowGroupings and rebinds the list box. Edits are
 * wrapped in BeginUpdate/EndUpdate, so the selection-changed notification fires once, after the
 * list is consistent. Layout places the child panel below the control group and caches the
 * resulting size until the next layout pass.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Commanding;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.DesignHelper;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DesignerModels;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	internal sealed partial class MatrixRowGroupsListPage : MatrixGroupsPageBase, ILayoutElement, ISortableCollectionWithAddEditor 
	{
		#region Construction
		
		/// <summary>
		/// The suppression counter and pending flag are set before SetInitialValues, which may bind
		/// and select. BindListBox runs again after InitializeComponent, because the first call
		/// returns early while the list box is still null.
		/// </summary>
		public MatrixRowGroupsListPage(MatrixDesigner designer, int selectedGroupIndex) : base(designer, "RowGroups_Panel")
		{
			_cachedSize = System.Drawing.Size.Empty;
			_selectedGroupIndex = selectedGroupIndex;
			_supressSelectedGroupingChanged = 0;
			_isSelectedGroupingChangePending = false;
			SetInitialValues();
			InitializeComponent();
			BindListBox();
		}

		public MatrixRowGroupsListPage(MatrixDesigner designer) : this(designer, 0)
		{
		}
		#endregion

		#region Cleanup

		/// <summary>
		/// The child panel's wizard group is disposed explicitly before the base disposal runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_childPanel.WizardGroup != null)
				_childPanel.WizardGroup.Dispose(); 
			base.Dispose(disposing);
		}

		#endregion
		#region Events

		/// <summary>
		/// Selection changes in the list box go through the override below, so they are deferred
		/// inside update blocks.
		/// </summary>
		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			OnSelectedGroupingChanged();
		}
		#endregion
		#region Methods

		/// <summary>
		/// Rebuilds the wrapper over Matrix.RowGroupings and rebinds the list; add and delete call
		/// this after their command so the list reflects the model.
		/// </summary>
		public void SetInitialValues()
		{
			_groupings = new DesignRowGroupingCollection(Matrix.RowGroupings, Matrix);
			BindListBox();
		}

		public void RefreshGroupingName()
		{
			RowGroupings.NotifyListItemChanged(RowGrouping);
		}

		/// <summary>
		/// Fails only on a second match. For example, with names A, B, A and a check of "A", the
		/// count reaches 2 at the third item and the method returns false. A name held by one
		/// grouping alone, such as the one just renamed, passes.
		/// </summary>
		public bool CheckForUniqueGroupingName(string name)
		{
			int count = 0;
			foreach (DesignRowGrouping rowGrouping in RowGroupings)
			{
				if (rowGrouping.Name == name)
					count = count + 1;
				if (count > 1)
					return false;
			}
			return true;
		}
		#endregion

		#region Properties
		
		public int RowGroupingIndex
		{
			get { return _listGroups.SelectedIndex; }
		}

		/// <summary>
		/// Maps the list selection to a grouping. With 3 groupings, index -1 falls back to item 0,
		/// index 3 gives null, and an empty or null collection gives null.
		/// </summary>
		public DesignRowGrouping RowGrouping
		{
			get
			{
				int selectedIndex = _listGroups.SelectedIndex;

				// An index equal to Count or above is out of range for the indexer below.
				if ((RowGroupings == null) || (RowGroupings.Count == 0)  || selectedIndex >= RowGroupings.Count )
					return null;
				if (selectedIndex == -1 && RowGroupings.Count > 0)
					return RowGroupings[0];

				return RowGroupings[selectedIndex]; 
			}
		}
		#endregion

		#region SupressEvents

		/// <summary>
		/// Update blocks nest: the counter must return to zero before any deferred notification is
		/// raised.
		/// </summary>
		private void BeginUpdate()
		{
			_supressSelectedGroupingChanged ++;
		}

		/// <summary>
		/// Fires at most one deferred notification, and only when the outermost block closes and a
		/// change was recorded inside it.
		/// </summary>
		private void EndUpdate()
		{
			_supressSelectedGroupingChanged --;
			if (_supressSelectedGroupingChanged == 0)
			{
				if (_isSelectedGroupingChangePending )
					OnSelectedGroupingChanged();
			}
		}

		#endregion

		#region Overrides
		/// <summary>
		/// ItemChanged is raised before the base event, so collection watchers update before child
		/// pages rebind. The pending flag is cleared only after both have run.
		/// </summary>
		protected override void OnSelectedGroupingChanged()
		{
			// Do not raise the event if
			if (_supressSelectedGroupingChanged >  0)
			{
				// We are in BeginUpdate/EndUpdate block.
				_isSelectedGroupingChangePending = true;
				return;
			}
		
			// Issue a notification that the Item changed
			OnItemChanged();

			// Fire the SelectedGroupingChanged Event
			base.OnSelectedGroupingChanged();

			// Event has been raised. 
			_isSelectedGroupingChangePending = false;

		}
		#endregion
		#region Helpers

		/// <summary>
		/// Both display and value are the grouping Name. A handler is attached here so the initial
		/// selection is applied once a binding context exists.
		/// </summary>
		private void BindListBox()
		{			
			if (_listGroups == null)
				return;

			// Setup the DataBinding
			_listGroups.DisplayMember = "Name";
			_listGroups.ValueMember   = "Name";			
			_listGroups.DataSource    = RowGroupings;
			_listGroups.BindingContextChanged += new EventHandler(_listGroups_BindingContextChanged);
		}

		#endregion

		#region ISortableCollectionEditor Members

		/// <summary>
		/// Requires at least two entries, so the last remaining row group cannot be deleted.
		/// </summary>
		public bool CanDelete
		{
			get { return _listGroups.SelectedIndex  >=0 && _listGroups.Items.Count > 1; }
		}

		public ICollection GetEntries()
		{
			return RowGroupings;
		}

		#endregion

		#region ICollectionChangedWatcher Members

		public event EventHandler ItemChanged;
		
		private void OnItemChanged()
		{
			if (ItemChanged != null)
				ItemChanged(this, EventArgs.Empty);
		}

		#endregion

		#region ISortableCollectionEditor Members

		/// <summary>
		/// Compares the selection with the last index: it is false only when the last item, or a
		/// later index, is selected.
		/// </summary>
		public bool CanMoveDown
		{
			get { return _listGroups.SelectedIndex < (_listGroups.Items.Count - 1); }
		}

		/// <summary>
		/// The notification raised inside the block is only recorded. It fires from EndUpdate,
		/// after the list box has finished its own update.
		/// </summary>
		public void MoveUp()
		{
			if (!this.CanMoveUp)
				return;
			int index = _listGroups.SelectedIndex;
			BeginUpdate();
			_listGroups.BeginUpdate();
			try
			{
				RowGroupings.MoveUp(index);
				ICollection colIDs;
				Properties.ExecuteCommand(ReportCommands.UpdateMatrix, new int[1], out colIDs);
				OnSelectedGroupingChanged();
			}
			finally
			{
				_listGroups.EndUpdate();
				EndUpdate();
			}
		}

		public void MoveDown()
		{
			if (!this.CanMoveDown)
				return;
			int index = _listGroups.SelectedIndex;
			BeginUpdate();
			_listGroups.BeginUpdate();
			try
			{
				RowGroupings.MoveDown(index);
				ICollection colIDs;
				Properties.ExecuteCommand(ReportCommands.UpdateMatrix, new int[1], out colIDs);
				OnSelectedGroupingChanged();
			}
			finally
			{
				_listGroups.EndUpdate();
				EndUpdate();
			}
		}

		/// <summary>
		/// Resets the wizard to its first step, runs the add command and rebuilds the list. It then
		/// selects the last entry and announces that selection once the blocks close.
		/// </summary>
		public void AddItem()
		{
			_childPanel.WizardGroup.CurrentStepIndex = 0;
			BeginUpdate();
			_listGroups.BeginUpdate();
			try
			{
				ICollection clnIDs;
				Properties.ExecuteCommand(ReportCommands.AddRowGroup, new int[1], out clnIDs);
				SetInitialValues();
				_listGroups.SelectedIndex = _listGroups.Items.Count - 1;
				OnSelectedGroupingChanged();
			}
			finally
			{
				_listGroups.EndUpdate();
				EndUpdate();
			}
		}

		/// <summary>
		/// Converts the list position into the grouping's index in Matrix.RowGroupings through
		/// IndexOf. Any exception, such as an index of -1, yields -1.
		/// </summary>
		private int GetRowGroupingRealIndex()
		{
			try
			{
				var x = (this._listGroups.DataSource as DesignRowGroupingCollection)[_listGroups.SelectedIndex];
				return this.Matrix.RowGroupings.IndexOf(x);
			}
			catch
			{
				return -1;
			}
		}
		/// <summary>
		/// After the delete, the selection is clamped. For example, deleting index 2 of 3 leaves 2
		/// items, so index 1 is selected. The initial index falls back to 0 when its group is
		/// deleted, and is kept within the new count.
		/// </summary>
		public void Delete()
		{
			if (!this.CanDelete)
				return;
			int selectedIndex = _listGroups.SelectedIndex;
			if (this._selectedGroupIndex == selectedIndex)
				_selectedGroupIndex = 0;
			BeginUpdate();
			_listGroups.BeginUpdate();
			try
			{
				ICollection colIDs;
				Properties.ExecuteCommand(ReportCommands.DeleteDynamicRowGroup,new int[]{GetRowGroupingRealIndex()} , out colIDs);
				SetInitialValues();
				if (_listGroups.Items.Count > 0 && selectedIndex >= _listGroups.Items.Count)
					_listGroups.SelectedIndex = _listGroups.Items.Count - 1;
				else
					_listGroups.SelectedIndex = (_listGroups.Items.Count == 0) ? -1 : selectedIndex;
				OnSelectedGroupingChanged();
				if (this._selectedGroupIndex >= _listGroups.Items.Count)
					_selectedGroupIndex = _listGroups.Items.Count - 1;
			}
			finally
			{
				_listGroups.EndUpdate();
				EndUpdate();
			}
		}

		public bool CanMoveUp
		{
			get { return _listGroups.SelectedIndex>0; }
		}

		#endregion

		#region Properties
		private DesignRowGroupingCollection RowGroupings 
		{
			get { return _groupings; }
		}

		#endregion

		#region ILayoutElement
		/// <summary>
		/// Any layout pass invalidates the cached size, so DoLayout always measures afresh here.
		/// </summary>
		protected override void OnLayout(System.Windows.Forms.LayoutEventArgs levent)
		{
			base.OnLayout (levent);
			_cachedSize = System.Drawing.Size.Empty;
			DoLayout();
		}
		/// <summary>
		/// Places the child panel the control-group gap plus 6 below the control group, indented,
		/// filling the rest of the client area. The reported height is the child panel's bottom.
		/// Before initialization it returns whatever is cached, which starts as Size.Empty.
		/// </summary>
		private Size DoLayout()
		{
			if (_isInitialized ) 
			{
				if (_cachedSize == System.Drawing.Size.Empty)
				{
					using (SuspendLayoutTransaction transaction = new SuspendLayoutTransaction(this, true))
					{
						int gap = LayoutUtils.GetGap(ControlRendering, _controlGroup, _childPanel);
						int top = _controlGroup.Bottom + gap+6;
						int indention = LayoutUtils.GetIndention(ControlRendering, _childPanel);

						// Align the _childPanel
						_childPanel.SetBounds(indention, top, ClientSize.Width - indention, ClientSize.Height - top);
						top = _childPanel.Bottom;

						_cachedSize = new System.Drawing.Size(this.ClientSize.Width, top);
					}
				}
			}
			return _cachedSize ; 
		}

		/// <summary>
		/// The proposed size is ignored; the result is always the cached layout size.
		/// </summary>
		public Size GetDesiredSize(Size proposedSize)
		{
			return DoLayout();
		}
		#endregion

		#region ISupportUserContext Members
		/// <summary>
		/// Delegates to the page of the wizard's current step, so the context follows the child
		/// panel step that is showing.
		/// </summary>
		public override Guid UserContext
		{
			get
			{ 
				return _childPanel.WizardGroup.CurrentStep.Page.UserContext; 
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Applies the constructor's initial index once items exist, but only if it is in range;
		/// otherwise the list's default selection stays.
		/// </summary>
		private void _listGroups_BindingContextChanged(object sender, EventArgs e)
		{
			if (_listGroups.Items.Count > 0)
			{
				if (this._selectedGroupIndex < _listGroups.Items.Count)
					_listGroups.SelectedIndex = this._selectedGroupIndex;
			}
		}
		#endregion
	}
}
