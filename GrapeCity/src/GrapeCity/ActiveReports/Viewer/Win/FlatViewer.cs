/*
 * Hosts a report Viewer in a fill-docked panel below a flat tool strip container, which stands in
 * for the viewer's own toolbar. Assigning ReportViewer attaches the viewer, gives it a context
 * menu bound to its toolbar view model, and links the container back to this control. Members that
 * use _viewer need that assignment first. The container's export action raises
 * ExportButtonClicked, and CloseViewer runs BackButtonAction before hiding the control.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FlatViewer : UserControl
	{
		Viewer _viewer;

		public event EventHandler ExportButtonClicked;
		public Action BackButtonAction;

		private IContainer components;
		private Panel viewerPanel;
		private FlatToolStripContainer toolStripContainer;

		public Viewer ReportViewer
		{
			get
			{
				return _viewer;
			}
			set
			{
				// A null value is ignored, so any viewer already attached stays in place.
				if (value == null)
					return;

				_viewer = value;
				// The tool strip container above supplies the toolbar, so the viewer's own one is
				// hidden.
				_viewer.ToolStripVisibility = false;

				FlatMouseModeContextMenu menu = new FlatMouseModeContextMenu
				{
					Name = "contextMenuStrip"
				};
				_viewer.ContextMenuStrip = menu;
				_viewer.SetFlatDesignerStyle();
				menu.BindToModel(_viewer.ViewModel.Toolbar);
				viewerPanel.Controls.Add(_viewer);
				_viewer.Dock = DockStyle.Fill;
				_viewer.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
				_viewer.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
				_viewer.AutoBackgroundColor = false;
				toolStripContainer.FlatViewer = this;
			}
		}

		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Browsable(false)]
		public bool AutoBackgroundColor
		{
			get { return this._viewer.AutoBackgroundColor; }
			set { this._viewer.AutoBackgroundColor = value; }
		}

		public FlatViewer()
		{
			InitializeComponent();
			SetExportAction();
		}

		private void SetExportAction()
		{
			// CallExportReport invokes this same delegate, so an export started from code also
			// raises ExportButtonClicked.
			toolStripContainer.ExportAction += () => ExportButtonClicked?.Invoke(this, EventArgs.Empty);
		}

		public bool ExportEnabled()
		{
			return toolStripContainer.ExportButtonEnabled();
		}

		public void EnableViewer(bool isEnable)
		{
			Visible = isEnable;
			if (isEnable)
			{
				_viewer.FocusPrimaryView();
			}
		}

		public void CallExportReport()
		{
			toolStripContainer.ExportAction?.Invoke();
		}

		public void CloseViewer()
		{
			// The wait cursor shows only while BackButtonAction runs; the control is then hidden
			// and the cursor restored.
			Cursor = Cursors.WaitCursor;
			BackButtonAction?.Invoke();
			EnableViewer(false);
			Cursor = Cursors.Default;
		}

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
			this.viewerPanel = new System.Windows.Forms.Panel();
			this.toolStripContainer = new GrapeCity.ActiveReports.Viewer.Win.Controls.FlatToolStripContainer();
			this.SuspendLayout();
			// 
			// viewerPanel
			// 
			this.viewerPanel.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
			this.viewerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.viewerPanel.Location = new System.Drawing.Point(0, 50);
			this.viewerPanel.Name = "viewerPanel";
			this.viewerPanel.Size = new System.Drawing.Size(1019, 701);
			this.viewerPanel.TabIndex = 1;
			// 
			// toolStripContainer
			// 
			this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Top;
			this.toolStripContainer.Location = new System.Drawing.Point(0, 0);
			this.toolStripContainer.Name = "toolStripContainer";
			this.toolStripContainer.FlatViewer = null;
			this.toolStripContainer.Size = new System.Drawing.Size(1019, 40);
			this.toolStripContainer.TabIndex = 0;
			// 
			// FlatViewer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.viewerPanel);
			this.Controls.Add(this.toolStripContainer);
			this.Name = "FlatViewer";
			this.Size = new System.Drawing.Size(1019, 751);
			this.ResumeLayout(false);
		}
	}
}
