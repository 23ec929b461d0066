/*
 * Lists the selected plot's overlay collection in a list box with an add/delete toolbar. Below the
 * list it hosts a child smart panel, built by DvChartSmartPanelBuilder with this page as its
 * owner, that edits the selected overlay. Selection changes, adds and deletes all end in
 * OnSelectedOverlayChanged, which raises SelectedOverlayChanged for pages such as the general
 * overlay page and then raises ItemChanged. The child panel is enabled only while the collection
 * has items. Layout places the child panel under the list group and lets it fill the rest of the
 * client area.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using static GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotOverlaysListPage : ChartPageBase,
		INonSortableCollectionWithAddEditor
	{
		private OverlayCollection _overlays;
		private ListBoxEx _overlaysList;
		private CollectionToolbar _overlaysCollectionToolbar;
		private AssociatedControlGroup _overlaysControlGroup;
		private SmartPanelControl _childPanel;

		/// <summary>
		/// Size.Empty means the layout must be recomputed; OnLayout resets it on every layout pass,
		/// so DoLayout always recalculates from there.
		/// </summary>
		private Size _cachedSize = Size.Empty;

		public ChartPlotOverlaysListPage(DvChartDesigner chartDesigner)
			: base(chartDesigner, false, "PlotOverlays_Panel")
		{
			_overlays = ChartDesigner.SelectedPlot.Config.Overlays;
			InitializeComponent();

			// InitializeComponent leaves the child panel disabled, so it is enabled here only when
			// overlays already exist.
			if (_overlays.Count > 0)
			{
				_childPanel.Enabled = true;
			}

			VisibleChanged += OnVisibleChanged;
		}

		/// <summary>
		/// Runs on every visibility change and reselects the first overlay, so the child panel
		/// shows item 0 each time the page appears.
		/// </summary>
		private void OnVisibleChanged(object sender, EventArgs e)
		{
			if (_overlaysList.Items.Count > 0)
			{
				_overlaysList.SelectedIndex = 0;
				OnSelectedOverlayChanged();
			}
		}

		private void InitializeComponent()
		{
			_childPanel = new SmartPanelControl(ServiceProvider);

			_overlaysList = new ListBoxEx(ServiceProvider) {BorderStyle = BorderStyle.None, IntegralHeight = false, TabIndex = 0};
			_overlaysList.SelectedIndexChanged += OnSelectedOverlayIndexChanged;
			_overlaysList.DataSource = _overlays;

			_overlaysCollectionToolbar = new CollectionToolbar(this, ServiceProvider);
			_overlaysControlGroup = new AssociatedControlGroup(_overlaysCollectionToolbar, _overlaysList, ServiceProvider) { BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle, Dock = DockStyle.Top };

			_childPanel.WizardGroup = DvChartSmartPanelBuilder.BuildOverlayChildSmartPanel(this, ChartDesigner);
			_childPanel.Style = SmartPanelStyle.DocumentView;
			_childPanel.Enabled = false;

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_overlaysControlGroup);
				Controls.Add(_childPanel);
			}
		}

		public event EventHandler SelectedOverlayChanged;

		private void OnSelectedOverlayIndexChanged(object sender, EventArgs args)
		{
			OnSelectedOverlayChanged();
		}

		private void OnSelectedOverlayChanged()
		{
			if (SelectedOverlayChanged != null)
			{
				SelectedOverlayChanged(this, EventArgs.Empty);
			}

			OnItemChanged();
		}

		private void OnItemChanged()
		{
			if (ItemChanged != null)
			{
				ItemChanged(this, EventArgs.Empty);
			}
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			// Skips layout until InitializeComponent has created the controls.
			if (_overlaysList == null)
			{
				return;
			}

			_cachedSize = Size.Empty;
			DoLayout();
		}

		private Size DoLayout()
		{
			if (_cachedSize == Size.Empty)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					var gap = LayoutUtils.GetGap(ControlRendering, _overlaysControlGroup, _childPanel);

					// The extra 6 is added to the gap; for example, a group bottom of 100 with a
					// gap of 4 gives top 110, and the child panel then takes ClientSize.Height -
					// 110.
					int top = _overlaysControlGroup.Bottom + gap + 6;
					int indention = LayoutUtils.GetIndention(ControlRendering, _childPanel);
					_childPanel.SetBounds(indention, top, ClientSize.Width - indention, ClientSize.Height - top);
					top = _childPanel.Bottom;

					_cachedSize = new Size(ClientSize.Width, top);
				}
			}

			return _cachedSize;
		}

		public OverlayDesigner SelectedOverlay
		{
			get
			{
				int index = _overlaysList.SelectedIndex;
				// Returns null when there are no overlays; a list index of -1 (no selection) falls
				// back to the first overlay.
				if (_overlays == null || _overlays.Count == 0 || index > _overlays.Count)
				{
					return null;
				}
				if(index == -1 && _overlays.Count > 0)
				{
					return _overlays[0];
				}
				else
				{
					return _overlays[index];
				}					
			}
		}

		public override Guid UserContext => DvChartPlotOverlayListContext;

		public void AddItem()
		{
			_overlaysList.BeginUpdate();
			try
			{
				_overlays.AddWithNotify();
				// Selects the newly appended last item and then raises the change notifications
				// for it.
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

		public void Delete()
		{
			if (!CanDelete)
			{
				return;
			}

			var indexDeleted = _overlaysList.SelectedIndex;

			_overlaysList.BeginUpdate();
			try
			{
				var overlay = _overlays[indexDeleted];
				_overlays.RemoveWithNotify(overlay);

				// For example, deleting index 2 of 3 leaves 2 items, so index 1 is selected;
				// deleting index 0 keeps index 0, which is now the former second overlay.
				if (_overlaysList.Items.Count > 0 && indexDeleted >= _overlaysList.Items.Count)
				{
					_overlaysList.SelectedIndex = _overlaysList.Items.Count - 1;
				}
				else
				{
					_overlaysList.SelectedIndex = _overlaysList.Items.Count == 0 ? -1 : indexDeleted;
				}

				OnSelectedOverlayChanged();
			}
			finally
			{
				_overlaysList.EndUpdate();
			}

			// Disabling the child panel here mirrors AddItem, which enables it once an item
			// exists.
			if (_overlaysList.Items.Count == 0)
			{
				_childPanel.Enabled = false;
			}
		}

		public bool CanDelete => _overlaysList.SelectedIndex >= 0;

		public ICollection GetEntries() => _overlays;

		public event EventHandler ItemChanged;

		protected override void Dispose(bool disposing)
		{
			// Removes all subscribers such as the overlay general page so they are no longer
			// called after disposal.
			SelectedOverlayChanged = null;
			_overlaysList.SelectedIndexChanged -= OnSelectedOverlayIndexChanged;
			base.Dispose(disposing);
		}
	}
}
