/*
 * Hosts the list of the selected plot's overlays with an add/delete toolbar, and below it a child
 * smart panel whose pages edit the selected overlay. A list selection change, an add, a delete or
 * a visibility change each raise SelectedOverlayChanged, which the child pages subscribe to, and
 * then ItemChanged. The child panel is enabled only while overlays exist. Layout places the child
 * panel beneath the list group and lets it fill the remaining client area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotOverlaysListPage : ChartPageBase, INonSortableCollectionWithAddEditor
	{
		private ListBoxEx _overlaysList;
		private CollectionToolbar _overlaysCollectionToolbar;

		private AssociatedControlGroup _overlaysControlGroup;

		private SmartPanelControl _childPanel;

		private Size _cachedSize = Size.Empty;
		private OverlayCollection _overlays;

		public override Guid UserContext => SmartPanelContexts.DvChartPlotOverlayListContext;

		public ChartPlotOverlaysListPage(DvChartDesigner designer) : base(designer, false, "PlotOverlays_Panel")
		{
			// The collection comes from the plot selected when this page is created and is bound
			// to the list box as its data source.
			_overlays = ChartDesigner.SelectedPlot.Config.Overlays;
			InitializeComponent();
			// InitializeComponent leaves the child panel disabled, so it is enabled here when
			// overlays already exist.
			if (_overlays.Count > 0)
			{
				_childPanel.Enabled = true;
			}
			this.VisibleChanged += OnVisibleChanged;
		}

		/// <summary>
		/// On every visibility change with a non-empty list, the first overlay is selected and
		/// listeners are notified, even if it was already selected.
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
			_overlaysList = new ListBoxEx(ServiceProvider, null);
			_overlaysList.BorderStyle = BorderStyle.None;
			_overlaysList.IntegralHeight = false;

			_overlaysList.TabIndex = 0;
			_overlaysList.SelectedIndexChanged += OnSelectedOverlayIndexChanged;

			_overlaysList.DataSource = _overlays;

			_overlaysCollectionToolbar = new CollectionToolbar(this, ServiceProvider);

			_overlaysControlGroup = new AssociatedControlGroup(_overlaysCollectionToolbar, _overlaysList, ServiceProvider)
			{
				BorderStyle = BorderStyle.FixedSingle,
				Dock = DockStyle.Top
			};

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

		private void OnSelectedOverlayIndexChanged(object sender, EventArgs e)
		{
			OnSelectedOverlayChanged();
		}

		/// <summary>
		/// Raising SelectedOverlayChanged first lets the child pages rebind to the new overlay
		/// before ItemChanged is raised.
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

		/// <summary>
		/// Clears the cached size on every layout pass so DoLayout recomputes it; the null check
		/// skips layouts that happen before InitializeComponent creates the list.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);

			if (_overlaysList == null) return;

			_cachedSize = Size.Empty;

			DoLayout();
		}

		/// <summary>
		/// Places the child panel below the list group at gap plus 6 pixels, indented, and fills
		/// the rest of the client area. For example, group bottom 100, gap 4 and indent 10 in a
		/// 300x500 client give bounds (10, 110, 290, 390) and a cached size of 300x500.
		/// </summary>
		private Size DoLayout()
		{
			if (_cachedSize == Size.Empty)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					var gap = LayoutUtils.GetGap(ControlRendering, _overlaysControlGroup, _childPanel);

					int top = _overlaysControlGroup.Bottom + gap + 6;
					int indent = LayoutUtils.GetIndention(ControlRendering, _childPanel);
					_childPanel.SetBounds(indent, top, this.ClientSize.Width - indent, this.ClientSize.Height - top);
					top = _childPanel.Bottom;

					_cachedSize = new Size(this.ClientSize.Width, top);
				}
			}
			return _cachedSize;
		}

		public OverlayDesigner SelectedOverlay
		{
			// Returns null when there are no overlays or the index is past the end, and the first
			// overlay when nothing is selected (-1). For example, 3 overlays and index 2 return
			// the third.
			get
			{
				int index = _overlaysList.SelectedIndex;
				if (_overlays == null || _overlays.Count == 0 || index >= _overlays.Count)
					return null;

				if (index == -1 && _overlays.Count > 0)
					return _overlays[0];
				else 
					return _overlays[index];
			}
		}

		/// <summary>
		/// BeginUpdate suspends list redraw while the overlay is added, the last item is selected
		/// and listeners are notified; the finally block makes sure EndUpdate runs even if adding
		/// throws.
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
		/// The selection stays at the same index, or moves to the new last item when the removed
		/// overlay was last. For example, deleting index 2 of 3 selects index 1, and emptying the
		/// list selects -1 and disables the child panel.
		/// </summary>
		public void Delete()
		{
			if (!CanDelete)
				return;

			var index = _overlaysList.SelectedIndex;
			_overlaysList.BeginUpdate();
			try
			{
				var overlay = _overlays[index];
				_overlays.RemoveWithNotify(overlay);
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

		public bool CanDelete => _overlaysList.SelectedIndex >= 0;

		public System.Collections.ICollection GetEntries()
		{
			return (System.Collections.ICollection)_overlays;
		}

		/// <summary>
		/// Drops all SelectedOverlayChanged subscribers and detaches from the list box so a
		/// disposed page no longer forwards selection changes.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			SelectedOverlayChanged = null;
			_overlaysList.SelectedIndexChanged -= OnSelectedOverlayIndexChanged;
			base.Dispose(disposing);
		}

		public event EventHandler ItemChanged;
	}
}
