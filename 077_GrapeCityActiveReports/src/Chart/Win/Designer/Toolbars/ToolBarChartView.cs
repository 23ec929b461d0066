using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.Internal2;

using ProjectionType = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars
{
    #region ToolBarChartView
    /// <summary>
    /// ToolBarChartView.
    /// </summary>
    internal class ToolBarChartView : UserControl
    {
        #region Variables

        /// <summary>
        /// Designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Toolbar.
        /// </summary>
        private ToolStrip tbarLightAndViewpoint;
        /// <summary>
        /// Separators.
        /// </summary>
        private ToolStripSeparator _1;
        private ToolStripSeparator _2;
        /// <summary>
        /// 3D button.
        /// </summary>
        private ToolStripButton tb3D;
        private ToolStripSeparator _11;
        /// <summary>
        /// Drop down buttons.
        /// </summary>
        private ToolStripDropDownButton projectionDropDownButton;
        private ToolStripDropDownButton lightDropDownButton;

        /// <summary>
        /// Drop down forms.
        /// </summary>
        private ProjectionToolBtn dropDownProjection = new ProjectionToolBtn();
        private LightToolBtn dropDownLight = new LightToolBtn();

        #endregion

        #region Constructors

        /// <summary>
        /// ToolBarChartView.
        /// </summary>
        public ToolBarChartView()
        {
            InitializeComponent();

            this.Font = DefaultFontFactory.DefaultWinFormsFont;
            LocalizeComponent();

            tbarLightAndViewpoint.Renderer = new Dpi.ToolBarRenderer();
            this.Height = tbarLightAndViewpoint.Height;

            System.Windows.Forms.ImageList il = new System.Windows.Forms.ImageList();
            il.ImageSize = new Size(1,16);
            tbarLightAndViewpoint.ImageList = il;

            // Attach forms.
            projectionDropDownButton.DropDown = dropDownProjection;
            lightDropDownButton.DropDown = dropDownLight;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// LocalizeComponent.
        /// </summary>
        private void LocalizeComponent()
        {
            tb3D.Text = Globalization.strings.ToolBarChartViewTb3DText;
            // The font is set after the text and again after the tooltip, so each button uses the
            // control's default font instead of the one from resources.
            tb3D.Font = this.Font;
            tb3D.ToolTipText = Globalization.strings.ToolBarChartViewTb3DToolTipText;
            tb3D.Font = this.Font;
            projectionDropDownButton.Text = Globalization.strings.ToolBarChartViewTbProjectionText;
            projectionDropDownButton.Font = this.Font;
            projectionDropDownButton.ToolTipText = Globalization.strings.ToolBarChartViewTbProjectionToolTipText;
            projectionDropDownButton.Font = this.Font;
            lightDropDownButton.Text = Globalization.strings.ToolBarChartViewTbLightText;
            lightDropDownButton.Font = this.Font;
            lightDropDownButton.ToolTipText = Globalization.strings.ToolBarChartViewTbLightToolTipText;
            lightDropDownButton.Font = this.Font;
        }
        #endregion

        #region Public properties & methods

        /// <summary>
        /// Set<see cref="Canvas"/> factory.
        /// </summary>
        /// <param name="canvasFactory">Factory method to create <see cref="Canvas"/>.
        /// Parameter is the graphics for the canvas.</param>
        internal void SetCanvasFactory(Func<System.Drawing.Graphics,Canvas> canvasFactory)
        {
            dropDownProjection.SetCanvasFactory(canvasFactory);
            dropDownLight.SetCanvasFactory(canvasFactory);
        }

        /// <summary>
        /// Initialize from.
        /// </summary>
        /// <param name="ctl"></param>
        public void InitFrom(ChartArea ctl)
        {
            // The area is kept by reference, and later toolbar changes write straight into it.
            currentArea = ctl;

            dropDownLight.Control.InitFrom(ctl.Light);
            dropDownProjection.Control.InitFrom(ctl);
            // Any projection type other than Identical counts as 3D. Setting Checked here raises
            // tb3D_CheckedChanged, which stores straight back into ctl.
            tb3D.Checked = ctl.Projection.ProjectionType != ProjectionType.Identical;
            // This enables the drop down form itself, while tb3D_CheckedChanged enables the
            // toolbar button.
            dropDownProjection.Enabled = tb3D.Checked;
        }

        /// <summary>
        /// Current data  object.
        /// </summary>
        private ChartArea currentArea;

        /// <summary>
        /// Store to.
        /// </summary>
        /// <param name="ctl"></param>
        private void storeTo(ChartArea ctl)
        {
            // Turning 3D on always resets the type to Orthogonal. The projection control's
            // StoreTo then runs after it and can replace that type with its own.
            ctl.Projection.ProjectionType = tb3D.Checked ? ProjectionType.Orthogonal : ProjectionType.Identical;
            dropDownLight.Control.StoreTo(ctl);
            // The projection settings are kept only while 3D is on, so turning it off leaves the
            // stored view parameters untouched.
            if (ctl.Projection.ProjectionType != ProjectionType.Identical) dropDownProjection.Control.StoreTo(ctl);
        }
        #endregion

        #region Child Types
        /// <summary>
        /// Projection toolbar button.
        /// </summary>
        private class ProjectionToolBtn : ToolStripDropDown
        {
            /// <summary>
            /// Control.
            /// </summary>
            ViewPointProjectionCtl control = new ViewPointProjectionCtl();

            /// <summary>
            /// Constructor.
            /// </summary>
            public ProjectionToolBtn()
            {
                // The editor is hosted as the only item, so the drop down's size follows the
                // control's size.
                Items.Add(new ToolStripControlHost(control));
            }

            /// <summary>
            /// Set<see cref="Canvas"/> factory.
            /// </summary>
            /// <param name="canvasFactory">Factory method to create <see cref="Canvas"/>.
            /// Parameter is the graphics for the canvas.</param>
            internal void SetCanvasFactory(Func<System.Drawing.Graphics,Canvas> canvasFactory)
            {
                control.SetCanvasFactory(canvasFactory);
            }

            /// <summary>
            /// Control.
            /// </summary>
            public ViewPointProjectionCtl Control
            {
                get
                {
                    return control;
                }
            }
        }

        /// <summary>
        /// Light toolbar button.
        /// </summary>
        private class LightToolBtn : ToolStripDropDown
        {
            /// <summary>
            /// Control.
            /// </summary>
            LightDirCtl control = new LightDirCtl();

            /// <summary>
            /// Constructor.
            /// </summary>
            public LightToolBtn()
            {
                Items.Add(new ToolStripControlHost(control));
            }

            /// <summary>
            /// Set<see cref="Canvas"/> factory.
            /// </summary>
            /// <param name="canvasFactory">Factory method to create <see cref="Canvas"/>.
            /// Parameter is the graphics for the canvas.</param>
            internal void SetCanvasFactory(Func<System.Drawing.Graphics,Canvas> canvasFactory)
            {
                control.SetCanvasFactory(canvasFactory);
            }

            /// <summary>
            /// Control.
            /// </summary>
            public LightDirCtl Control
            {
                get
                {
                    return control;
                }
            }
        }
        #endregion

        #region Clean up code

        /// <summary>
        /// Clean up.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The reference is dropped so the disposed toolbar does not keep the chart area
                // alive.
                currentArea = null;
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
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
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF( 96, 96 );
            this.tbarLightAndViewpoint.ResumeLayout(false);
            this.tbarLightAndViewpoint.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// TB3D_CheckedChanged.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tb3D_CheckedChanged(object sender, System.EventArgs e)
        {
            projectionDropDownButton.Enabled = tb3D.Checked;
            tbarLightAndViewpoint.Invalidate();
            // Changes are written at once. The handler assumes InitFrom has already set
            // currentArea.
            storeTo(currentArea);
        }

        /// <summary>
        /// ProjectionDropDownButton_DropDownClosed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void projectionDropDownButton_DropDownClosed(object sender, System.EventArgs e)
        {
            // Projection and light edits are saved only when their drop down closes, not while the
            // user is dragging inside it.
            storeTo(currentArea);
        }

        /// <summary>
        /// LightDropDownButton_DropDownClosed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lightDropDownButton_DropDownClosed(object sender, System.EventArgs e)
        {
            storeTo(currentArea);
        }
        #endregion
    }
    #endregion
}
