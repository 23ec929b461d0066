/*
 * A context menu offering three mouse modes: pan, copy-select and snapshot. The constructor first
 * builds the items, then in Modern mode swaps in modern icons and fixes each item's size at
 * DPI-scaled dimensions, and finally applies localized text and tooltips. BindToModel ties each
 * item's check mark to the toolbar model's MouseMode and pairs each item with SetMouseMode for its
 * own mode. The colouring interface exposes the three items' elements and installs a shared
 * renderer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Globalization;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    internal class MouseModeContextMenu : ContextMenuStrip, IMouseModeContextMenu, IColorableControl
    {
        public MouseModeContextMenu(UITheme mode)
        {
            // InitializeComponent must run first because it creates the three items that the rest
            // of the constructor modifies.
            InitializeComponent();

            if (mode == UITheme.Modern)
            {
                this.tsbPanMode.Image = Resources.CmdIcon_MouseModePan_modern;
                this.tsbSnapshot.Image = Resources.CmdIcon_MouseModeSnapshot_modern;
                this.tsbCopySelect.Image = Resources.CmdIcon_MouseModeCopySelect_modern;
                foreach (var item in this.Items.OfType<ToolStripMenuItem>())
                {
                    item.AutoSize = false;
                    // AutoSize is turned off so that the 210 by 32 size, scaled to the current
                    // DPI, is kept. Image scaling is turned off because each image is pre-scaled
                    // on the next lines instead.
                    item.Size = DpiScaler.ScaleToCurrentDpi(new Size(210, 32));
                    item.ImageScaling = ToolStripItemImageScaling.None;
                    item.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                    item.Image = DpiScaler.ScaleToCurrentDpi(item.Image, item.Image.Size);
                }
            }

            // Running localization last lets these strings replace any text set while the items
            // were built.
            LocalizeComponent();
        }

        private void LocalizeComponent()
        {
            this.tsbCopySelect.ToolTipText = strings.MouseModeContextMenu_tsbCopySelectToolTipText;
            this.tsbCopySelect.Text = strings.MouseModeContextMenu_tsbCopySelectText;
            this.tsbPanMode.ToolTipText = strings.MouseModeContextMenu_tsbPanModeToolTipText;
            this.tsbPanMode.Text = strings.MouseModeContextMenu_tsbPanModeText;
            this.tsbSnapshot.ToolTipText = strings.MouseModeContextMenu_tsbSnapshotToolTipText;
            this.tsbSnapshot.Text = strings.MouseModeContextMenu_tsbSnapshotText;
        }

        public void BindToModel(ToolbarViewModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            // Each lambda checks only when the model's MouseMode equals the item's own mode, so at
            // most one of the three items appears checked at a time.
            this.tsbPanMode.Bind(model, m => m.MouseMode, (btn, mode) => btn.Checked = mode == MouseMode.Pan);
            this.tsbPanMode.Bind(model.SetMouseMode, MouseMode.Pan);

            this.tsbSnapshot.Bind(model, m => m.MouseMode, (btn, mode) => btn.Checked = mode == MouseMode.Snapshot);
            this.tsbSnapshot.Bind(model.SetMouseMode, MouseMode.Snapshot);

            this.tsbCopySelect.Bind(model, m => m.MouseMode, (btn, mode) => btn.Checked = mode == MouseMode.CopySelect);
            this.tsbCopySelect.Bind(model.SetMouseMode, MouseMode.CopySelect);
        }

        public IEnumerable<ColorableElement> GetElements()
        {
            // Besides returning the elements, this call switches the menu to the shared
            // ColorableToolStrip renderer.
            this.Renderer = ColorableToolStrip.Instance;
            return this.tsbPanMode.GetComponentElements()
                       .Concat(this.tsbCopySelect.GetComponentElements())
                       .Concat(this.tsbSnapshot.GetComponentElements())
                       ;
        }

        public IEnumerable<IColorableControl> GetChildControls()
        {
            // The menu has no child controls to colour; its items are covered by GetElements.
            return Enumerable.Empty<IColorableControl>();
        }

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public Action<IColorableControl> ReApplyColors { get; set; }

        private System.ComponentModel.IContainer components;
        private ToolStripMenuItem tsbPanMode;
        private ToolStripMenuItem tsbCopySelect;
        private ToolStripMenuItem tsbSnapshot;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Images are assigned here before the resource settings are applied. In Modern mode the
        /// constructor later overwrites them with the modern icons.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MouseModeContextMenu));
            this.tsbPanMode = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbCopySelect = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbSnapshot = new System.Windows.Forms.ToolStripMenuItem();
            this.SuspendLayout();
            // 
            // tsbPanMode
            // 
            this.tsbPanMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
            this.tsbPanMode.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_MouseModePan;
            resources.ApplyResources(this.tsbPanMode, "tsbPanMode");
            this.tsbPanMode.Name = "tsbPanMode";
            // 
            // tsbCopySelect
            // 
            this.tsbCopySelect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
            this.tsbCopySelect.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_MouseModeCopySelect;
            resources.ApplyResources(this.tsbCopySelect, "tsbCopySelect");
            this.tsbCopySelect.Name = "tsbCopySelect";
            // 
            // tsbSnapshot
            // 
            this.tsbSnapshot.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
            this.tsbSnapshot.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_MouseModeSnapshot;
            resources.ApplyResources(this.tsbSnapshot, "tsbSnapshot");
            this.tsbSnapshot.Name = "tsbSnapshot";
            // 
            // MouseModeContextMenu
            // 
            this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbPanMode,
            this.tsbCopySelect,
            this.tsbSnapshot});
            this.ResumeLayout(false);

        }
    }
}
