/*
 * Lists the overlays of the designer's selected plot and acts as the collection editor that add
 * and delete commands work through. The list box selection drives SelectedOverlayChanged, which
 * the general and config pages listen to, and ItemChanged is raised after it. Adding and deleting
 * go through the collection's notifying methods, then move the selection and raise both events.
 * The child panel is enabled when entries exist and disabled when the last one is deleted. Layout
 * places the child panel below the overlays group and caches the resulting size until the next
 * layout pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	/// <summary>
	/// Represents a page of smart panel which is responsible for listing plot layout overlays.
	/// </summary>
	internal partial class ChartPlotOverlaysListPage : ChartPageBase, INonSortableCollectionWithAddEditor, INonSortableCollectionEditor, ICollectionWithAddEditor
	{
		#region Constructor

		/// <summary>
		/// Captures the overlay collection of the plot that is selected when the page is
		/// constructed.
		/// </summary>
		public ChartPlotOverlaysListPage(DvChartDesigner designer)
			: base(designer, false, "PlotOverlays_Panel")
		{
			_cachedSize = Size.Empty;
			_overlays = ChartDesigner.SelectedPlot.Config.Overlays;
			InitializeComponent();
			if (_overlays.Count > 0)
			{
				_childPanel.Enabled = true;
			}
			VisibleChanged += OnVisibleChanged;
		}

		/// <summary>
		/// Each visibility change resets the selection to the first row and notifies listeners, so
		/// the detail pages show overlay 0 whenever this page appears or hides.
		/// </summary>
		private void OnVisibleChanged(object sender, EventArgs e)
		{
			if (_overlaysList.Items.Count > 0)
			{
				_overlaysList.SelectedIndex = 0;
				OnSelectedOverlayChanged();
			}
		}
		#endregion

		#region Events

		/// <summary>
		/// Occurs if a different overlay is selected
		/// </summary>
		public event EventHandler SelectedOverlayChanged;

		private void OnSelectedOverlayIndexChanged(object sender, EventArgs e)
		{
			OnSelectedOverlayChanged();
		}

		/// <summary>
		/// SelectedOverlayChanged listeners run before ItemChanged, so the detail pages are rebound
		/// first.
		/// </summary>
		private void OnSelectedOverlayChanged()
		{
			SelectedOverlayChanged?.Invoke(this, EventArgs.Empty);
			OnItemChanged();
		}

		private void OnItemChanged()
		{
			ItemChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion Events

		#region Overrides

		/// <inheritdoc />
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			if (this._overlaysList == null)
			{
				return;
			}
			// Clearing the cache forces DoLayout to recompute; without it the bounds from the
			// previous client size would be kept.
			_cachedSize = Size.Empty;
			DoLayout();
		}

		private Size DoLayout()
		{
			if (_cachedSize == Size.Empty)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					int gap = LayoutUtils.GetGap(ControlRendering, _overlaysControlGroup, _childPanel);
					// Example: a group bottom of 40 with a gap of 4 gives y = 50, so the child
					// panel fills the height from 50 down to ClientSize.Height.
					int y = _overlaysControlGroup.Bottom + gap + 6;
					int indention = LayoutUtils.GetIndention(ControlRendering, _childPanel);
					_childPanel.SetBounds(indention, y, ClientSize.Width - indention, ClientSize.Height - y);
					y = _childPanel.Bottom;
					_cachedSize = new Size(ClientSize.Width, y);
				}
			}
			return _cachedSize;
		}

		#endregion Overrides

		#region Properties / Public methods

		/// <summary>
		/// Returns null when there are no overlays and falls back to the first overlay when no row
		/// is selected; for example, with 3 overlays an index of -1 yields overlay 0 and an index
		/// of 1 yields overlay 1.
		/// </summary>
		public OverlayDesigner SelectedOverlay
		{
			get
			{
				var selectedIndex = _overlaysList.SelectedIndex;
				if (_overlays == null || _overlays.Count == 0 || selectedIndex > _overlays.Count)
				{
					return null;
				}
				if (selectedIndex == -1 && _overlays.Count > 0)
				{
					return _overlays[0];
				}
				return _overlays[selectedIndex];
			}
		}

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.DvChartPlotOverlayListContext;
			}
		}

		#endregion Properties / Public methods

		#region ICollectionWithAddEditor members

		/// <summary>
		/// Selecting the last row assumes the list already shows the new entry; both events are
		/// raised inside the BeginUpdate/EndUpdate pair.
		/// </summary>
		public void AddItem()
		{
			_overlaysList.BeginUpdate();
			try
			{
				_overlays.AddWithNotify();
				_overlaysList.SelectedIndex = _overlaysList.Items.Count - 1;
				OnSelectedOverlayChanged();
			}
			finally
			{
				_overlaysList.EndUpdate();
			}
			if (_overlaysList.Items.Count > 0)
			{
				_childPanel.Enabled = true;
			}
		}

		/// <summary>
		/// Keeps the selection at the same position when possible. Example: with 3 items, deleting
		/// index 2 leaves 2 items, and since 2 &gt;= 2 the selection moves to index 1. Deleting
		/// index 0 keeps index 0, which now holds the former second item. Deleting the only item
		/// sets the selection to -1 and disables the child panel.
		/// </summary>
		public void Delete()
		{
			if (!CanDelete)
			{
				return;
			}
			int index = _overlaysList.SelectedIndex;
			_overlaysList.BeginUpdate();
			try
			{
				var pb = _overlays[index];
				_overlays.RemoveWithNotify(pb);

				if (_overlaysList.Items.Count > 0 && index >= _overlaysList.Items.Count)
				{
					_overlaysList.SelectedIndex = _overlaysList.Items.Count - 1;
				}
				else
				{
					_overlaysList.SelectedIndex = _overlaysList.Items.Count == 0 ? -1 : index;
				}

				OnSelectedOverlayChanged();
			}
			finally
			{
				_overlaysList.EndUpdate();
			}
			if (_overlaysList.Items.Count == 0)
			{
				_childPanel.Enabled = false;
			}
		}

		/// <summary>
		/// Delete does nothing unless a row is selected.
		/// </summary>
		public bool CanDelete
		{
			get
			{
				return _overlaysList.SelectedIndex >= 0;
			}
		}

		#endregion ICollectionWithAddEditor members

		#region INonSortableCollectionEditor Members (Methods)

		/// <summary>
		/// Returns the overlays collection itself, so callers see later additions and removals.
		/// </summary>
		public ICollection GetEntries()
		{
			return _overlays;
		}

		public event EventHandler ItemChanged;

		#endregion
	}
}
