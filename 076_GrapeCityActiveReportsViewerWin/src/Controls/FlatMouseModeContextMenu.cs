/*
 * Context menu with three mouse-mode items: pan, copy-select and snapshot. BindToModel links each
 * item to a ToolbarViewModel in two ways. The item's Checked state follows whether the model's
 * MouseMode equals that item's mode, and activating the item passes the same mode to SetMouseMode.
 * As a result, exactly the item matching the current mode shows as checked. GetElements switches
 * the menu to the shared colourable renderer and returns the items' colour targets for theming.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    internal class FlatMouseModeContextMenu : ContextMenuStrip, IMouseModeContextMenu, IColorableControl
    {
        public FlatMouseModeContextMenu()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null model throws before any binding is made.
        /// </summary>
        public void BindToModel(ToolbarViewModel model)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            // Each item gets two bindings: one that updates Checked from MouseMode, and one that
            // sends a fixed mode to SetMouseMode.
            tsbPanMode.Bind(
                model,
                m => m.MouseMode,
                (btn, mode) => btn.Checked = mode == MouseMode.PanMode);

            tsbPanMode.Bind(model.SetMouseMode, MouseMode.PanMode);

            // The snapshot item is tied to MouseMode.ZoomMode, not to a separate snapshot mode.
            tsbSnapshot.Bind(
                model,
                m => m.MouseMode,
                (btn, mode) => btn.Checked = mode == MouseMode.ZoomMode);

            tsbSnapshot.Bind(model.SetMouseMode, MouseMode.ZoomMode);

            tsbCopySelect.Bind(
                model,
                m => m.MouseMode,
                (btn, mode) => btn.Checked = mode == MouseMode.CopyMode);

            tsbCopySelect.Bind(model.SetMouseMode, MouseMode.CopyMode);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Action<IColorableControl> ReApplyColors { get; set; }

        public IEnumerable<ColorableElement> GetElements()
        {
            // Side effect on every call: the renderer is replaced with ColorableToolStrip.Instance
            // before the elements are returned.
            Renderer = ColorableToolStrip.Instance;
            return tsbPanMode.GetComponentElements()
                .Concat(tsbCopySelect.GetComponentElements())
                .Concat(tsbSnapshot.GetComponentElements())
                ;
        }

        /// <summary>
        /// The menu has no nested colourable controls.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        #region Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Each item shows its image with text, and images are scaled to 24x24 on a light grey
        /// background.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlatMouseModeContextMenu));
            this.tsbPanMode = new FlatToolStripMenuItem();
            this.tsbCopySelect = new FlatToolStripMenuItem();
            this.tsbSnapshot = new FlatToolStripMenuItem();
            this.SuspendLayout();
            // 
            // tsbPanMode
            // 
            this.tsbPanMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
            this.tsbPanMode.Image = Properties.Resources.CmdIcon_FlatMouseModePan;
            resources.ApplyResources(this.tsbPanMode, "tsbPanMode");
            this.tsbPanMode.Name = "tsbPanMode";
            this.tsbPanMode.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            // 
            // tsbCopySelect
            // 
            this.tsbCopySelect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
            this.tsbCopySelect.Image = Properties.Resources.CmdIcon_FlatMouseModeCopySelect;
            resources.ApplyResources(this.tsbCopySelect, "tsbCopySelect");
            this.tsbCopySelect.Name = "tsbCopySelect";
            this.tsbCopySelect.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            // 
            // tsbSnapshot
            // 
            this.tsbSnapshot.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
            this.tsbSnapshot.Image = Properties.Resources.CmdIcon_FlatMouseModeSnapshot;
            resources.ApplyResources(this.tsbSnapshot, "tsbSnapshot");
            this.tsbSnapshot.Name = "tsbSnapshot";
            this.tsbSnapshot.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            // 
            // FlatMouseModeContextMenu
            // 
            this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbPanMode,
            this.tsbCopySelect,
            this.tsbSnapshot});
            this.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private FlatToolStripMenuItem tsbPanMode;
        private FlatToolStripMenuItem tsbCopySelect;
        private FlatToolStripMenuItem tsbSnapshot;

        #endregion
    }
}
