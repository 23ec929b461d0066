/*
 * Hosts a scrollable, bordered panel of chart-type sections, stacks them vertically and keeps the
 * selected chart type and subtype in step across them. Derived classes fill the host panel in
 * CreateChartTypePanels during construction. Each host-panel child is cast to ChartTypePanel when
 * heights are summed or the selection is pushed, and to Panel when laid out. Setting ChartType or
 * ChartSubtype raises the matching event, then calls UpdateSelectedItem on every section. Resizing
 * shrinks the control to its content height when the content is shorter, then lays the sections
 * out again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    /// <summary>
    /// Displays chart galleries for panel
    /// </summary>
    internal abstract class BaseChartGalleryPanel : Control
    {
        /// <summary>
        /// Static, yet reassigned by each constructor, so all instances and the static
        /// ChartTypePanelHeight use the renderer from the most recently constructed panel; it is
        /// null until the first construction.
        /// </summary>
        private static ControlRendering _controlRendering;
        private const int hostPanelSizeAdjustment = 2;
        private const int hostPanelOffset = 1;
        protected Panel hostPanel;
        private ChartType _chartType = ChartType.Column;
        private ChartSubtype _chartSubtype = ChartSubtype.Clustered;

        #region :: Constructors ::

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceProvider"></param>
        internal BaseChartGalleryPanel(IServiceProvider serviceProvider)
        {
            // Must run before InitializeComponent, which reads ControlRendering.Colors.
            _controlRendering = new ControlRendering(serviceProvider, null);
            InitializeComponent();
        }

        /// <summary>
        /// CreateChartTypePanels is called from here, inside the base constructor, so an override
        /// runs before the derived constructor body.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            hostPanel = new PanelEx();
            hostPanel.AutoScroll = true;
            hostPanel.BackColor = ControlRendering.Colors.Window;
            hostPanel.Size = new Size(Width - hostPanelSizeAdjustment, Height - hostPanelSizeAdjustment);
            hostPanel.Location = new Point(hostPanelOffset, hostPanelOffset);
            hostPanel.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
            BackColor = ControlRendering.Colors.Window;
            Controls.Add(hostPanel);
            CreateChartTypePanels();
            ResumeLayout(false);
        }

        #endregion

        #region :: Events ::

        /// <summary>
        /// ChartTypeChanged event
        /// </summary>
        public event EventHandler ChartTypeChanged;

        /// <summary>
        /// ChartSubtypeChanged event
        /// </summary>
        public event EventHandler ChartSubtypeChanged;

        #endregion

        #region :: Properties ::

        /// <summary>
        /// ChartType chosen
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        internal ChartType ChartType
        {
            get { return _chartType; }
            set
            {
                // The event and section refresh happen only on a real change, unlike the
                // ChartSubtype setter.
                if (_chartType != value)
                {
                    _chartType = value;
                    OnChartTypeChanged();
                }
            }
        }

        /// <summary>
        /// Desired height required for rendering HostPanel contents
        /// </summary>
        internal int HostPanelHeight
        {
            get
            {
                // Starts at 2 to count the inset frame; three 60-pixel sections give 182.
                int height = hostPanelSizeAdjustment;
                foreach (ChartTypePanel title in hostPanel.Controls)
                {
                    height += title.Height;
                }
                return height;
            }
        }

        protected abstract void CreateChartTypePanels();

        protected virtual void OnChartTypeChanged()
        {
            if (ChartTypeChanged != null)
            {
                ChartTypeChanged(this, EventArgs.Empty);
            }
            foreach (ChartTypePanel panel in hostPanel.Controls)
            {
                panel.UpdateSelectedItem(ChartType, ChartSubtype);
            }
        }

        /// <summary>
        /// ChartSubtype chosen
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public ChartSubtype ChartSubtype
        {
            get { return _chartSubtype; }
            set
            {
                // No equality check, so assigning the current subtype still raises
                // ChartSubtypeChanged and refreshes every section.
                _chartSubtype = value;
                OnChartSubtypeChanged();
            }
        }

        private void OnChartSubtypeChanged()
        {
            if (ChartSubtypeChanged != null)
            {
                ChartSubtypeChanged(this, EventArgs.Empty);
            }
            foreach (ChartTypePanel panel in hostPanel.Controls)
            {
                panel.UpdateSelectedItem(ChartType, ChartSubtype);
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            LayoutSubPanels();
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            base.SetBoundsCore(x, y, width, height, specified);
            LayoutSubPanels();
        }

        private void LayoutSubPanels()
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                // AutoScrollPosition.Y is zero or negative, so when scrolled the first section
                // starts above the visible area by the scrolled amount; each later section starts
                // at the previous one's Bottom.
                var top = hostPanel.AutoScrollPosition.Y;
                foreach (Panel child in hostPanel.Controls)
                {
                    // Height is passed as 0 but excluded from BoundsSpecified, so each section
                    // keeps its height. Subtracting the non-positive X widens sections by the
                    // horizontal scroll: client width 200 and X of -10 give 210.
                    child.SetBounds(0, top, hostPanel.ClientSize.Width - hostPanel.AutoScrollPosition.X, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                    top = child.Bottom;
                }
            }

            hostPanel.PerformLayout();
        }
        #endregion

        #region :: Internal Class Methods ::

        internal static int ChartTypePanelHeight
        {
            // Reads the static renderer, so a panel must have been constructed first.
            get { return ControlRendering.ChartGalleryInfo.ListBoxInfo.ChartAreaTitleBarInfo.ChartAreaTitleBarHeight + ControlRendering.ChartGalleryInfo.ListBoxInfo.ChartTypeSectionInfo.ChartTypeButtonInfo.InitialHeight; }
        }

        #endregion

        internal static ControlRendering ControlRendering
        {
            get { return _controlRendering; }
        }

        #region :: Overrides ::

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // This is required so that the height of this control is minimally extended
            if (HostPanelHeight < ClientSize.Height)
            {
                Height = HostPanelHeight;
            }
            hostPanel.Size = new Size(Size.Width - hostPanelSizeAdjustment, Size.Height - hostPanelSizeAdjustment);
            hostPanel.Location = new Point(hostPanelOffset, hostPanelOffset);
            LayoutSubPanels();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // One pixel is subtracted so the right and bottom edges of the 1-pixel border fall
            // inside the control.
            Rectangle rect = new Rectangle(0, 0, Bounds.Width - 1, Bounds.Height - 1);
            using (Pen pen = new Pen(ControlRendering.Colors.SelectedText, 1.0f))
                e.Graphics.DrawRectangle(pen, rect);
        }

        #endregion
    }
}
