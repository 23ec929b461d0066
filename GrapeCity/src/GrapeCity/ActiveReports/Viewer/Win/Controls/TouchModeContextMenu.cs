/*
 * Provides a three-button touch menu whose buttons select pan, copy-select or snapshot mouse mode
 * on a ToolbarViewModel. Each button's checked state follows the model's MouseMode.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	internal class TouchModeContextMenu : HorizontalToolStrip
	{
		private IContainer components;
		private HorizontalMenuItem tsbPanMode;
		private HorizontalMenuItem tsbCopySelect;
		private HorizontalMenuItem tsbSnapshot;

		public TouchModeContextMenu()
		{
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
		}


		public void BindToModel(ToolbarViewModel model)
		{
			if (model == null)
				throw new ArgumentNullException(nameof(model));

			// Each button gets two bindings. The first checks it only when MouseMode equals its
			// mode. The second pairs it with model.SetMouseMode and that mode.
			tsbPanMode.Bind(model, m => m.MouseMode, (btn, mode) => { btn.Checked = mode == MouseMode.Pan; });
			tsbPanMode.Bind(model.SetMouseMode, MouseMode.Pan);

			tsbSnapshot.Bind(model, m => m.MouseMode, (btn, mode) => { btn.Checked = mode == MouseMode.Snapshot; });
			tsbSnapshot.Bind(model.SetMouseMode, MouseMode.Snapshot);

			tsbCopySelect.Bind(model, m => m.MouseMode, (btn, mode) => { btn.Checked = mode == MouseMode.CopySelect; });
			tsbCopySelect.Bind(model.SetMouseMode, MouseMode.CopySelect);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(TouchModeContextMenu));
			this.tsbPanMode = new HorizontalToolStrip.HorizontalMenuItem();
			this.tsbCopySelect = new HorizontalToolStrip.HorizontalMenuItem();
			this.tsbSnapshot = new HorizontalToolStrip.HorizontalMenuItem();
			this.SuspendLayout();
			// 
			// tsbPanMode
			// 
			this.tsbPanMode.Image = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_MouseModePan_24px;
			resources.ApplyResources(this.tsbPanMode, "tsbPanMode");
			this.tsbPanMode.Name = "tsbPanMode";
			// 
			// tsbCopySelect
			// 
			this.tsbCopySelect.Image = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_MouseModeCopySelect_24px;
			resources.ApplyResources(this.tsbCopySelect, "tsbCopySelect");
			this.tsbCopySelect.Name = "tsbCopySelect";
			// 
			// tsbSnapshot
			// 
			this.tsbSnapshot.Image = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_MouseModeSnapshot_24px;
			resources.ApplyResources(this.tsbSnapshot, "tsbSnapshot");
			this.tsbSnapshot.Name = "tsbSnapshot";
			// 
			// TouchModeContextMenu
			// 
			this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbPanMode,
            this.tsbCopySelect,
            this.tsbSnapshot});
			this.ResumeLayout(false);

		}
		#endregion
	}
}
