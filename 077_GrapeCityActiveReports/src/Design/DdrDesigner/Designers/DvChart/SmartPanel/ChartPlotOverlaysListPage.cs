/*
 * Shows the selected plot's overlays in a list box bound directly to the plot's overlay
 * collection, with a collection toolbar above and a child smart panel below for editing the chosen
 * overlay. A selection change, an add or a delete all end in OnSelectedOverlayChanged, which
 * raises SelectedOverlayChanged and then ItemChanged. Add and delete change the collection through
 * its notifying methods, move the list selection and turn the child panel on or off. Layout puts
 * the child panel under the list group so that it fills the rest of the client area.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
		internal class ChartPlotOverlaysListPage : ChartPageBase, INonSortableCollectionWithAddEditor
	{
		public ChartPlotOverlaysListPage(DvChartDesigner designer)
			: base(designer, false, "PlotOverlays_Panel")
		{
			// This must be assigned before InitializeComponent, because that method binds the list
			// box's DataSource to this collection.
			_overlays = ChartDesigner.SelectedPlot.Config.Overlays;

			InitializeComponent();

			// InitializeComponent leaves the child panel disabled, so it is enabled here only when
			// the plot already has overlays.
			if (_overlays.Count > 0)
			{
				_childPanel.Enabled = true;
			}
			this.VisibleChanged += new EventHandler(this.OnVisibleChanged);
		}
		
		/// <summary>
		/// On every visibility change, when overlays exist, the first one is selected and the
		/// change events are raised explicitly, so the child panel always shows a real item.
		/// </summary>
		void OnVisibleChanged(object sender, EventArgs e)
		{
			if (_overlaysList.Items.Count > 0)
			{
				_overlaysList.SelectedIndex = 0;
				this.OnSelectedOverlayChanged();
			}
		}

		void InitializeComponent()
		{
			_childPanel = new SmartPanelControl(this.ServiceProvider);

			_overlaysList = new ListBoxEx(this.ServiceProvider, null);
			_overlaysList.BorderStyle = BorderStyle.None;
			_overlaysList.IntegralHeight = false;
			_overlaysList.TabIndex = 0;

			_overlaysList.SelectedIndexChanged += new System.EventHandler(this.OnSelectedOverlayIndexChanged);

			_overlaysList.DataSource = _overlays;
			_overlaysCollectionToolbar = new DesignerActionUI.Controls.CollectionToolbar(this, ServiceProvider);
			_overlaysControlGroup = new AssociatedControlGroup(_overlaysCollectionToolbar, _overlaysList, ServiceProvider)
			{
				BorderStyle = BorderStyle.FixedSingle,
				Dock = DockStyle.Top
			};

			_childPanel.WizardGroup = DvChartSmartPanelBuilder.BuildOverlayChildSmartPanel(this, this.ChartDesigner);
			_childPanel.Style = SmartPanelStyle.DocumentView;
			_childPanel.Enabled = false;


			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				this.Controls.Add(_overlaysControlGroup);
				this.Controls.Add(_childPanel);
			}
		}

		private EventHandler SelectedOverlayChangedHandler;
		public event EventHandler SelectedOverlayChanged
		{
			add { this.SelectedOverlayChangedHandler = (EventHandler)Delegate.Combine(this.SelectedOverlayChangedHandler, value); }
			remove { this.SelectedOverlayChangedHandler = (EventHandler)Delegate.Remove(this.SelectedOverlayChangedHandler, value); }
		}

		private void OnSelectedOverlayIndexChanged(object sender, EventArgs e)
		{
			this.OnSelectedOverlayChanged();
		}

		/// <summary>
		/// SelectedOverlayChanged subscribers are notified before ItemChanged subscribers.
		/// </summary>
		private void OnSelectedOverlayChanged()
		{
			if (this.SelectedOverlayChangedHandler != null)
			{
				this.SelectedOverlayChangedHandler(this, EventArgs.Empty);
			}

			OnItemChanged();
		}

		void OnItemChanged()
		{
			if (ItemChangedHandler != null)
			{
				ItemChangedHandler(this, EventArgs.Empty);
			}
		}
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			// Layout can run before InitializeComponent has created the controls, and then there
			// is nothing to place.
			if (_overlaysList == null)
			{
				return;
			}

			// Clearing the cache makes DoLayout recompute instead of returning the old size.
			_cachedSize = Size.Empty;
			DoLayout();
		}
		Size _cachedSize = Size.Empty;
		/// <summary>
		/// Puts the child panel at the group's bottom plus the rendering gap plus 6 pixels,
		/// indented and stretched to the right and bottom edges; e.g. group bottom 120, gap 4,
		/// indent 10, client 300x500 gives bounds (10, 130, 290, 370) and a cached size of 300x500.
		/// </summary>
		private Size DoLayout()
		{
			if (_cachedSize == Size.Empty)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					int nGap = LayoutUtils.GetGap(this.ControlRendering, _overlaysControlGroup, _childPanel);

					int top = _overlaysControlGroup.Bottom + nGap + 6;
					int indent = LayoutUtils.GetIndention(this.ControlRendering, _childPanel);

					_childPanel.SetBounds(indent, top, this.ClientSize.Width - indent, this.ClientSize.Height - top);
					top = _childPanel.Bottom;

					_cachedSize = new Size(this.ClientSize.Width, top);
				}
			}

			return _cachedSize;
		}
		public OverlayDesigner SelectedOverlay
		{
			get
			{
				int index = _overlaysList.SelectedIndex;
				if (_overlays == null || _overlays.Count == 0 || index > _overlays.Count) return null;
				// With no selection (-1), the first overlay stands in as the selected one.
				if (index == -1 && _overlays.Count > 0) return _overlays[0];
				return _overlays[index];
			}
		}

		public override Guid UserContext 
		{
			get 
			{
				return ChartUserContexts.DvChartPlotOverlayListContext;
			}
		}

		/// <summary>
		/// The new overlay is appended through the collection, and the last list row is then
		/// selected, which is the newly added one.
		/// </summary>
		public void AddItem()
		{
			_overlaysList.BeginUpdate();
			try
			{
				_overlays.AddWithNotify();
				_overlaysList.SelectedIndex = _overlaysList.Items.Count - 1;
				this.OnSelectedOverlayChanged();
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
		/// The same index stays selected if it is still valid, otherwise the last row; e.g.
		/// deleting index 2 of 3 selects index 1, deleting index 0 of 3 selects index 0, which is
		/// now the former second item, and deleting the only item leaves -1 and disables the child
		/// panel.
		/// </summary>
		public void Delete()
		{
			if (!this.CanDelete)
			{
				return;
			}
			int num = this._overlaysList.SelectedIndex;
			this._overlaysList.BeginUpdate();
			try
			{
				OverlayDesigner selectedItem = this._overlays[num];
				this._overlays.RemoveWithNotify(selectedItem);
				if (this._overlaysList.Items.Count > 0 && num >= this._overlaysList.Items.Count)
				{
					this._overlaysList.SelectedIndex = this._overlaysList.Items.Count - 1;
				}
				else
				{
					this._overlaysList.SelectedIndex = ((this._overlaysList.Items.Count == 0) ? -1 : num);
				}
				this.OnSelectedOverlayChanged();
			}
			finally
			{
				this._overlaysList.EndUpdate();
			}
			if (this._overlaysList.Items.Count == 0)
			{
				this._childPanel.Enabled = false;
			}
		}

		public bool CanDelete
		{
			get
			{
				return this._overlaysList.SelectedIndex >= 0;
			}
		}

		public ICollection GetEntries()
		{
			// The live collection itself is returned, so callers see later changes.
			return this._overlays;
		}

		private EventHandler ItemChangedHandler;
		public event System.EventHandler ItemChanged
		{
			add { this.ItemChangedHandler = (System.EventHandler)Delegate.Combine(this.ItemChangedHandler, value); }
			remove { this.ItemChangedHandler = (System.EventHandler)Delegate.Remove(this.ItemChangedHandler, value); }
		}

		protected override void Dispose(bool disposing)
		{
			this.SelectedOverlayChangedHandler = null;
			// A new delegate over the same target and method compares equal, so this removal
			// detaches the handler added in InitializeComponent.
			this._overlaysList.SelectedIndexChanged -= new EventHandler(this.OnSelectedOverlayIndexChanged);
			base.Dispose(disposing);
		}

		


		private OverlayCollection _overlays;

		private ListBoxEx _overlaysList;
		private CollectionToolbar _overlaysCollectionToolbar;
		private AssociatedControlGroup _overlaysControlGroup;
		private SmartPanelControl _childPanel;
	}
	
}
