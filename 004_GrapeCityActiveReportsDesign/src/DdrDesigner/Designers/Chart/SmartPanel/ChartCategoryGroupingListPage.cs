/*
 * Shows the chart's category groupings in a list box bound to the collection read from the
 * designer's "CategoryGroupings" shadow property, and lets the user add, delete and reorder them
 * while a child panel edits the selected one. Each edit runs in a counted update scope:
 * BeginUpdate raises a counter, OnSelectedGroupingChanged only marks a change as pending while the
 * counter is above zero, and EndUpdate replays that pending change once the counter returns to
 * zero. Layout places the child panel below the control group and caches the resulting size until
 * the next layout pass.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Utility;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	/// <summary>
	/// Page that lists the category groupings of a chart.
	/// </summary>
	internal class ChartCategoryGroupingListPage : ChartGroupingPageBase,
		ILayoutElement,
		ISortableCollectionWithAddEditor
	{
		public ChartCategoryGroupingListPage(ChartDesigner chartDesigner)
			: base(chartDesigner, "CategoryGroups_Panel")
		{
			_cachedSize = Size.Empty;
			_supressSelectedGroupingChanged = 0;
			_isSelectedGroupingChangePending = false;
			// SetInitialValues already calls BindListBox, but that call returns early while
			// _listGroupings is null, so the call after InitializeComponent is the one that binds
			// the list once the controls exist.
			SetInitialValues();
			InitializeComponent();
			BindListBox();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_childPanel.WizardGroup != null)
			{
				_childPanel.WizardGroup.Dispose();
			}
			base.Dispose(disposing);
		}

		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			OnSelectedGroupingChanged();
		}

		public void SetInitialValues()
		{
			// If the shadow value is not a DesignCategoryGroupings, the previously held collection
			// is kept and only rebound.
			DesignCategoryGroupings groupings = ChartDesigner.ShadowProperties["CategoryGroupings"].GetValue(ChartDesigner) as DesignCategoryGroupings;
			if (groupings != null)
			{
				_groupings = groupings;
			}

			BindListBox();
		}

		public void UpdateChart(GrapeCity.ActiveReports.PageReportModel.Grouping mask)
		{
			// Uses the list selection as the index into the chart's own collection, so list order
			// and chart order must match and an item must be selected.
			Chart.CategoryGroupings[_listGroupings.SelectedIndex].DynamicCategories.Grouping = mask;
		}

		public bool CheckForUniqueGroupingName(string name)
		{
			// The name counts as unique while it occurs at most once, because the grouping being
			// edited already carries it. For names A, B, A and "A", the count reaches 2 at the
			// third item and the method returns false.
			int count = 0;
			foreach (DesignCategoryGrouping c in _groupings)
			{
				if (c.Name == name)
					++count;
				if (count > 1)
					return false;
			}
			return true;
		}

		public void RefreshGroupingName()
		{
			// Makes the bound list box redisplay the selected grouping after its name is edited.
			_groupings.NotifyListItemChanged(CategoryGrouping);
		}

		public DesignCategoryGrouping CategoryGrouping
		{
			get
			{
				var selectedIndex = _listGroupings.SelectedIndex;
				// Example with 3 groupings: selectedIndex -1 falls back to element 0, and
				// selectedIndex 3 yields null.
				if (CategoryGroupings == null || CategoryGroupings.Count == 0 || selectedIndex >= CategoryGroupings.Count)
				{
					return null;
				}

				if (selectedIndex == -1 && CategoryGroupings.Count > 0)
				{
					return CategoryGroupings[0];
				}
				return CategoryGroupings[selectedIndex];
			}
		}

		public override void ValidatePage(CancelEventArgs e)
		{
			if (_childPanel.WizardGroup != null)
			{
				_childPanel.Validate(e);
			}
		}

		#region Update Support

		private void BeginUpdate()
		{
			// Calls may nest; each BeginUpdate is paired with an EndUpdate in a finally block, so
			// the counter returns to zero even if an edit throws.
			++_supressSelectedGroupingChanged;
		}

		private void EndUpdate()
		{
			--_supressSelectedGroupingChanged;
			if (_supressSelectedGroupingChanged == 0)
			{
				if (_isSelectedGroupingChangePending)
				{
					OnSelectedGroupingChanged();
				}
			}
		}

		protected override void OnSelectedGroupingChanged()
		{
			// The enabled state is refreshed even while notifications are suppressed.
			SetChildPanelEnabledState();
			if (_supressSelectedGroupingChanged > 0)
			{
				_isSelectedGroupingChangePending = true;
				return;
			}

			OnItemChanged();

			base.OnSelectedGroupingChanged();
			// The pending flag is cleared only after the base notification has run.
			_isSelectedGroupingChangePending = false;
		}

		#endregion

		private void BindListBox()
		{
			if (null == _listGroupings)
			{
				return;
			}
			// Clearing DataSource first lets the member names be reset and forces the list to
			// rebind to the current collection.
			_listGroupings.DataSource = null;
			_listGroupings.DisplayMember = "Name";
			_listGroupings.ValueMember = "Name";
			_listGroupings.DataSource = CategoryGroupings;

			// When the binding context changes, the first grouping is selected.
			this._listGroupings.BindingContextChanged += new EventHandler(_listGroupings_BindingContextChanged);
			SetChildPanelEnabledState();
		}

		private void _listGroupings_BindingContextChanged(object sender, EventArgs e)
		{
			if (null != _listGroupings)
			{
				if (null != _listGroupings.Items)
				{
					if (_listGroupings.Items.Count > 0)
					{
						_listGroupings.SelectedIndex = 0;
					}
				}
			}
		}

		private void SetChildPanelEnabledState()
		{
			// The editing panel is disabled when there is no grouping to edit.
			_childPanel.Enabled = CategoryGroupings.Count > 0;
		}

		#region ICollectionEditorControl Implementation

		public bool CanDelete
		{
			get { return _listGroupings.SelectedIndex >= 0; }
		}

		public System.Collections.ICollection GetEntries()
		{
			return CategoryGroupings;
		}

		public event EventHandler ItemChanged;

		private void OnItemChanged()
		{
			ItemChanged?.Invoke(this, EventArgs.Empty);
		}

		public bool CanMoveDown
		{
			get
			{
				// Returns true unless the last item is selected.
				return (_listGroupings.SelectedIndex < (_listGroupings.Items.Count - 1));
			}
		}

		public void MoveUp()
		{
			if (!CanMoveUp)
				return;
			int ndx = _listGroupings.SelectedIndex;
			BeginUpdate();
			_listGroupings.BeginUpdate();
			try
			{
				// The index is decremented inside the argument, so with selection 2 the item moves
				// from 2 to 1, and the selection follows it.
				CategoryGroupings.Move(ndx, --ndx);
				_listGroupings.SelectedIndex = _listGroupings.SelectedIndex - 1;
				// Because this runs inside the update scope, it only marks the change as pending;
				// the closing EndUpdate raises it once.
				OnSelectedGroupingChanged();
			}
			finally
			{
				_listGroupings.EndUpdate();
				EndUpdate();
			}
		}

		public void MoveDown()
		{
			if (!CanMoveDown)
				return;
			int ndx = _listGroupings.SelectedIndex;
			BeginUpdate();
			_listGroupings.BeginUpdate();
			try
			{
				CategoryGroupings.Move(ndx, ++ndx);
				_listGroupings.SelectedIndex = _listGroupings.SelectedIndex + 1;
				OnSelectedGroupingChanged();
			}
			finally
			{
				_listGroupings.EndUpdate();
				EndUpdate();
			}
		}

		public void AddItem()
		{
			// A new grouping starts the child wizard at its first step.
			_childPanel.WizardGroup.CurrentStepIndex = 0;
			BeginUpdate();
			_listGroupings.BeginUpdate();
			try
			{
				((IBindingList)CategoryGroupings).AddNew();
				_listGroupings.SelectedIndex = _listGroupings.Items.Count - 1;
				OnSelectedGroupingChanged();
				// A blank name is replaced with a generated one from the designer.
				if (CategoryGrouping != null && CategoryGrouping.Name.Length == 0)
				{
					CategoryGrouping.Name = ChartDesigner.GetNewCategoriesGroupingName();
				}
			}
			finally
			{
				_listGroupings.EndUpdate();
				EndUpdate();
			}
		}

		public void Delete()
		{
			if (!CanDelete)
				return;
			int ndx = _listGroupings.SelectedIndex;
			BeginUpdate();
			_listGroupings.BeginUpdate();
			try
			{
				CategoryGroupings.RemoveAt(ndx);
				// Re-reads the shadow property and rebinds the list after the removal.
				SetInitialValues();
				// With 3 items, deleting index 2 leaves 2 items and selects index 1. Deleting
				// index 0 selects the new index 0. Deleting the only item clears the selection to
				// -1.
				if (_listGroupings.Items.Count > 0 && ndx >= _listGroupings.Items.Count)
				{
					_listGroupings.SelectedIndex = _listGroupings.Items.Count - 1;
				}
				else
				{
					_listGroupings.SelectedIndex = _listGroupings.Items.Count == 0 ? -1 : ndx;
				}
				OnSelectedGroupingChanged();
			}
			finally
			{
				_listGroupings.EndUpdate();
				EndUpdate();
			}
		}

		#endregion

		#region Property Accessors

		public bool CanMoveUp
		{
			get
			{
				return (_listGroupings.SelectedIndex > 0);
			}
		}

		public DesignCategoryGroupings CategoryGroupings
		{
			get
			{
				return _groupings;
			}
		}

		#endregion

		#region Layout

		protected override void OnLayout(System.Windows.Forms.LayoutEventArgs e)
		{
			base.OnLayout(e);
			if (null == _listGroupings)
			{
				return;
			}
			// Clearing the cache forces DoLayout to recompute the bounds.
			_cachedSize = Size.Empty;

			DoLayout();
		}

		private Size DoLayout()
		{
			// Before initialization, the cached size is returned unchanged.
			if (_isInitialized)
			{
				if (_cachedSize == Size.Empty)
				{
					using (new SuspendLayoutTransaction(this, true))
					{
						int gap = LayoutUtils.GetGap(ControlRendering, _controlGroup, _childPanel);
						// The child panel starts a fixed 6 pixels beyond the computed gap below
						// the control group.
						int newY = _controlGroup.Bottom + gap + 6;
						int indention = LayoutUtils.GetIndention(ControlRendering, _childPanel);
						_childPanel.SetBounds(indention,
										   newY,
										   ClientSize.Width - indention,
										   ClientSize.Height - newY);
						newY = _childPanel.Bottom;
						// The desired height ends at the child panel's bottom edge.
						_cachedSize = new Size(ClientSize.Width, newY);
					}
				}
			}
			return _cachedSize;
		}

		#endregion

		#region ILayoutElement Members

		Size ILayoutElement.GetDesiredSize(Size constraints)
		{
			// The constraints are ignored; the cached layout size is returned.
			return DoLayout();
		}

		#endregion

		public override Guid UserContext
		{
			get
			{
				// Reports the user context of the page shown at the child wizard's current step.
				return _childPanel.WizardGroup.CurrentStep.Page.UserContext;
			}
		}
	}
}
