/*
 * Provides a toolbar control that edits a ChartArea's projection and lighting through a 3D toggle
 * button and two drop-downs, one for viewpoint and projection and one for light direction.
 * InitFrom loads an area into the hosted editors and remembers it. Toggling 3D or closing either
 * drop-down calls storeTo, which writes the toolbar state back to that remembered area.
 * SetCanvasFactory hands the same drawing factory to both hosted editors.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars {
    #region Using directives.

    using Controls;
    using GrapeCity.ActiveReports.Chart.Graphics;
    using GrapeCity.ActiveReports.Chart.Win.Globalization;
    using GrapeCity.ActiveReports.Chart.Win.Dpi;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

    #endregion

    internal class ToolBarChartView:UserControl {
        private Container components;
        private ToolStrip tbarLightAndViewpoint;
        private ToolStripSeparator separator1;
        private ToolStripSeparator separator3;
        private ToolStripButton tb3D;
        private ToolStripSeparator separator2;
        private ToolStripDropDownButton projectionDropDownButton;
        private ToolStripDropDownButton lightDropDownButton;
        private ChartArea currentArea;
        /// <summary>
        /// True only while InitFrom sets the 3D check, so that tb3D_CheckedChanged skips storeTo
        /// during loading.
        /// </summary>
        private bool initializing;
        /// <summary>
        /// Created by field initializers so both drop-downs exist before the constructor attaches
        /// them to their buttons.
        /// </summary>
        private ProjectionToolBtn dropDownProjection = new ProjectionToolBtn();
        private LightToolBtn dropDownLight = new LightToolBtn();
        #region Construction
        public ToolBarChartView() {
            InitializeComponent();
            Font = DefaultFontFactory.DefaultWinFormsFont;
            LocalizeComponent();

            tbarLightAndViewpoint.Renderer = new ToolBarRenderer();
            // Sizes the control to the toolbar's height.
            Height = tbarLightAndViewpoint.Height;
            var imageList = new ImageList() {
                ImageSize = new Size(1, 16),
            };
            tbarLightAndViewpoint.ImageList = imageList;

            // Attaching the drop-downs lets each button open its hosted editor.
            projectionDropDownButton.DropDown = dropDownProjection;
            lightDropDownButton.DropDown = dropDownLight;
        }

        internal void SetCanvasFactory(Func<Graphics, Canvas> canvasFactory) {
            dropDownProjection.SetCanvasFactory(canvasFactory);
            dropDownLight.SetCanvasFactory(canvasFactory);
        }

        void LocalizeComponent() {
            tb3D.Text = strings.Projection3D;
            tb3D.Font = Font;
            tb3D.ToolTipText = strings.Projection3DToolTip;
            tb3D.Font = Font;
            projectionDropDownButton.Text = strings.Projection;
            projectionDropDownButton.Font = Font;
            projectionDropDownButton.ToolTipText = strings.ProjectionToolTip;
            projectionDropDownButton.Font = Font;
            lightDropDownButton.Text = strings.LightAndViewpoint;
            lightDropDownButton.Font = Font;
            lightDropDownButton.ToolTipText = strings.LightAndViewpointToolTip;
            lightDropDownButton.Font = Font;
        }
        #endregion

        #region Displaying
        public void InitFrom(ChartArea ctl) {
            currentArea = ctl;
            dropDownLight.Control.InitFrom(ctl.Light);
            dropDownProjection.Control.InitFrom(ctl);
            // Any projection type other than Orthogonal counts as 3D. Setting Checked raises
            // CheckedChanged, which does not store back to the area while it is being displayed.
            initializing = true;
            try {
                tb3D.Checked = ctl.Projection.ProjectionType != ProjectionType.Orthogonal;
            } finally {
                initializing = false;
            }
            // CheckedChanged fires only when the value actually changes, so this line keeps the
            // drop-down's enabled state in step even when the check stays the same.
            dropDownProjection.Enabled = tb3D.Checked;
        }

        /// <summary>
        /// Checked maps to ProjectionType.Low and unchecked maps to Orthogonal. The light settings
        /// are always stored. The projection editor's values are stored only in 3D, so an unchecked
        /// button leaves them untouched.
        /// </summary>
        void storeTo(ChartArea ctl) {
            var pr = ctl.Projection;
            pr.ProjectionType = tb3D.Checked ?
                ProjectionType.Low : ProjectionType.Orthogonal;

            dropDownLight.Control.StoreTo(ctl);

            if(ctl.Projection.ProjectionType != ProjectionType.Orthogonal)
                dropDownProjection.Control.StoreTo(ctl);
        }
        #endregion

        protected override void Dispose(bool disposing) {
            if(disposing) {
                if(components != null) components.Dispose();
            }
            // Drops the reference to the edited area whether or not disposing is true.
            currentArea = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the strip in this order: separator, 3D button, separator, projection drop-down,
        /// separator, light drop-down. CheckOnClick makes the 3D button toggle itself, which raises
        /// CheckedChanged.
        /// </summary>
        void InitializeComponent() {
            var resources = new ComponentResourceManager(typeof(ToolBarChartView));
            tbarLightAndViewpoint = new ToolStrip();
            separator1 = new ToolStripSeparator();
            tb3D = new ToolStripButton();
            separator2 = new ToolStripSeparator();
            projectionDropDownButton = new ToolStripDropDownButton();
            separator3 = new ToolStripSeparator();
            lightDropDownButton = new ToolStripDropDownButton();
            tbarLightAndViewpoint.SuspendLayout();
            SuspendLayout();
            resources.ApplyResources(tbarLightAndViewpoint, ResourceLoader.LookupData(33656));
            tbarLightAndViewpoint.Items.AddRange(new ToolStripItem[] {
                separator1,
                tb3D,
                separator2,
                projectionDropDownButton,
                separator3,
                lightDropDownButton});
            tbarLightAndViewpoint.Name = ResourceLoader.LookupData(33656);
            separator1.Name = ResourceLoader.LookupData(33603);
            resources.ApplyResources(separator1, ResourceLoader.LookupData(33603));
            tb3D.CheckOnClick = true;
            tb3D.Name = ResourceLoader.LookupData(33724);
            resources.ApplyResources(tb3D, ResourceLoader.LookupData(33724));
            tb3D.CheckedChanged += new EventHandler(tb3D_CheckedChanged);
            separator2.Name = ResourceLoader.LookupData(33707);
            resources.ApplyResources(separator2, ResourceLoader.LookupData(33707));
            projectionDropDownButton.Name = ResourceLoader.LookupData(33669);
            resources.ApplyResources(projectionDropDownButton, ResourceLoader.LookupData(33669));
            projectionDropDownButton.DropDownClosed += new EventHandler(projectionDropDownButton_DropDownClosed);
            separator3.Name = ResourceLoader.LookupData(33775);
            resources.ApplyResources(separator3, ResourceLoader.LookupData(33775));
            lightDropDownButton.Name = ResourceLoader.LookupData(33755);
            resources.ApplyResources(lightDropDownButton, ResourceLoader.LookupData(33755));
            lightDropDownButton.DropDownClosed += new EventHandler(lightDropDownButton_DropDownClosed);
            Controls.Add(tbarLightAndViewpoint);
            Name = ResourceLoader.LookupData(32788);
            resources.ApplyResources(this, ResourceLoader.LookupData(32883));
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96f, 96f);
            tbarLightAndViewpoint.ResumeLayout(false);
            tbarLightAndViewpoint.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Enables the projection drop-down only in 3D and invalidates the strip so it repaints,
        /// then commits the change unless InitFrom is running.
        /// </summary>
        void tb3D_CheckedChanged(object sender, EventArgs e) {
            projectionDropDownButton.Enabled = tb3D.Checked;
            tbarLightAndViewpoint.Invalidate();
            if(!initializing)
                storeTo(currentArea);
        }

        /// <summary>
        /// Closing the drop-down commits whatever the user changed in the hosted editor.
        /// </summary>
        void projectionDropDownButton_DropDownClosed(object sender, EventArgs e) {
            storeTo(currentArea);
        }

        void lightDropDownButton_DropDownClosed(object sender, EventArgs e) {
            storeTo(currentArea);
        }

        /// <summary>
        /// A drop-down that hosts a LightDirCtl through a ToolStripControlHost. The Control
        /// property exposes the editor so the toolbar can call InitFrom and StoreTo on it.
        /// </summary>
        private class LightToolBtn:ToolStripDropDown {
            private LightDirCtl control = new LightDirCtl();

            public LightToolBtn() {
                Items.Add(new ToolStripControlHost(control));
            }

            internal void SetCanvasFactory(Func<Graphics, Canvas> canvasFactory) {
                control.SetCanvasFactory(canvasFactory);
            }

            public LightDirCtl Control => control;
        }

        /// <summary>
        /// Works the same way as LightToolBtn, but hosts a ViewPointProjectionCtl.
        /// </summary>
        private class ProjectionToolBtn:ToolStripDropDown {
            private ViewPointProjectionCtl control = new ViewPointProjectionCtl();

            public ProjectionToolBtn() {
                Items.Add(new ToolStripControlHost(control));
            }

            internal void SetCanvasFactory(Func<Graphics, Canvas> canvasFactory) {
                control.SetCanvasFactory(canvasFactory);
            }

            public ViewPointProjectionCtl Control => control;
        }
    }
}
