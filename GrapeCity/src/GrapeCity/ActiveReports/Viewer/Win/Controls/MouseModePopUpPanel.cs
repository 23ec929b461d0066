/*
 * Lets the user pick the viewer's mouse mode from three buttons and shows which mode is current.
 * The constructor builds the controls and scales their image and text layout for DPI. It then
 * binds each button's Active flag to the toolbar view model's MouseMode. A click only runs the
 * view model's SetMouseMode command with that button's mode, then the optional ClickAction. The
 * marks change through the bindings once the view model reports the new mode.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
 
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
 
namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	/// <summary>
	/// Popup with the Pan, CopySelect and Snapshot mouse-mode buttons. It marks the button that
	/// matches the toolbar's current MouseMode.
	/// </summary>
	internal class MouseModePopUpPanel : PopUpPanel
	{
		/// <summary>
		/// Every binding and click handler reaches ViewModel.Toolbar through this viewer, so a null
		/// viewer makes the constructor throw at the first binding.
		/// </summary>
		private Viewer _viewer;
		/// <summary>
		/// All three buttons share this one callback, so it cannot tell which mode was chosen; if
		/// it is left null, a click only sets the mode.
		/// </summary>
		internal Action ClickAction;
 
		public MouseModePopUpPanel(Viewer viewer)
			: base()
		{
			_viewer = viewer;
			InitializeComponent();
			this.Font = DefaultFontFactory.ApplicationDefaultFont;
			panModeBtn.blockClick = true;
			selectionModeBtn.blockClick = true;
			snapshotModeBtn.blockClick = true;
			// Must run after InitializeComponent, because it converts the designer's unscaled
			// image size, image position and text offset. A second call would scale the already
			// scaled values again.
			Scale();
			// Each button is Active only for its own mode, so at most one is marked. If the mode
			// is none of the three, none is marked.
			BindingExtensions.Bind(panModeBtn, _viewer.ViewModel.Toolbar, m => m.MouseMode, (ToolHoverButton btn, GrapeCity.Viewer.Common.Model.MouseMode mode) => { btn.Active = mode == GrapeCity.Viewer.Common.Model.MouseMode.Pan; });
			BindingExtensions.Bind(snapshotModeBtn, _viewer.ViewModel.Toolbar, m => m.MouseMode, (ToolHoverButton btn, GrapeCity.Viewer.Common.Model.MouseMode mode) => { btn.Active = mode == GrapeCity.Viewer.Common.Model.MouseMode.Snapshot; });
			BindingExtensions.Bind(selectionModeBtn, _viewer.ViewModel.Toolbar, m => m.MouseMode, (ToolHoverButton btn, GrapeCity.Viewer.Common.Model.MouseMode mode) => { btn.Active = mode == GrapeCity.Viewer.Common.Model.MouseMode.CopySelect; });
		}
		/// <summary>
		/// X values use the horizontal factor and Y values the vertical one, because the two can
		/// differ.
		/// </summary>
		private void Scale()
		{
			panModeBtn.ImageSize = DpiScaling.ScaleToCurrentDpi(panModeBtn.ImageSize);
			panModeBtn.ImagePosition = new System.Drawing.Point(DpiScaling.ScaleToCurrentDpiX(panModeBtn.ImagePosition.X), DpiScaling.ScaleToCurrentDpiY(panModeBtn.ImagePosition.Y));
			// With a horizontal factor of 1.5, the designer offset of 40 becomes 60 and the image
			// X of 10 becomes 15, so the text still starts right of the 36-pixel-wide scaled
			// image.
			panModeBtn.HorizontalTextOffset = DpiScaling.ScaleToCurrentDpiX(panModeBtn.HorizontalTextOffset);
 
			selectionModeBtn.ImageSize = DpiScaling.ScaleToCurrentDpi(selectionModeBtn.ImageSize);
			selectionModeBtn.ImagePosition = new System.Drawing.Point(DpiScaling.ScaleToCurrentDpiX(selectionModeBtn.ImagePosition.X), DpiScaling.ScaleToCurrentDpiY(selectionModeBtn.ImagePosition.Y));
			selectionModeBtn.HorizontalTextOffset = DpiScaling.ScaleToCurrentDpiX(selectionModeBtn.HorizontalTextOffset);
 
			snapshotModeBtn.ImageSize = DpiScaling.ScaleToCurrentDpi(snapshotModeBtn.ImageSize);
			snapshotModeBtn.ImagePosition = new System.Drawing.Point(DpiScaling.ScaleToCurrentDpiX(snapshotModeBtn.ImagePosition.X), DpiScaling.ScaleToCurrentDpiY(snapshotModeBtn.ImagePosition.Y));
			snapshotModeBtn.HorizontalTextOffset = DpiScaling.ScaleToCurrentDpiX(snapshotModeBtn.HorizontalTextOffset);
		}
 
		private void panModeBtn_Click(object sender, EventArgs e)
		{
			// Active state changes only through the bindings when the view model reports the new
			// mode. ClickAction is optional and runs after the mode is set.
			_viewer.ViewModel.Toolbar.SetMouseMode.Execute(GrapeCity.Viewer.Common.Model.MouseMode.Pan);
			// Checked on every click because the field is internal and can be set or cleared at
			// any time after construction.
			if (ClickAction != null)
			{
				ClickAction();
			}
		}
 
		private void selectionModeBtn_Click(object sender, EventArgs e)
		{
			// Same flow as the pan handler; only the mode passed to the command differs.
			_viewer.ViewModel.Toolbar.SetMouseMode.Execute(GrapeCity.Viewer.Common.Model.MouseMode.CopySelect);
			if (ClickAction != null)
			{
				ClickAction();
			}
		}
 
		private void snapshotModeBtn_Click(object sender, EventArgs e)
		{
			_viewer.ViewModel.Toolbar.SetMouseMode.Execute(GrapeCity.Viewer.Common.Model.MouseMode.Snapshot);
			if (ClickAction != null)
			{
				ClickAction();
			}
		}
 
		/// <summary>
		/// InitializeComponent never creates components, so it stays null unless something assigns
		/// it; panel1 and the buttons are disposed by the base as child controls.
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
 
		#region Component Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MouseModePopUpPanel));
			this.panel1 = new System.Windows.Forms.Panel();
			this.snapshotModeBtn = new ToolHoverButton();
			this.selectionModeBtn = new ToolHoverButton();
			this.panModeBtn = new ToolHoverButton();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
			this.panel1.Controls.Add(this.snapshotModeBtn);
			this.panel1.Controls.Add(this.selectionModeBtn);
			this.panel1.Controls.Add(this.panModeBtn);
			this.panel1.Name = "panel1";
			// 
			// snapshotModeBtn
			// 
			this.snapshotModeBtn.Active = false;
			this.snapshotModeBtn.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_FlatMouseModeSnapshot;
			this.snapshotModeBtn.ActiveColor = System.Drawing.Color.FromArgb(175, 175, 175);
			this.snapshotModeBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.snapshotModeBtn, "snapshotModeBtn");
			this.snapshotModeBtn.FlatAppearance.BorderSize = 0;
			this.snapshotModeBtn.HoverColor = System.Drawing.Color.FromArgb(216, 216, 216);
			this.snapshotModeBtn.IsTextShown = true;
			this.snapshotModeBtn.Name = "snapshotModeBtn";
			this.snapshotModeBtn.NonActiveColor = System.Drawing.Color.Empty;
			this.snapshotModeBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			this.snapshotModeBtn.UseVisualStyleBackColor = true;
			this.snapshotModeBtn.HorizontalTextOffset = 40;
			this.snapshotModeBtn.ImagePosition = new System.Drawing.Point(10, 7);
			this.snapshotModeBtn.ImageSize = new System.Drawing.Size(24, 24);
			this.snapshotModeBtn.Click += new System.EventHandler(this.snapshotModeBtn_Click);
			// 
			// selectionModeBtn
			// 
			this.selectionModeBtn.Active = false;
			this.selectionModeBtn.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_FlatMouseModeCopySelect;
			this.selectionModeBtn.ActiveColor = System.Drawing.Color.FromArgb(175, 175, 175);
			this.selectionModeBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.selectionModeBtn, "selectionModeBtn");
			this.selectionModeBtn.FlatAppearance.BorderSize = 0;
			this.selectionModeBtn.HoverColor = System.Drawing.Color.FromArgb(216, 216, 216);
			this.selectionModeBtn.IsTextShown = true;
			this.selectionModeBtn.Name = "selectionModeBtn";
			this.selectionModeBtn.NonActiveColor = System.Drawing.Color.Empty;
			this.selectionModeBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			this.selectionModeBtn.UseVisualStyleBackColor = true;
			this.selectionModeBtn.HorizontalTextOffset = 40;
			this.selectionModeBtn.ImagePosition = new System.Drawing.Point(10, 7);
			this.selectionModeBtn.ImageSize = new System.Drawing.Size(24, 24);
			this.selectionModeBtn.Click += new System.EventHandler(this.selectionModeBtn_Click);
			// 
			// panModeBtn
			// 
			this.panModeBtn.Active = false;
			this.panModeBtn.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_FlatMouseModePan;
			this.panModeBtn.ActiveColor = System.Drawing.Color.FromArgb(175, 175, 175);
			this.panModeBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.panModeBtn, "panModeBtn");
			this.panModeBtn.FlatAppearance.BorderSize = 0;
			this.panModeBtn.HoverColor = System.Drawing.Color.FromArgb(216, 216, 216);
			this.panModeBtn.IsTextShown = true;
			this.panModeBtn.Name = "panModeBtn";
			this.panModeBtn.NonActiveColor = System.Drawing.Color.Empty;
			this.panModeBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			this.panModeBtn.UseVisualStyleBackColor = true;
			this.panModeBtn.HorizontalTextOffset = 40;
			this.panModeBtn.ImagePosition = new System.Drawing.Point(10, 7);
			this.panModeBtn.ImageSize = new System.Drawing.Size(24, 24);
			this.panModeBtn.Click += new System.EventHandler(this.panModeBtn_Click);
			// 
			// MouseModePopUpPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
			this.Controls.Add(this.panel1);
			this.Name = "MouseModePopUpPanel";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
 
		/// <summary>
		/// Hosts the three buttons; its size and placement come from the resources under the key
		/// "panel1", and its background is set separately from the panel's own.
		/// </summary>
		private System.Windows.Forms.Panel panel1;
		private ToolHoverButton snapshotModeBtn;
		private ToolHoverButton selectionModeBtn;
		private ToolHoverButton panModeBtn;
 
		#endregion
		private System.ComponentModel.IContainer components;
	}
}
