using System.Linq;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Viewer.Win.Viewer;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DataMembers = GrapeCity.Viewer.Common.Model.DataMembers;
using StringConstants = GrapeCity.Viewer.Common.StringConstants;
namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	class FlatMouseModeContextMenu : ContextMenuStrip, IMouseModeContextMenu, IColorableControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		public FlatMouseModeContextMenu()
		{
			InitializeComponent();
		}

		public void BindToModel(ToolbarViewModel model)
		{
			if (model == null)
			{
				throw new ArgumentNullException(nameof(model));
			}
			tsbPanMode.Bind(model, m => m.MouseMode, (btn, mode) => { btn.Checked = mode == MouseMode.Pan; });
			tsbPanMode.Bind(model.SetMouseMode, MouseMode.Pan);
			tsbSnapshot.Bind(model, m => m.MouseMode, (btn, mode) => { btn.Checked = mode == MouseMode.Snapshot; });
			tsbSnapshot.Bind(model.SetMouseMode, MouseMode.Snapshot);
			tsbCopySelect.Bind(model, m => m.MouseMode, (btn, mode) => { btn.Checked = mode == MouseMode.CopySelect; });
			tsbCopySelect.Bind(model.SetMouseMode, MouseMode.CopySelect);
		}

		public IEnumerable<ColorableElement> GetElements()
		{
			Renderer = ColorableToolStrip.Instance;

			return tsbPanMode.GetComponentElements()
				.Concat(tsbCopySelect.GetComponentElements())
				.Concat(tsbSnapshot.GetComponentElements());
		}

		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		private FlatToolStripMenuItem tsbPanMode;
		private FlatToolStripMenuItem tsbCopySelect;
		private FlatToolStripMenuItem tsbSnapshot;

        public Action<IColorableControl> ReApplyColors { get; set; }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlatMouseModeContextMenu));
            tsbPanMode = new FlatToolStripMenuItem();
            tsbCopySelect = new FlatToolStripMenuItem();
            tsbSnapshot = new FlatToolStripMenuItem();
            SuspendLayout();
            // 
            // tsbPanMode
            // 
            tsbPanMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
            tsbPanMode.Image = Properties.Resources.CmdIcon_FlatMouseModePan;
            resources.ApplyResources(tsbPanMode, "tsbPanMode");
            tsbPanMode.Name = "tsbPanMode";
            tsbPanMode.Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            // 
            // tsbCopySelect
            // 
            tsbCopySelect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
            tsbCopySelect.Image = Properties.Resources.CmdIcon_FlatMouseModeCopySelect;
            resources.ApplyResources(tsbCopySelect, "tsbCopySelect");
            tsbCopySelect.Name = "tsbCopySelect";
            tsbCopySelect.Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            // 
            // tsbSnapshot
            // 
            tsbSnapshot.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
            tsbSnapshot.Image = Properties.Resources.CmdIcon_FlatMouseModeSnapshot;
            resources.ApplyResources(tsbSnapshot, "tsbSnapshot");
            tsbSnapshot.Name = "tsbSnapshot";
            tsbSnapshot.Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            // 
            // FlatMouseModeContextMenu
            // 
            Items.AddRange(new ToolStripItem[] { tsbPanMode, tsbCopySelect, tsbSnapshot });
            ImageScalingSize = new System.Drawing.Size(24, 24);
            BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
            Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            ResumeLayout(false);

        }

		#endregion
	}
}
