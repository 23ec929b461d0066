/*
 * Context menu that offers three mouse modes, pan, copy-select and snapshot, and keeps its check
 * marks in step with a toolbar view model. The constructor builds the items with their default
 * icons, swaps icons and sizing for the modern theme, then applies the localized text. BindToModel
 * links each item to the model in both directions: the model's mode sets the check mark, and a
 * click sets the mode. GetElements and GetChildControls let the theming code colour the menu.
 */
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Globalization;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	internal class MouseModeContextMenu : ContextMenuStrip, IMouseModeContextMenu, IColorableControl
	{
		private IContainer components;
		private ToolStripMenuItem tsbPanMode;
		private ToolStripMenuItem tsbCopySelect;
		private ToolStripMenuItem tsbSnapshot;
		/// <summary>
		/// Modern theme swaps in the modern icons, fixed 210x32 items and DPI scaling of both size
		/// and images.
		/// </summary>
		public MouseModeContextMenu(UITheme mode)
		{
			// Items must exist before the modern branch below replaces their images and sizes.
			InitializeComponent();
			if (mode == UITheme.Modern)
			{
				tsbPanMode.Image = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_MouseModePan_modern;
				tsbSnapshot.Image = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_MouseModeSnapshot_modern;
				tsbCopySelect.Image = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_MouseModeCopySelect_modern;
				// All three items are ToolStripMenuItem and each gets an image in
				// InitializeComponent, so item.Image is non-null inside this loop.
				foreach (var item in this.Items.OfType<ToolStripMenuItem>())
				{
					item.AutoSize = false;
					item.Size = DpiScaling.ScaleToCurrentDpi(new System.Drawing.Size(210, 32));
					item.ImageScaling = ToolStripItemImageScaling.None;
					item.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
					// Images are scaled here because ImageScaling is None above.
					item.Image = DpiScaling.ScaleToCurrentDpi(item.Image, item.Image.Size);
				}
			}
			// Runs after ApplyResources in InitializeComponent, so the localized strings override
			// any text set from resources.
			this.LocalizeComponent();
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
			// Checked before any Bind call, so a null model leaves no item half bound.
			if (model == null)
			{
				throw new System.ArgumentNullException(nameof(model));
			}

			// Each item's check mark follows the model's mouse mode, and clicking it sets that
			// mode, so only one item is checked at a time.
			tsbPanMode.Bind(model, m => m.MouseMode, (btn, mode) =>
			{
				btn.Checked = (mode == MouseMode.Pan);
			});
			// The click handler passes the fixed mode for this item to SetMouseMode.
			tsbPanMode.Bind(model.SetMouseMode, MouseMode.Pan);

			tsbSnapshot.Bind(model, m => m.MouseMode, (btn, mode) =>
			{
				btn.Checked = (mode == MouseMode.Snapshot);
			});
			tsbSnapshot.Bind(model.SetMouseMode, MouseMode.Snapshot);

			tsbCopySelect.Bind(model, m => m.MouseMode, (btn, mode) =>
			{
				btn.Checked = (mode == MouseMode.CopySelect);
			});
			tsbCopySelect.Bind(model.SetMouseMode, MouseMode.CopySelect);
		}

		public IEnumerable<ColorableElement> GetElements()
		{
			// Switches to the colourable renderer whenever elements are requested.
			Renderer = ColorableToolStrip.Instance;

			// Elements come in the order pan, copy-select, snapshot, which matches the item order
			// in the menu.
			return tsbPanMode.GetComponentElements().Concat(tsbCopySelect.GetComponentElements()).Concat(tsbSnapshot.GetComponentElements());
		}

		public IEnumerable<IColorableControl> GetChildControls()
		{
			// The menu hosts no child controls, so colouring stops at its own elements.
			return Enumerable.Empty<IColorableControl>();
		}

		public System.Action<IColorableControl> ReApplyColors { get; set; }

		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(MouseModeContextMenu));
			this.tsbPanMode = new ToolStripMenuItem();
			this.tsbCopySelect = new ToolStripMenuItem();
			this.tsbSnapshot = new ToolStripMenuItem();
			this.SuspendLayout();
			// 
			// tsbPanMode
			// 
			this.tsbPanMode.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
			this.tsbPanMode.Image = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_MouseModePan;
			resources.ApplyResources(this.tsbPanMode, "tsbPanMode");
			this.tsbPanMode.Name = "tsbPanMode";
			// 
			// tsbCopySelect
			// 
			this.tsbCopySelect.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
			this.tsbCopySelect.Image = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_MouseModeCopySelect;
			resources.ApplyResources(this.tsbCopySelect, "tsbCopySelect");
			this.tsbCopySelect.Name = "tsbCopySelect";
			// 
			// tsbSnapshot
			// 
			this.tsbSnapshot.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
			this.tsbSnapshot.Image = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_MouseModeSnapshot;
			resources.ApplyResources(this.tsbSnapshot, "tsbSnapshot");
			this.tsbSnapshot.Name = "tsbSnapshot";
			// 
			// MouseModeContextMenu
			// 
			this.Items.AddRange(new ToolStripItem[] {
            this.tsbPanMode,
            this.tsbCopySelect,
            this.tsbSnapshot});
			this.ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			// The container is disposed only when disposing and when it is non-null; the base call
			// runs in every case.
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
