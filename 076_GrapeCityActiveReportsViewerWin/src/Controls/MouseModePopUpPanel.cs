/*
 * Pop-up panel with three flat buttons for choosing the viewer's mouse mode. Each button is shown
 * active when the toolbar view model's MouseMode matches it. A click runs the toolbar's
 * SetMouseMode command with that button's mode and then calls ClickAction if one is set.
 * InitializeComponent sets the button image size, image position and text offset, and
 * OnHandleCreated rescales them once for each new window handle.
 */
using GrapeCity.ActiveReports.Viewer.Win.Views;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.Viewer.Common.Model;
using df = GrapeCity.ActiveReports.Viewer.Win.Internal.DpiHelper;
using static GrapeCity.ActiveReports.Viewer.Common.Internal.BindingExtensions;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    internal class MouseModePopUpPanel : PopUpPanel
    {
        private Viewer _viewer;
        /// <summary>
        /// Optional callback that runs after a button changes the mode; it may be null.
        /// </summary>
        internal Action ClickAction;
        private IContainer components;
        private Panel panel1;
        private ToolHoverButton snapshotModeBtn;
        private ToolHoverButton selectionModeBtn;
        private ToolHoverButton panModeBtn;
        /// <summary>
        /// The handle for which Scale last ran; IntPtr.Zero means Scale has not run yet.
        /// </summary>
        IntPtr _lastHandle = IntPtr.Zero;

        public MouseModePopUpPanel(Viewer viewer)
        {
            _viewer = viewer;
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;

            panModeBtn.blockClick = true;
            selectionModeBtn.blockClick = true;
            snapshotModeBtn.blockClick = true;

            // Names and modes do not match one to one: selectionModeBtn stands for CopyMode and
            // snapshotModeBtn for SelectionMode, both here and in the click handlers.
            panModeBtn.Bind(_viewer.ViewModel.Toolbar, m => m.MouseMode, (btn, mode) => btn.Active = (mode == MouseMode.Pan));
            snapshotModeBtn.Bind(_viewer.ViewModel.Toolbar, m => m.MouseMode, (btn, mode) => btn.Active = (mode == MouseMode.SelectionMode));
            selectionModeBtn.Bind(_viewer.ViewModel.Toolbar, m => m.MouseMode, (btn, mode) => btn.Active = (mode == MouseMode.CopyMode));
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // A control's handle can be created more than once. Scale runs only when the handle
            // differs from the last one seen, and never in the designer.
            if (Handle == _lastHandle)
            {
                return;
            }

            _lastHandle = Handle;
            if (!DesignMode)
            {
                Scale();
            }
        }

        /// <summary>
        /// Each value is read back from the button and replaced, so a later run starts from the
        /// previous run's result rather than from the InitializeComponent values.
        /// </summary>
        private void Scale()
        {
            panModeBtn.ImageSize = df.Scale(this, panModeBtn.ImageSize);
            panModeBtn.ImagePosition = new Point(df.Scale(this, panModeBtn.ImagePosition.X), df.Scale(this, panModeBtn.ImagePosition.Y));
            panModeBtn.HorizontalTextOffset = df.Scale(this, panModeBtn.HorizontalTextOffset);

            selectionModeBtn.ImageSize = df.Scale(this, selectionModeBtn.ImageSize);
            selectionModeBtn.ImagePosition = new Point(df.Scale(this, selectionModeBtn.ImagePosition.X), df.Scale(this, selectionModeBtn.ImagePosition.Y));
            selectionModeBtn.HorizontalTextOffset = df.Scale(this, selectionModeBtn.HorizontalTextOffset);

            snapshotModeBtn.ImageSize = df.Scale(this, snapshotModeBtn.ImageSize);
            snapshotModeBtn.ImagePosition = new Point(df.Scale(this, snapshotModeBtn.ImagePosition.X), df.Scale(this, snapshotModeBtn.ImagePosition.Y));
            snapshotModeBtn.HorizontalTextOffset = df.Scale(this, snapshotModeBtn.HorizontalTextOffset);
        }

        private void panModeBtn_Click(object sender, EventArgs e)
        {
            _viewer.ViewModel.Toolbar.SetMouseMode.Execute(MouseMode.Pan);
            ClickAction?.Invoke();
        }

        private void selectionModeBtn_Click(object sender, EventArgs e)
        {
            _viewer.ViewModel.Toolbar.SetMouseMode.Execute(MouseMode.CopyMode);
            ClickAction?.Invoke();
        }

        private void snapshotModeBtn_Click(object sender, EventArgs e)
        {
            _viewer.ViewModel.Toolbar.SetMouseMode.Execute(MouseMode.SelectionMode);
            ClickAction?.Invoke();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// All three buttons share the same unscaled layout: a 24 by 24 image at (10, 7) with text
        /// starting 40 pixels in, which Scale adjusts once the handle exists.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MouseModePopUpPanel));
            panel1 = new Panel();
            snapshotModeBtn = new ToolHoverButton();
            selectionModeBtn = new ToolHoverButton();
            panModeBtn = new ToolHoverButton();
            panel1.SuspendLayout();
            SuspendLayout();

            // panel1
            resources.ApplyResources(panel1, "panel1");
            panel1.BackColor = Color.FromArgb(241, 241, 241);
            panel1.Controls.Add(snapshotModeBtn);
            panel1.Controls.Add(selectionModeBtn);
            panel1.Controls.Add(panModeBtn);
            panel1.Name = "panel1";

            // snapshotModeBtn
            snapshotModeBtn.Active = false;
            snapshotModeBtn.Image = Properties.Resources.CmdIcon_FlatMouseModeSnapshot;
            snapshotModeBtn.ActiveColor = Color.FromArgb(175, 175, 175);
            snapshotModeBtn.ActiveFontColor = Color.Empty;
            resources.ApplyResources(snapshotModeBtn, "snapshotModeBtn");
            snapshotModeBtn.FlatAppearance.BorderSize = 0;
            snapshotModeBtn.HoverColor = Color.FromArgb(216, 216, 216);
            snapshotModeBtn.IsTextShown = true;
            snapshotModeBtn.Name = "snapshotModeBtn";
            snapshotModeBtn.NonActiveColor = Color.Empty;
            snapshotModeBtn.NonActiveFontColor = Color.Empty;
            snapshotModeBtn.UseVisualStyleBackColor = true;
            snapshotModeBtn.HorizontalTextOffset = 40;
            snapshotModeBtn.ImagePosition = new Point(10, 7);
            snapshotModeBtn.ImageSize = new Size(24, 24);
            snapshotModeBtn.Click += new EventHandler(snapshotModeBtn_Click);

            // selectionModeBtn
            selectionModeBtn.Active = false;
            selectionModeBtn.Image = Properties.Resources.CmdIcon_FlatMouseModeCopySelect;
            selectionModeBtn.ActiveColor = Color.FromArgb(175, 175, 175);
            selectionModeBtn.ActiveFontColor = Color.Empty;
            resources.ApplyResources(selectionModeBtn, "selectionModeBtn");
            selectionModeBtn.FlatAppearance.BorderSize = 0;
            selectionModeBtn.HoverColor = Color.FromArgb(216, 216, 216);
            selectionModeBtn.IsTextShown = true;
            selectionModeBtn.Name = "selectionModeBtn";
            selectionModeBtn.NonActiveColor = Color.Empty;
            selectionModeBtn.NonActiveFontColor = Color.Empty;
            selectionModeBtn.UseVisualStyleBackColor = true;
            selectionModeBtn.HorizontalTextOffset = 40;
            selectionModeBtn.ImagePosition = new Point(10, 7);
            selectionModeBtn.ImageSize = new Size(24, 24);
            selectionModeBtn.Click += new EventHandler(selectionModeBtn_Click);

            // panModeBtn
            panModeBtn.Active = false;
            panModeBtn.Image = Properties.Resources.CmdIcon_FlatMouseModePan;
            panModeBtn.ActiveColor = Color.FromArgb(175, 175, 175);
            panModeBtn.ActiveFontColor = Color.Empty;
            resources.ApplyResources(panModeBtn, "panModeBtn");
            panModeBtn.FlatAppearance.BorderSize = 0;
            panModeBtn.HoverColor = Color.FromArgb(216, 216, 216);
            panModeBtn.IsTextShown = true;
            panModeBtn.Name = "panModeBtn";
            panModeBtn.NonActiveColor = Color.Empty;
            panModeBtn.NonActiveFontColor = Color.Empty;
            panModeBtn.UseVisualStyleBackColor = true;
            panModeBtn.HorizontalTextOffset = 40;
            panModeBtn.ImagePosition = new Point(10, 7);
            panModeBtn.ImageSize = new Size(24, 24);
            panModeBtn.Click += new EventHandler(panModeBtn_Click);

            // MouseModePopUpPanel
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.FromArgb(224, 224, 224);
            Controls.Add(panel1);
            Name = "MouseModePopUpPanel";
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
