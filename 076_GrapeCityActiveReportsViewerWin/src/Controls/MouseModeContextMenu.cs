/*
 * Context menu that offers the pan, copy-select and snapshot mouse modes as checkable items, which
 * both mirror and drive a toolbar view model. The constructor builds the items, gives them larger
 * images and a fixed item size for the Modern theme, and then sets localized text. BindToModel
 * connects the items to the model: each item is checked when MouseMode equals its mode, and
 * choosing it runs SetMouseMode with that mode. The binding handles are kept until Unsubscribe
 * disposes them, and GetElements hands the items to the theming code.
 */
using GrapeCity.ActiveReports.Viewer.Win.Globalization;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using df = GrapeCity.ActiveReports.Viewer.Win.Internal.DpiHelper;
using static GrapeCity.ActiveReports.Viewer.Common.Internal.BindingExtensions;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{

    internal class MouseModeContextMenu : ContextMenuStrip, IMouseModeContextMenu, IColorableControl
    {
        private IContainer components;
        private ToolStripMenuItem tsbPanMode;
        private ToolStripMenuItem tsbCopySelect;
        private ToolStripMenuItem tsbSnapshot;

        /// <summary>
        /// Holds the disposable handles from BindToModel; Unsubscribe disposes them but leaves the
        /// nulled slots in the list.
        /// </summary>
        List<IDisposable> _bindings = new List<IDisposable>();

        public MouseModeContextMenu(UITheme mode)
        {
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;

            // The Modern images replace the defaults from InitializeComponent before the loop
            // below, so the loop resizes and processes the Modern images.
            if (mode == UITheme.Modern)
            {
                tsbPanMode.Image = Properties.Resources.CmdIcon_MouseModePan_modern;
                tsbSnapshot.Image = Properties.Resources.CmdIcon_MouseModeSnapshot_modern;
                tsbCopySelect.Image = Properties.Resources.CmdIcon_MouseModeCopySelect_modern;

                foreach (var item in Items.OfType<ToolStripMenuItem>())
                {
                    var i = (ToolStripItem)item;
                    // AutoSize is turned off so the fixed 210 by 32 size passed through df.Scale
                    // is kept, and ImageScaling None stops the strip from resizing the image on
                    // its own.
                    i.AutoSize = false;
                    i.Size = df.Scale(new Size(210, 32));
                    i.ImageScaling = ToolStripItemImageScaling.None;
                    i.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                    i.Image = df.ScaleImage(i.Image);
                }
            }

            // Runs last so the localized Text and ToolTipText replace whatever
            // resources.ApplyResources assigned in InitializeComponent.
            LocalizeComponent();
        }

        private void LocalizeComponent()
        {
            tsbCopySelect.ToolTipText = ViewerStrings.MouseModeContextMenu_tsbCopySelectToolTipText;
            tsbCopySelect.Text = ViewerStrings.MouseModeContextMenu_tsbCopySelectText;
            tsbPanMode.ToolTipText = ViewerStrings.MouseModeContextMenu_tsbPanModeToolTipText;
            tsbPanMode.Text = ViewerStrings.MouseModeContextMenu_tsbPanModeText;
            tsbSnapshot.ToolTipText = ViewerStrings.MouseModeContextMenu_tsbSnapshotToolTipText;
            tsbSnapshot.Text = ViewerStrings.MouseModeContextMenu_tsbSnapshotText;
        }


        /// <summary>
        /// Passing null throws before any binding is made. Each call appends six more handles, so a
        /// second call without Unsubscribe leaves both sets of bindings in place.
        /// </summary>
        public void BindToModel(ToolbarViewModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            _bindings.AddRange(new IDisposable[]
            {
                tsbPanMode.Bind(model, m => m.MouseMode, (btn, mode) => btn.Checked = (mode == MouseMode.Pan)),
                tsbPanMode.Bind(model.SetMouseMode, MouseMode.Pan),

                tsbSnapshot.Bind(model, m => m.MouseMode, (btn, mode) => btn.Checked = (mode == MouseMode.SelectionMode)),
                tsbSnapshot.Bind(model.SetMouseMode, MouseMode.SelectionMode),

                tsbCopySelect.Bind(model, m => m.MouseMode, (btn, mode) => btn.Checked = (mode == MouseMode.CopyMode)),
                tsbCopySelect.Bind(model.SetMouseMode, MouseMode.CopyMode),
            });

        }

        /// <summary>
        /// Disposes every stored binding and nulls its slot; the null-conditional call makes a
        /// repeat call harmless, and the list keeps its length.
        /// </summary>
        public void Unsubscribe()
        {
            for (int i = 0; i < _bindings.Count; i++)
            {
                _bindings[i]?.Dispose();
                _bindings[i] = null;
            }
        }

        public IEnumerable<ColorableElement> GetElements()
        {
            // Every call has a side effect: it switches the menu to the shared ColorableToolStrip
            // renderer before collecting the elements.
            Renderer = ColorableToolStrip.Instance;
            // Concat is lazy, so the items' elements are read only when the caller enumerates, in
            // pan, copy-select, snapshot order.
            return
                tsbPanMode.GetComponentElements()
                .Concat(tsbCopySelect.GetComponentElements())
                .Concat(tsbSnapshot.GetComponentElements());
        }

        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Action<IColorableControl> ReApplyColors { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MouseModeContextMenu));
            tsbPanMode = new ToolStripMenuItem();
            tsbCopySelect = new ToolStripMenuItem();
            tsbSnapshot = new ToolStripMenuItem();
            SuspendLayout();

            tsbPanMode.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            tsbPanMode.Image = Properties.Resources.CmdIcon_MouseModePan;
            resources.ApplyResources(tsbPanMode, "tsbPanMode");
            tsbPanMode.Name = "tsbPanMode";

            tsbCopySelect.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            tsbCopySelect.Image = Properties.Resources.CmdIcon_MouseModeCopySelect;
            resources.ApplyResources(tsbCopySelect, "tsbCopySelect");
            tsbCopySelect.Name = "tsbCopySelect";

            tsbSnapshot.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            tsbSnapshot.Image = Properties.Resources.CmdIcon_MouseModeSnapshot;
            resources.ApplyResources(tsbSnapshot, "tsbSnapshot");
            tsbSnapshot.Name = "tsbSnapshot";

            Items.AddRange(new ToolStripItem[] { tsbPanMode, tsbCopySelect, tsbSnapshot });
            ResumeLayout(false);
        }
    }
}
