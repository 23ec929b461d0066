/*
 * Lists the overlays of the chart designer's selected plot and supplies the selection that the
 * general, config and appearance overlay pages follow through SelectedOverlayChanged and
 * SelectedOverlay. Adding and deleting go through the collection's notifying methods; the list
 * selection is then moved and the change is broadcast, and every broadcast is followed by
 * ItemChanged. The child panel below the list is enabled once overlays exist and disabled when the
 * last one is deleted. Layout places that panel under the list's control group and caches the
 * resulting size.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal partial class ChartPlotOverlaysListPage : ChartPageBase, INonSortableCollectionWithAddEditor
    {
        #region Constructor

        public ChartPlotOverlaysListPage(DvChartDesigner designer) : base(designer, false, "PlotOverlays_Panel")
        {
            _cachedSize = Size.Empty;
            // Holds the plot's overlays collection itself. AddItem and Delete read the list's
            // Items.Count right after changing this collection and treat it as already updated.
            _overlays = ChartDesigner.SelectedPlot.Config.Overlays;
            InitializeComponent();
            if (_overlays.Count > 0)
            {
                _childPanel.Enabled = true;
            }

            VisibleChanged += OnVisibleChanged;
        }

        #endregion

        /// <summary>
        /// Each visibility toggle resets the selection to the first overlay and broadcasts it,
        /// which makes the dependent pages rebuild or rebind.
        /// </summary>
        private void OnVisibleChanged(object sender, EventArgs e)
        {
            if (_overlaysList.Items.Count > 0)
            {
                _overlaysList.SelectedIndex = 0;
                OnSelectedOverlayChanged();
            }
        }

        #region Events

        public event EventHandler SelectedOverlayChanged;

        private void OnSelectedOverlayIndexChanged(object sender, EventArgs e)
        {
            OnSelectedOverlayChanged();
        }

        /// <summary>
        /// Dependent pages are notified before ItemChanged fires, so ItemChanged handlers run after
        /// those pages have switched to the new overlay.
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

        #endregion

        #region Layout management

        /// <summary>
        /// Does nothing extra while the list control is null; otherwise it clears the cached size
        /// so DoLayout recomputes the bounds.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            if (_overlaysList == null)
            {
                return;
            }
            _cachedSize = Size.Empty;
            DoLayout();
        }

        /// <summary>
        /// Example: if the control group's Bottom is 40, the gap is 4, the indent is 8 and the
        /// client area is 300x400, then top is 40+4+6=50. The child panel gets bounds (8, 50, 292,
        /// 350), and the cached size is 300x400.
        /// </summary>
        private Size DoLayout()
        {
            if (_cachedSize == Size.Empty)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    var gap = LayoutUtils.GetGap(ControlRendering, _overlaysControlGroup, _childPanel);
                    var top = _overlaysControlGroup.Bottom + gap + 6;
                    var indent = LayoutUtils.GetIndention(ControlRendering, _childPanel);
                    _childPanel.SetBounds(indent, top, ClientSize.Width - indent,ClientSize.Height - top);
                    top = _childPanel.Bottom;
                    _cachedSize = new Size(ClientSize.Width, top);
                }
            }
            return _cachedSize;
        }

        #endregion

        /// <summary>
        /// Returns null when there are no overlays. With nothing selected (index -1), it falls back
        /// to the first overlay, so dependent pages still have an overlay to show.
        /// </summary>
        public OverlayDesigner SelectedOverlay
        {
            get
            {
                var index = _overlaysList.SelectedIndex;
                if (_overlays == null || _overlays.Count == 0 || index > _overlays.Count)
                {
                    return null;
                }
                if (index == -1 && _overlays.Count > 0)
                {
                    return _overlays[0];
                }
                return _overlays[index];
            }
        }
        public override Guid UserContext => SmartPanelContexts.DvChartPlotOverlayListContext;

        /// <summary>
        /// Appends a new overlay, selects the last list item and broadcasts the selection;
        /// BeginUpdate and EndUpdate hold off list repainting during the change.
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
        /// After removal the selection stays at the same index when an item still occupies it,
        /// moves to the new last item when the deleted one was last, and becomes -1 when the list
        /// is empty. Example: deleting index 2 of 3 leaves 2 items, so the selection goes to index
        /// 1.
        /// </summary>
        public void Delete()
        {
            if (!CanDelete)
            {
                return;
            }
            var selectedIndex = _overlaysList.SelectedIndex;
            _overlaysList.BeginUpdate();
            try
            {
                var plot = _overlays[selectedIndex];
                _overlays.RemoveWithNotify(plot);
                if (_overlaysList.Items.Count > 0 && selectedIndex >= _overlaysList.Items.Count)
                {
                    _overlaysList.SelectedIndex = _overlaysList.Items.Count - 1;
                }
                else
                {
                    _overlaysList.SelectedIndex = (_overlaysList.Items.Count == 0 ? -1 : selectedIndex);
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
        /// The list's selected index is also used as the index into the overlays collection, so
        /// Delete needs a selection of 0 or more.
        /// </summary>
        public bool CanDelete => _overlaysList.SelectedIndex >= 0;

        public ICollection GetEntries()
        {
            return _overlays;
        }

        public event EventHandler ItemChanged;
    }
}
