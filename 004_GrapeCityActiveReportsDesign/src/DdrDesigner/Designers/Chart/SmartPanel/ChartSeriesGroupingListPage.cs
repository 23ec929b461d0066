/*
 * Series grouping list page. It shows the chart's dynamic series groupings in a list box, lets the
 * user add, delete and reorder them, and uses a child wizard panel to edit the selected one.
 * _allGroupings is the designer's SeriesGroupings shadow collection. The list's data source is
 * _nonStaticGroupings, a second DesignSeriesGroupings built from the designer, so list positions
 * can differ from positions in _allGroupings. GetIndexOfGroupingByName maps a list item back by
 * name, accepting only a match without static series. Every edit rebuilds the list through
 * SetInitialValues inside a BeginUpdate/EndUpdate pair, which defers selection notifications until
 * the outermost EndUpdate.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Wizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Wizard.Panels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Wizard.Panels.WizardPanels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.PropertyControls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal partial class ChartSeriesGroupingListPage : ChartGroupingPageBase, ILayoutElement, ISortableCollectionWithAddEditor
	{
        public ChartSeriesGroupingListPage(ChartDesigner chartDesigner)
			: base(chartDesigner, "SeriesGroups_Panel")
		{
			_cachedSize = Size.Empty;
			// Depth of nested BeginUpdate calls; while it is above zero, a selection change is
			// only flagged as pending.
			_supressSelectedGroupingChanged = 0;
			_isSelectedGroupingChangePending = false;

			// If the list box is still null here, the BindListBox call inside SetInitialValues
			// returns early; the call after InitializeComponent does the binding.
			SetInitialValues();
			InitializeComponent();
			BindListBox();
		}

		protected override void Dispose(bool disposing)
		{
			if (_childPanel.WizardGroup != null)
			{
				_childPanel.WizardGroup.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Event Handlers
        private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			OnSelectedGroupingChanged();
		}
		#endregion

		/// <summary>
		/// Sets the grouping of the selected series grouping of the chart
		/// </summary>
		/// <param name="group">Grouping to assign</param>
		public void UpdateChart(Grouping group)
		{
			// Maps the list selection to its index among all groupings, which may include static ones.
			int realIndex = GetIndexOfGroupingByName(((DesignSeriesGrouping)_listGroupings.SelectedItem).Name);
			Chart.SeriesGroupings[realIndex].DynamicSeries.Grouping = group;
		}

		#region Internal Methods
		/// <summary>
		/// Initializes SeriesGroupings and listGroupings with existing Groupings
		/// </summary>
		public void SetInitialValues()
		{
			_allGroupings = ChartDesigner.ShadowProperties["SeriesGroupings"].GetValue(ChartDesigner) as DesignSeriesGroupings;
			_nonStaticGroupings = new DesignSeriesGroupings(ChartDesigner, true);

			//Initialize listbox with Series List control.
			BindListBox();
		}

		/// <summary>
		/// Checks that no more than one Series Grouping has the provided name
		/// </summary>
		/// <param name="name">Series Grouping name to check</param>
		/// <returns>True, if the name is unique</returns>
		public bool CheckForUniqueGroupingName(string name)
		{
			// Counts matches over all groupings, static ones included, and returns false as soon
			// as a second match appears. Example: names A, B, A checked for A reach count 2 at the
			// third item and return false.
			int count = 0;
			foreach (DesignSeriesGrouping item in _allGroupings)
			{
				if (item.Name == name)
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

		public void RefreshGroupingName()
		{
			// Tells _allGroupings that the selected grouping's item changed, for example after its
			// name was edited.
			_allGroupings.NotifyListItemChanged(SeriesGrouping);
		}
		#endregion

		#region Internal Properties
		/// <summary>
		/// Gets the currently selected Series Grouping item
		/// </summary>
		public DesignSeriesGrouping SeriesGrouping
		{
			get
			{
				int selectedIndex = _listGroupings.SelectedIndex;

				// Missing or empty collections, or a list index past the end of the list source,
				// yield null.
				if (_nonStaticGroupings == null || _nonStaticGroupings.Count == 0 || SeriesGroupings == null || SeriesGroupings.Count == 0 || selectedIndex >= _nonStaticGroupings.Count)
				{
					return null;
				}

				// With nothing selected, this falls back to the first grouping in the full
				// collection without static series. Example: [static S, D1, D2] returns D1.
				if (selectedIndex == -1 && SeriesGroupings.Count > 0)
				{
					foreach (DesignSeriesGrouping item in SeriesGroupings)
					{
						if (item.StaticSeries == null || item.StaticSeries.Count == 0)
						{
							return item;
						}
					}
				}

				if (selectedIndex == -1)
				{
					return null;
				}

				//Get Selected Series Grouping item from listbox with SeriesGrouping data source
				DesignSeriesGrouping selectedGrouping = (DesignSeriesGrouping)_listGroupings.SelectedItem;
				if (selectedGrouping == null)
				{
					return null;
				}
				//Get the real index of Grouping, which will match with index in Selected Series Groupings in case if some of the Series Groupings are Static
				int realIndex = GetIndexOfGroupingByName(selectedGrouping.Name);
				if (realIndex < 0)
				{
					return null;
				}
				return SeriesGroupings[realIndex];
			}
		}
		#endregion

		#region Overrides

		public override void ValidatePage(CancelEventArgs e)
		{
			// Validation is delegated to the child panel only when that panel has a wizard group.
			if (_childPanel.WizardGroup != null)
			{
				_childPanel.Validate(e);
			}
		}

		private void BeginUpdate()
		{
			// Each call must be paired with EndUpdate. MoveUp, MoveDown, AddItem and Delete do
			// this in finally blocks, so early returns stay balanced.
			++_supressSelectedGroupingChanged;
		}

		private void EndUpdate()
		{
			--_supressSelectedGroupingChanged;
			// Only the outermost EndUpdate replays a change that was flagged while notifications
			// were suppressed.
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
			// The enabled state is refreshed even when the notification itself is deferred.
			SetChildPanelEnabledState();
			if (_supressSelectedGroupingChanged > 0)
			{
				_isSelectedGroupingChangePending = true;
				return;
			}
			// ItemChanged is raised before the base class handles the change, and the pending flag
			// is cleared only after both have run.
			OnItemChanged();
			base.OnSelectedGroupingChanged();
			_isSelectedGroupingChangePending = false;
		}

		/// <summary>
		/// Bind collection with listbox and initialize it
		/// </summary>
		private void BindListBox()
		{
			if(_listGroupings is null)
			{
				return;
			}

			// The source is detached before DisplayMember and ValueMember are set, then attached
			// to the rebuilt collection.
			_listGroupings.DataSource = null;
			_listGroupings.DisplayMember = "Name";
			_listGroupings.ValueMember = "Name";
			_listGroupings.DataSource = _nonStaticGroupings;

			_listGroupings.BindingContextChanged += new EventHandler(_listGroupings_BindingContextChanged);
			SetChildPanelEnabledState();
		}

		private void _listGroupings_BindingContextChanged(object sender, EventArgs e)
		{
			// When the binding context changes and the list has rows, the first row is selected.
			if (_listGroupings != null && _listGroupings.Items != null)
			{
				if (_listGroupings.Items.Count > 0)
					_listGroupings.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Set Child panel enable/disable state if list contains no SeriesGrouping item
		/// </summary>
		private void SetChildPanelEnabledState()
		{

			// The child panel is usable only while the list has at least one grouping.
			_childPanel.Enabled = _nonStaticGroupings.Count > 0;
		}
		#endregion

		#region ISortableCollectionEditor Implementation
		public bool CanDelete
		{
			get { return _listGroupings.SelectedIndex >= 0; }

		}

		public ICollection GetEntries()
		{
			return SeriesGroupings;
		}

		public event EventHandler ItemChanged;

		void OnItemChanged()
		{
			ItemChanged?.Invoke(this, EventArgs.Empty);
		}

		public bool CanMoveDown
		{
			// With no selection SelectedIndex is -1, so this is true whenever the list has any
			// row.
			get { return _listGroupings.SelectedIndex < _listGroupings.Items.Count - 1; }
		}

		public void MoveUp()
		{
			if (!CanMoveUp)
			{
				return;
			}

			BeginUpdate();
			_listGroupings.BeginUpdate();
			try
			{
				DesignSeriesGrouping item = (DesignSeriesGrouping)_listGroupings.SelectedItem;
				int realIndex = GetIndexOfGroupingByName(item.Name);
				if (realIndex < 0)
				{
					// An early return still runs the finally block, so both update counters are
					// restored.
					return;
				}

				int listIndex = _listGroupings.SelectedIndex - 1;
				DesignSeriesGrouping previous = (DesignSeriesGrouping)_listGroupings.Items[listIndex];
				// The move works on real indices in the full collection. Example: list [D1, D2]
				// over full [D1, S, D2]; moving D2 up calls Move(2, 0).
				SeriesGroupings.Move(realIndex, GetIndexOfGroupingByName(previous.Name));
				// SetInitialValues rebinds the list to a fresh collection, so the selection is set
				// again afterwards.
				SetInitialValues();
				// The moved grouping stays selected, one row higher in the rebuilt list.
				_listGroupings.SelectedIndex = listIndex;
				// Inside BeginUpdate this only marks the change as pending; EndUpdate in the
				// finally block raises it.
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
			{
				return;
			}

			BeginUpdate();
			_listGroupings.BeginUpdate();
			try
			{
				DesignSeriesGrouping item = (DesignSeriesGrouping)_listGroupings.SelectedItem;
				int realIndex = GetIndexOfGroupingByName(item.Name);
				if (realIndex < 0)
				{
				 	return;
				}

				int listIndex = _listGroupings.SelectedIndex + 1;
				DesignSeriesGrouping next = (DesignSeriesGrouping)_listGroupings.Items[listIndex];
				SeriesGroupings.Move(realIndex, GetIndexOfGroupingByName(next.Name));
				SetInitialValues();
				_listGroupings.SelectedIndex = listIndex;
				OnSelectedGroupingChanged();
			}
			finally
			{
				_listGroupings.EndUpdate();
				EndUpdate();
			}
		}

		private int GetIndexOfGroupingByName(string name)
		{
			for (int i = 0; i < SeriesGroupings.Count; i++)
			{
				DesignSeriesGrouping gr = SeriesGroupings[i];
				if (gr.Name == name)
				{
					// A same-named grouping with static series is skipped. With duplicate names
					// the first dynamic match wins, and -1 means no dynamic match.
					if (gr.StaticSeries == null || gr.StaticSeries.Count == 0)
						return i;
				}
			}
			return -1;
		}

		public void AddItem()
		{
			// The child wizard returns to its first step before the new grouping is added.
			_childPanel.WizardGroup.CurrentStepIndex = 0;

			BeginUpdate();
			_listGroupings.BeginUpdate();
			try
			{
                ((IBindingList)SeriesGroupings).AddNew();
				SetInitialValues();
				_listGroupings.SelectedIndex = _listGroupings.Items.Count - 1;
				OnSelectedGroupingChanged();

				// An empty name is replaced by ChartDesigner.GetNewSeriesGroupingName and written
				// both to the resolved grouping and to the list's selected item.
				if (SeriesGrouping.Name.Length == 0)
				{
					SeriesGrouping.Name = ((DesignSeriesGrouping)_listGroupings.SelectedItem).Name = ChartDesigner.GetNewSeriesGroupingName();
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
			{
				return;
			}
			// The old list position is kept so that the selection stays in place after removal.
			int last = _listGroupings.SelectedIndex;


			BeginUpdate();
			_listGroupings.BeginUpdate();
			try
			{
				DesignSeriesGrouping item = (DesignSeriesGrouping)_listGroupings.SelectedItem;
				int realIndex = GetIndexOfGroupingByName(item.Name);
				if (realIndex < 0)
				{
					return;
				}
				SeriesGroupings.RemoveAt(realIndex);
				SetInitialValues();

				// Example: three rows with row 2 selected; after deletion two rows remain and last
				// 2 >= 2, so row 1 is selected. Deleting the only row selects -1.
				if (_listGroupings.Items.Count > 0 && last >= _listGroupings.Items.Count)
				{
					_listGroupings.SelectedIndex = _listGroupings.Items.Count - 1;
				}
				else
				{
					_listGroupings.SelectedIndex = _listGroupings.Items.Count == 0 ? -1 : last;
				}

				OnSelectedGroupingChanged();
			}
			finally
			{
				_listGroupings.EndUpdate();
				EndUpdate();
			}
		}

		public bool CanMoveUp
		{
			get { return _listGroupings.SelectedIndex > 0; }
		}

		#endregion

		#region Properties
		public DesignSeriesGroupings SeriesGroupings
		{
			get { return _allGroupings; }
		}

		#endregion

		#region ILayoutDeals
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);

			if (_listGroupings == null)
			{
				return;
			}

			// Each layout pass drops the cached size so DoLayout recomputes it.
			_cachedSize = System.Drawing.Size.Empty;
			DoLayout();
		}

		private System.Drawing.Size DoLayout()
		{
			// Before initialization the cached size, Size.Empty from the constructor, is returned
			// unchanged.
			if (_isInitialized)
			{
				if (_cachedSize == System.Drawing.Size.Empty)
				{
					using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this, true))
					{
						int gap = LayoutUtils.GetGap(ControlRendering, _controlGroup, _childPanel);
						int yValue = _controlGroup.Bottom + gap + 6;
						int indention = LayoutUtils.GetIndention(ControlRendering, _childPanel);
						// The child panel sits below _controlGroup, offset by the rendering gap
						// plus 6 and indented, and fills the rest of the client area. Example:
						// group bottom 40 and gap 4 give y 50; a client height of 300 leaves it
						// 250 high.
						_childPanel.SetBounds(indention, yValue, ClientSize.Width - indention, ClientSize.Height - yValue);

						yValue = _childPanel.Bottom;
						// The desired size is the full client width and a height reaching to the
						// child panel's bottom.
						_cachedSize = new System.Drawing.Size(ClientSize.Width, yValue);
					}
				}
			}
			return _cachedSize;
		}

		System.Drawing.Size ILayoutElement.GetDesiredSize(System.Drawing.Size maxSize)
		{
			// Returns the cached size, which is recomputed only after OnLayout has cleared it.
			return DoLayout();
		}
		#endregion
		public override Guid UserContext
		{
			// The context comes from the page of the child wizard's current step, so it changes as
			// that wizard moves between steps.
			get { return _childPanel.WizardGroup.CurrentStep.Page.UserContext; }
		}

	}
}
