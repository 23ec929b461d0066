/*
 * Smart-panel page that lists the matrix's column groupings in a list box bound to a
 * DesignColumnGroupingCollection built from the matrix's ColumnGroupings. Add, delete and move
 * operations run report commands through Properties, rebuild or reorder the collection and then
 * repair the list selection. Each operation sits inside a BeginUpdate/EndUpdate pair. While the
 * pair's counter is nonzero, selection-change notifications are only marked as pending, and a
 * pending notification fires once when the counter returns to zero. Layout places the child panel
 * below the control group and caches the resulting size until the next OnLayout.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel;
using GrapeCity.ActiveReports.Design.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	internal sealed partial class MatrixColumnGroupsListPage : global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel.MatrixGroupsPageBase, ISortableCollectionWithAddEditor, ISortableCollectionEditor, INonSortableCollectionEditor, ICollectionWithAddEditor
	{
		/// <summary>
		/// The requested index is not applied here; the BindingContextChanged handler applies it
		/// once the list has items. SetInitialValues runs before InitializeComponent, so its
		/// BindListBox call returns early while _listGroups is null, and the BindListBox call after
		/// InitializeComponent does the binding.
		/// </summary>
		public MatrixColumnGroupsListPage(global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.MatrixDesigner designer, int selectedGroupIndex) : base(designer, "ColumnGroups_Panel")
		{
			_cachedSize = Size.Empty;
			_selectedGroupIndex = selectedGroupIndex;
			_supressSelectedGroupingChanged = 0;
			_isSelectedGroupingChangePending = false;
			SetInitialValues();
			InitializeComponent();
			BindListBox();
		}
		public MatrixColumnGroupsListPage(global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.MatrixDesigner designer) : this(designer, 0)
		{
		}
		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			OnSelectedGroupingChanged();
		}
		/// <summary>
		/// Rebuilds the wrapper collection from the matrix's current groupings and rebinds the
		/// list. Add and Delete call this because they change the set of groupings.
		/// </summary>
		public void SetInitialValues()
		{
			_groupings = new global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel.DesignColumnGroupingCollection(base.Matrix.ColumnGroupings, base.Matrix);
			BindListBox();
		}
		public void RefreshGroupingName()
		{
			_groupings.NotifyListItemChanged(ColumnGrouping);
		}
		/// <summary>
		/// A name counts as unique unless it matches at least two groupings, so a grouping's own
		/// name passes. Names A, B with "A" give true; names A, B, A with "A" give false when the
		/// loop reaches the second A.
		/// </summary>
		public bool CheckForUniqueGroupingName(string name)
		{
			int count = 0;
			foreach (object item in _groupings)
			{
				if (((global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel.DesignColumnGrouping)item).Name == name)
				{
					count++;
				}
				if (count > 1)
				{
					return false;
				}
			}
			return true;
		}
		public int ColumnGroupingIndex
		{
			get
			{
				return _listGroups.SelectedIndex;
			}
		}
		/// <summary>
		/// Returns null when the collection is null or empty. A SelectedIndex of -1 (no selection)
		/// falls back to the first grouping.
		/// </summary>
		public global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel.DesignColumnGrouping ColumnGrouping
		{
			get
			{
				int index = _listGroups.SelectedIndex;
				if (ColumnGroupings == null || ColumnGroupings.Count == 0 || index > ColumnGroupings.Count)
				{
					return null;
				}
				if (index == -1 && ColumnGroupings.Count > 0)
				{
					return ColumnGroupings[0];
				}
				return ColumnGroupings[index];
			}
		}
		private void BeginUpdate()
		{
			_supressSelectedGroupingChanged++;
		}
		/// <summary>
		/// The pending notification fires only when the outermost pair closes. MoveUp takes the
		/// counter to 1, its OnSelectedGroupingChanged call marks the notification pending, and
		/// EndUpdate takes the counter back to 0 and fires it once.
		/// </summary>
		private void EndUpdate()
		{
			_supressSelectedGroupingChanged--;
			if (_supressSelectedGroupingChanged == 0)
			{
				if (_isSelectedGroupingChangePending)
				{
					OnSelectedGroupingChanged();
				}
			}
		}
		/// <summary>
		/// When not suppressed, raises ItemChanged before the base handler and then clears the
		/// pending flag.
		/// </summary>
		protected override void OnSelectedGroupingChanged()
		{
			if (_supressSelectedGroupingChanged > 0)
			{
				_isSelectedGroupingChangePending = true;
				return;
			}
			OnItemChanged();
			base.OnSelectedGroupingChanged();
			_isSelectedGroupingChangePending = false;
		}
		/// <summary>
		/// The child panel's wizard group is disposed explicitly before base disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_childPanel.WizardGroup != null)
			{
				_childPanel.WizardGroup.Dispose();
			}
			base.Dispose(disposing);
		}
		private void BindListBox()
		{
			if (null == _listGroups)
			{
				return;
			}
			_listGroups.DisplayMember = "Name";
			_listGroups.ValueMember = "Name";
			_listGroups.DataSource = ColumnGroupings;
			_listGroups.BindingContextChanged += _listGroups_BindingContextChanged;
		}
		/// <summary>
		/// Requires a selection and at least two groupings, so the last remaining grouping cannot
		/// be deleted.
		/// </summary>
		public bool CanDelete
		{
			get
			{
				return _listGroups.SelectedIndex >= 0 && _listGroups.Items.Count > 1;
			}
		}
		public ICollection GetEntries()
		{
			return ColumnGroupings;
		}
		public event System.EventHandler ItemChanged;
		private void OnItemChanged()
		{
			this.ItemChanged?.Invoke(this, EventArgs.Empty);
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
		public void MoveUp()
		{
			if (!CanMoveUp)
			{
				return;
			}
			ICollection result = null;
			int selectedIndex = _listGroups.SelectedIndex;
			BeginUpdate();
			_listGroups.BeginUpdate();
			try
			{
				ColumnGroupings.MoveUp(selectedIndex);
				// UpdateMatrix is passed a one-element array holding 0.
				base.Properties.ExecuteCommand(global::GrapeCity.ActiveReports.Design.Win.Internal.ReportCommands.UpdateMatrix, new int[1], out result);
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
			if (!CanMoveDown)
			{
				return;
			}
			ICollection result = null;
			int selectedIndex = _listGroups.SelectedIndex;
			BeginUpdate();
			_listGroups.BeginUpdate();
			try
			{
				ColumnGroupings.MoveDown(selectedIndex);
				base.Properties.ExecuteCommand(global::GrapeCity.ActiveReports.Design.Win.Internal.ReportCommands.UpdateMatrix, new int[1], out result);
				OnSelectedGroupingChanged();
			}
			finally
			{
				_listGroups.EndUpdate();
				EndUpdate();
			}
		}
		public void AddItem()
		{
			// Resets the wizard to its first step, runs AddColumnGroup, rebuilds the collection
			// and selects the last list entry.
			_childPanel.WizardGroup.CurrentStepIndex = 0;
			ICollection result = null;
			BeginUpdate();
			_listGroups.BeginUpdate();
			try
			{
				base.Properties.ExecuteCommand(global::GrapeCity.ActiveReports.Design.Win.Internal.ReportCommands.AddColumnGroup, new int[1], out result);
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
		public void Delete()
		{
			if (!CanDelete)
			{
				return;
			}
			ICollection result = null;
			int selectedIndex = _listGroups.SelectedIndex;
			BeginUpdate();
			_listGroups.BeginUpdate();
			try
			{
				base.Properties.ExecuteCommand(global::GrapeCity.ActiveReports.Design.Win.Internal.ReportCommands.DeleteDynamicColumnGroup, new int[]
				{
					selectedIndex
				}, out result);
				SetInitialValues();
				// Keeps the same index if it is still valid, otherwise clamps it to the last
				// entry, and uses -1 when the list is empty. Deleting index 2 of 3 leaves 2
				// entries, so 2 >= 2 selects index 1; deleting index 0 selects the entry that was
				// second.
				if (_listGroups.Items.Count > 0 && selectedIndex >= _listGroups.Items.Count)
				{
					_listGroups.SelectedIndex = _listGroups.Items.Count - 1;
				}
				else
				{
					_listGroups.SelectedIndex = ((_listGroups.Items.Count == 0) ? -1 : selectedIndex);
				}
				OnSelectedGroupingChanged();
			}
			finally
			{
				_listGroups.EndUpdate();
				EndUpdate();
			}
		}
		public global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel.DesignColumnGroupingCollection ColumnGroupings
		{
			get
			{
				return _groupings;
			}
		}
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			_cachedSize = Size.Empty;
			DoLayout();
		}
		/// <summary>
		/// Computes the layout only after initialization and only when no size is cached; otherwise
		/// it returns the cached size, which starts as Size.Empty. The child panel's top is the
		/// control group's bottom plus the gap plus 6, so a bottom of 40 and a gap of 4 give 50.
		/// The panel is indented and fills the rest of the client area, and the cached size is the
		/// client width by the panel's bottom.
		/// </summary>
		private Size DoLayout()
		{
			if (_isInitialized)
			{
				if (_cachedSize == Size.Empty)
				{
					using (new global::GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this, true))
					{
						int gap = global::GrapeCity.ActiveReports.Design.Controls.LayoutUtils.GetGap(ControlRendering, _controlGroup, _childPanel);
						int num = _controlGroup.Bottom + gap + 6;
						int indention = global::GrapeCity.ActiveReports.Design.Controls.LayoutUtils.GetIndention(ControlRendering, _childPanel);
						_childPanel.SetBounds(indention, num, base.ClientSize.Width - indention, base.ClientSize.Height - num);
						num = _childPanel.Bottom;
						_cachedSize = new Size(base.ClientSize.Width, num);
					}
				}
			}
			return _cachedSize;
		}
		/// <summary>
		/// proposedSize is ignored; the size comes from DoLayout.
		/// </summary>
		public Size GetDesiredSize(Size proposedSize)
		{
			return DoLayout();
		}
		/// <summary>
		/// Taken from the page of the child panel's current wizard step.
		/// </summary>
		public override Guid UserContext
		{
			get
			{
				return _childPanel.WizardGroup.CurrentStep.Page.UserContext;
			}
		}
		/// <summary>
		/// Applies the index given to the constructor whenever the binding context changes and the
		/// list has entries.
		/// </summary>
		private void _listGroups_BindingContextChanged(object sender, EventArgs e)
		{
			if (0 < _listGroups.Items.Count)
			{
				_listGroups.SelectedIndex = _selectedGroupIndex;
			}
		}
	}
}
