/*
 * Provides a chart-designer toolbar with a 3D toggle and two drop-downs, one hosting a
 * projection/viewpoint editor and one hosting a light-direction editor, bound to one ChartArea at
 * a time. InitFrom loads the area's projection and light settings into the editors and the toggle.
 * Afterwards, every toggle change and every drop-down close calls storeTo, which writes all the
 * current editor values back into that same area. SetCanvasFactory passes a drawing factory
 * through to both hosted editors.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars
{
    using System;
    using System.Windows.Forms;
    using Designer.Controls;
    using Globalization;
    using Win.GridSelection;

    /// <summary>
    /// ToolBar that let's user control control view settings
    /// </summary>
    internal class ToolBarChartView : UserControl
    {
        #region Fields (11)

        private System.ComponentModel.Container components;
        private ToolStrip tbarLightAndViewpoint;
        private System.Windows.Forms.ToolStripSeparator _1;
        private System.Windows.Forms.ToolStripSeparator _2;
        private ToolStripButton tb3D;
        private ToolStripSeparator _11;
        private ToolStripDropDownButton projectionDropDownButton;
        private ToolStripDropDownButton lightDropDownButton;
        private ChartArea currentArea;
        /// <summary>
        /// Each drop-down is built once with the toolbar and reused; its hosted editor control
        /// keeps its state between openings.
        /// </summary>
        private ProjectionToolBtn dropDownProjection = new ProjectionToolBtn();
        private LightToolBtn dropDownLight = new LightToolBtn();
        #endregion Fields

        /// <summary>
        /// Constructor
        /// </summary>
        public ToolBarChartView()
        {
            InitializeComponent();
            // The font is set before LocalizeComponent because that method copies this.Font onto
            // each toolbar item.
            Font = DefaultFontFactory.DefaultWinFormsFont;
            LocalizeComponent();

            tbarLightAndViewpoint.Renderer = new ToolStripRendererEx();
            // The user control is sized to the strip's height so no empty band shows below the
            // buttons.
            this.Height = tbarLightAndViewpoint.Height;

            ImageList im = new ImageList();
            // No images are ever added; only the list's image size is set for the strip.
            im.ImageSize = new System.Drawing.Size(1, 16);
            tbarLightAndViewpoint.ImageList = im;

            projectionDropDownButton.DropDown = dropDownProjection;
            lightDropDownButton.DropDown = dropDownLight;
        }

        /// <summary>
        /// Forwards the same factory to both hosted editors so they draw their previews with it.
        /// </summary>
        internal void SetCanvasFactory(Func<System.Drawing.Graphics, GrapeCity.ActiveReports.Chart.Graphics.Canvas> canvasFactory)
        {
            dropDownProjection.SetCanvasFactory(canvasFactory);
            dropDownLight.SetCanvasFactory(canvasFactory);
        }

        #region Methods (4)

        // Private Methods (4) 

        private void LocalizeComponent()
        {
            tb3D.Text = ResourceStrings.TBarLightAndViewpointTD;
            tb3D.Font = this.Font;
            tb3D.ToolTipText = ResourceStrings.TBarLightAndViewpointTDToolTip;
            tb3D.Font = this.Font;

            projectionDropDownButton.Text = ResourceStrings.TBarLightAndViewpointTB;
            projectionDropDownButton.Font = this.Font;
            projectionDropDownButton.ToolTipText = ResourceStrings.TBarLightAndViewpointTBToolTip;
            projectionDropDownButton.Font = this.Font;

            lightDropDownButton.Text = ResourceStrings.TBarLightAndViewpointTC;
            lightDropDownButton.Font = this.Font;
            lightDropDownButton.ToolTipText = ResourceStrings.TBarLightAndViewpointTCToolTip;
            lightDropDownButton.Font = this.Font;
        }

        /// <summary>
        /// Loads the area's settings into the editors; the handlers below write to whatever area
        /// was passed here, so this must run before the user interacts.
        /// </summary>
        public void InitFrom(ChartArea ctl)
        {
            // The area is stored before tb3D.Checked changes, because that change can raise
            // tb3D_CheckedChanged, which immediately stores into currentArea.
            currentArea = ctl;
            dropDownLight.Control.InitFrom(ctl.Light);
            dropDownProjection.Control.InitFrom(ctl);
            tb3D.Checked = ctl.Projection.ProjectionType != GrapeCity.ActiveReports.Chart.Graphics.ProjectionType.Default;
            dropDownProjection.Enabled = tb3D.Checked;
        }

        private void storeTo(ChartArea ctl)
        {
            // The toggle only distinguishes Default from non-Default, so any non-Default
            // projection type read in InitFrom is written back as Orthogonal.
            ctl.Projection.ProjectionType = tb3D.Checked
                ? GrapeCity.ActiveReports.Chart.Graphics.ProjectionType.Orthogonal
                : GrapeCity.ActiveReports.Chart.Graphics.ProjectionType.Default;
            dropDownLight.Control.StoreTo(ctl);
            // Projection settings are copied only in 3D mode; with the toggle off, only the light
            // settings and the Default type are written.
            if (ctl.Projection.ProjectionType != GrapeCity.ActiveReports.Chart.Graphics.ProjectionType.Default)
            {
                dropDownProjection.Control.StoreTo(ctl);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // Drops the reference so the disposed toolbar no longer holds the chart area.
                currentArea = null;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolBarChartView));
            this.tbarLightAndViewpoint = new System.Windows.Forms.ToolStrip();
            this._1 = new System.Windows.Forms.ToolStripSeparator();
            this.tb3D = new System.Windows.Forms.ToolStripButton();
            this._11 = new System.Windows.Forms.ToolStripSeparator();
            this.projectionDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this._2 = new System.Windows.Forms.ToolStripSeparator();
            this.lightDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.tbarLightAndViewpoint.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbarLightAndViewpoint
            // 
            resources.ApplyResources(this.tbarLightAndViewpoint, "tbarLightAndViewpoint");
            this.tbarLightAndViewpoint.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._1,
            this.tb3D,
            this._11,
            this.projectionDropDownButton,
            this._2,
            this.lightDropDownButton});
            this.tbarLightAndViewpoint.Name = "tbarLightAndViewpoint";
            // 
            // _1
            // 
            this._1.Name = "_1";
            resources.ApplyResources(this._1, "_1");
            // 
            // tb3D
            // 
            this.tb3D.CheckOnClick = true;
            this.tb3D.Name = "tb3D";
            resources.ApplyResources(this.tb3D, "tb3D");
            this.tb3D.CheckedChanged += new System.EventHandler(this.tb3D_CheckedChanged);
            // 
            // _11
            // 
            this._11.Name = "_11";
            resources.ApplyResources(this._11, "_11");
            // 
            // projectionDropDownButton
            // 
            this.projectionDropDownButton.Name = "projectionDropDownButton";
            resources.ApplyResources(this.projectionDropDownButton, "projectionDropDownButton");
            this.projectionDropDownButton.DropDownClosed += new System.EventHandler(this.projectionDropDownButton_DropDownClosed);
            // 
            // _2
            // 
            this._2.Name = "_2";
            resources.ApplyResources(this._2, "_2");
            // 
            // lightDropDownButton
            // 
            this.lightDropDownButton.Name = "lightDropDownButton";
            resources.ApplyResources(this.lightDropDownButton, "lightDropDownButton");
            this.lightDropDownButton.DropDownClosed += new System.EventHandler(this.lightDropDownButton_DropDownClosed);
            // 
            // ToolBarChartView
            // 
            this.Controls.Add(this.tbarLightAndViewpoint);
            this.Name = "ToolBarChartView";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.tbarLightAndViewpoint.ResumeLayout(false);
            this.tbarLightAndViewpoint.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// A drop-down panel that embeds the projection editor control as its only item through a
        /// ToolStripControlHost.
        /// </summary>
        private class ProjectionToolBtn : ToolStripDropDown
        {
            private ViewPointProjectionCtl control = new ViewPointProjectionCtl();

            public ProjectionToolBtn()
            {
                Items.Add(new ToolStripControlHost(control));
            }

            internal void SetCanvasFactory(Func<System.Drawing.Graphics, GrapeCity.ActiveReports.Chart.Graphics.Canvas> canvasFactory)
            {
                control.SetCanvasFactory(canvasFactory);
            }

            public ViewPointProjectionCtl Control
            {
                get { return control; }
            }
        }

        /// <summary>
        /// Same pattern as ProjectionToolBtn, but it hosts the light-direction editor.
        /// </summary>
        private class LightToolBtn : ToolStripDropDown
        {
            private LightDirCtl control = new LightDirCtl();

            public LightToolBtn()
            {
                Items.Add(new ToolStripControlHost(control));
            }

            internal void SetCanvasFactory(Func<System.Drawing.Graphics, GrapeCity.ActiveReports.Chart.Graphics.Canvas> canvasFactory)
            {
                control.SetCanvasFactory(canvasFactory);
            }

            public LightDirCtl Control
            {
                get { return control; }
            }
        }

        #endregion Methods

        #region Methods (3)

        // Private Methods (3) 

        private void tb3D_CheckedChanged(object sender, EventArgs e)
        {
            // Projection options only apply in 3D, so the drop-down is usable only while the
            // toggle is checked.
            this.projectionDropDownButton.Enabled = tb3D.Checked;

            this.tbarLightAndViewpoint.Invalidate();
            // Every toggle writes straight into the chart area, including toggles caused by
            // InitFrom.
            this.storeTo(currentArea);
        }

        private void projectionDropDownButton_DropDownClosed(object sender, EventArgs e)
        {
            // Edits made in a drop-down are committed only when it closes, not while the user
            // drags inside it.
            this.storeTo(currentArea);
        }

        private void lightDropDownButton_DropDownClosed(object sender, EventArgs e)
        {
            this.storeTo(currentArea);
        }

        #endregion Methods
    }
}
