/*
 * A WinForms control that shows a scrollable, outlined gallery of chart type sections inside an
 * inner host panel and tracks one selected chart type and subtype. The constructor builds the host
 * panel and then calls CreateChartTypePanels, through which derived classes fill it with sections.
 * Every child of the host panel is then handled as a ChartTypePanel. Setting ChartType or
 * ChartSubtype raises the matching event and pushes the current pair to each section. Layout,
 * bounds and size changes restack the sections top to bottom at the host panel's width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    /// <summary>
    /// Base class for chart gallery panel and chart wizard gallery panel
    /// </summary>
    internal abstract class BaseChartGalleryPanel : Control
    {
        private ChartType chartType;
        private ChartSubtype chartSubtype;
        /// <summary>
        /// Static, yet reassigned by every constructor call, so all instances and
        /// ChartTypePanelHeight read the renderer of the most recently constructed panel.
        /// </summary>
        private static ControlRendering controlRendering;
        private PanelEx hostPanel;

        ///<summary>
        ///Default constructor
        ///</summary>
        internal BaseChartGalleryPanel(IServiceProvider serviceProvider)
        {
            // The fields are set directly rather than through the properties, so no change events
            // fire during construction.
            this.chartType = ChartType.Combination;
            this.chartSubtype = ChartSubtype.CombinationOverlaid;
            // Must be assigned before InitializeComponent, which reads ControlRendering.Colors for
            // the background colors.
            controlRendering = new ControlRendering(serviceProvider, null);
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes the appropriate panels & components.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            // hostPanel 
            this.hostPanel = new PanelEx()
            {
                AutoScroll = true,
                BackColor = BaseChartGalleryPanel.ControlRendering.Colors.Window,
                Size = new Size(this.Width - 2, this.Height - 2),
                Location = new Point(1, 1),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right | AnchorStyles.Left
            };

            // this  
            this.BackColor = BaseChartGalleryPanel.ControlRendering.Colors.Window;
            this.Controls.Add(this.hostPanel);

            CreateChartTypePanels();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Event fires when ChartType is changed.
        /// </summary>
        public event EventHandler ChartTypeChanged;

        /// <summary>
        /// Event fires when ChartSubtype is changed.
        /// </summary>
        public event EventHandler ChartSubtypeChanged;

        /// <summary>
        /// Called from InitializeComponent inside the base constructor, so an override runs before
        /// the derived class's own constructor body.
        /// </summary>
        internal abstract void CreateChartTypePanels();

        /// <summary>
        /// Gets or sets chart type
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal ChartType ChartType
        {
            get
            {
                return this.chartType;
            }
            set
            {
                // Assigning the current value again raises no event and leaves the sections
                // untouched.
                if (this.chartType != value)
                {
                    this.chartType = value;
                    this.OnChartTypeChanged();
                }
            }
        }

        internal int HostPanelHeight
        {
            get
            {
                int height = 0;
                // Each host panel child is cast to ChartTypePanel, so any other control type added
                // there throws InvalidCastException.
                foreach (ChartTypePanel chartTypePanel in hostPanel.Controls)
                {
                    height += chartTypePanel.Height;
                }

                // The extra 2 covers the one-pixel frame above and below the host panel; for
                // example, three sections of 50 pixels give 152.
                return height + 2;
            }
        }

        /// <summary>
        /// Called when ChartType is changed
        /// </summary>
        protected virtual void OnChartTypeChanged()
        {
            // Subscribers are notified before the sections update their selection.
            if (this.ChartTypeChanged != null)
                this.ChartTypeChanged(this, EventArgs.Empty);

            //Update the selected item of the panels
            foreach (ChartTypePanel chartTypePanel in hostPanel.Controls)
            {
                chartTypePanel.UpdateSelectedItem(this.ChartType, this.ChartSubtype);
            }
        }

        /// <summary>
        /// Gets or sets chart subtype
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ChartSubtype ChartSubtype
        {
            get
            {
                return this.chartSubtype;
            }
            set
            {
                // Unlike ChartType, there is no equality check, so every assignment raises
                // ChartSubtypeChanged, even with an unchanged value.
                this.chartSubtype = value;
                this.OnChartSubtypeChanged();
            }
        }

        /// <summary>
        /// Called when ChartSubtype is changed
        /// </summary>
        private void OnChartSubtypeChanged()
        {
            if (this.ChartSubtypeChanged != null)
                this.ChartSubtypeChanged(this, EventArgs.Empty);

            //Update the selected item of the panels
            foreach (ChartTypePanel chartTypePanel in hostPanel.Controls)
            {
                chartTypePanel.UpdateSelectedItem(this.ChartType, this.ChartSubtype);
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            this.LayoutSubPanels();
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            //Perform the original bounds update
            base.SetBoundsCore(x, y, width, height, specified);

            // Runs after every bounds change, including ones made by the framework, so the
            // sections follow the new width.
            this.LayoutSubPanels();
        }

        /// <summary>
        /// Layout the gallery sub panels.
        /// </summary>
        private void LayoutSubPanels()
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                // AutoScrollPosition.Y is zero or negative; when the view is scrolled down by 40
                // pixels, the first section starts at -40, so the content stays aligned with the
                // scroll offset.
                int top = hostPanel.AutoScrollPosition.Y;

                foreach (Panel subPanel in hostPanel.Controls)
                {
                    // Height is not in the specified flags, so the 0 is ignored and each section
                    // keeps its own height. Subtracting the non-positive AutoScrollPosition.X
                    // widens a section by the horizontal scroll offset.
                    subPanel.SetBounds(0, top, hostPanel.ClientSize.Width - hostPanel.AutoScrollPosition.X, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                    // Each section starts where the previous one ends, so sections stack in the
                    // order they were added.
                    top = subPanel.Bottom;
                }
            }

            // Runs after the suspend transaction is disposed, so the host panel lays out once,
            // with all sections already placed.
            hostPanel.PerformLayout();
        }

        /// <summary>
        /// Height of the each section
        /// </summary>
        internal static int ChartTypePanelHeight =>
            ControlRendering.ChartGalleryInfo.ListBoxInfo.ChartAreaTitleBarInfo.ChartAreaTitleBarHeight +
            ControlRendering.ChartGalleryInfo.ListBoxInfo.ChartTypeSectionInfo.ChartTypeButtonInfo.InitialHeight;

        ///<summary>
        ///Static control rendering property which is shared by chart gallery panels and chart type panels
        ///</summary>
        internal static ControlRendering ControlRendering
        {
            get
            {
                return controlRendering;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            //To show the vertical scrollbar in the gallery.
            if (this.HostPanelHeight < this.ClientSize.Height)
                this.Height = this.HostPanelHeight;

            // If the sections needed less than the client height, the control has just been shrunk
            // to their total height. The host panel is then fitted one pixel inside each edge,
            // which keeps the outline from OnPaint visible.
            this.hostPanel.Size = new Size(this.Size.Width - 2, this.Size.Height - 2);
            this.hostPanel.Location = new Point(1, 1);

            this.LayoutSubPanels();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // One is subtracted from each size because a one-pixel pen draws a rectangle one pixel
            // wider and taller than its stated size; without it, the right and bottom lines would
            // fall outside the control.
            var rect = new Rectangle(0, 0,
                    this.Bounds.Width - 1, this.Bounds.Height - 1);
            using (Pen outlinePen = new System.Drawing.Pen(BaseChartGalleryPanel.ControlRendering.Colors.SelectedText, 1))
            {
                e.Graphics.DrawRectangle(outlinePen, rect);
            }
        }
    }
}
