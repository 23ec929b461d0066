/*
 * Hosts a flat explorer tree under a toolbar of icon buttons. Most buttons carry a CommandID in
 * Tag and run it through ExecuteButtonCommand; Add opens a pop-up panel, and Delete calls
 * ReportExplorer2 directly. UpdateToolbarCommandsAction reads the current Model to set each
 * button's visibility and enabled state, and builds the Add drop-down on its first run with a real
 * model. OnPaint draws a one-pixel separator under the toolbar through a native window device
 * context.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;

using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Controls;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System.Collections.Generic;
using System.Linq;
namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FlatReportExplorerControl : ReportExplorerInternal
	{
		/// <summary>
		/// Stays null until UpdateToolbarCommandsAction runs with a non-dummy model, so clicks on
		/// Add do nothing before then.
		/// </summary>
		private GrapeCity.ActiveReports.Viewer.Win.Controls.PopUpDropDown _addDropDown;
		/// <summary>
		/// Created with no model and given the current one by UpdateModel; GetElements also returns
		/// its elements.
		/// </summary>
		private FlatReportExplorerAddPopupPanel _addPanel;
		private IContainer components;
		private TooltipPanel toolbarPanel;
		private HoverButton bAdd;
		private HoverButton bAddDataDisplayControl;
		private HoverButton bEdit;
		private HoverButton bRemove;
		private HoverButton bDelete;
		private ToolTip toolTip;
		private HoverButton bEditSharedDS;
		private HoverButton bShareDS;
		/// <summary>
		/// Any DC returned here must be freed with ReleaseDC, as OnPaint does in its finally block.
		/// </summary>
		[DllImport("User32.dll")]
		internal static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hRgn, int flags);
		[DllImport("User32.dll")]
		private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		/// <summary>
		/// Holds the last handle that was scaled, so OnHandleCreated scales images once per window
		/// handle.
		/// </summary>
		IntPtr _lastHandle = IntPtr.Zero;
		/// <summary>
		/// These offsets are passed to the PopUpDropDown constructor when the Add drop-down is
		/// built.
		/// </summary>
		private int addPanelVerticalOffset = 5;
		private int addPanelHorizontalOffset = 4;
		private void OnPaint(object sender, PaintEventArgs e)
		{
			var backColor = Color.FromArgb(224, 224, 224);
			var flags = DeviceContextValues.Window | DeviceContextValues.Cache | DeviceContextValues.LockWindowUpdate;
			var hwnd = Handle;
			var hrgn = IntPtr.Zero;
			// The DC is for this control's window, so toolbarPanel bounds, which are relative to
			// this control, can be used as drawing coordinates.
			var hdc = GetDCEx(hwnd, hrgn, (int)flags);
			try
			{
			using (var g = Graphics.FromHdc(hdc))
			{
				using (var pen = new Pen(backColor))
				{
					// Draws along the toolbar's last pixel row, inset 4 on the left and 2 on the
					// right; for Left 0, Width 200, Bottom 30 the line runs from (4,29) to
					// (198,29).
					g.DrawLine(pen, new Point(toolbarPanel.Left + 4, toolbarPanel.Bottom - 1), new Point(toolbarPanel.Right - 2, toolbarPanel.Bottom - 1));
				}
			}
			}
			finally
			{
				// Runs even if drawing throws, so the cached DC is released.
				ReleaseDC(hwnd, hdc);
			}
		}

		/// <summary>
		/// 初始化新实例。
		/// </summary>
		public FlatReportExplorerControl()
		{
			// Must come first, because the lines after it use explorer, toolbarPanel and the
			// buttons it creates.
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			explorer.Font = DefaultFontFactory.ApplicationDefaultFont;
			toolbarPanel.Font = DefaultFontFactory.ApplicationDefaultFont;
			InitializeToolbar();
			BindToModel();
			InitTooltips();
			_addPanel = new FlatReportExplorerAddPopupPanel(null);
			toolbarPanel.Paint += OnPaint;
			UpdateToolbarCommandsAvailability();
		}
		/// <summary>
		/// This and the next three overrides are empty, so this control ignores these visibility
		/// requests.
		/// </summary>
		internal override void SetToolbarVisibility(bool visible)
		{
		}
		internal override void SetAddDataSourceMenuVisibility(bool visible)
		{
		}
		internal override void SetAddParameterMenuVisibility(bool visible)
		{
		}
		internal override void SetAddSlicerMenuVisibility(bool visible)
		{
		}

		/// <summary>
		/// 获取 Explorer 中的元素。
		/// </summary>
		/// <returns> 元素实例。</returns>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override IEnumerable<ColorableElement> GetElements()
		{
			return toolbarPanel.GetComponentElements().Concat(_addPanel.GetComponentElements());
		}

		internal override ReportExplorerPresenter CreateARModel(CredentialsService credentialsService, IUIThreadInvokerFactory factory)
		{
			return new ReportExplorer2(this, credentialsService, factory);
		}

		internal override ReportExplorerTree CreateDDRModel(CredentialsCacheService credentialsCacheService)
		{
			return new DataExplorerModel(this, credentialsCacheService);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// When the handle is unchanged, the images are already scaled and scaling again would
			// enlarge them.
			if (Handle == _lastHandle)
			{
				return;
			}

			_lastHandle = Handle;
			// Images are left unscaled at design time.
			if (DesignMode)
			{
				return;
			}

			ScaleToCurrentDpi();
		}

		private void ScaleToCurrentDpi()
		{
			// Each image is replaced by a DPI-scaled copy based on its own current size.
			bAdd.Image = (Image)DpiScaling.ScaleImage(this, bAdd.Image, bAdd.Image.Size);
			bAddDataDisplayControl.Image = (Image)DpiScaling.ScaleImage(this, bAddDataDisplayControl.Image, bAddDataDisplayControl.Image.Size);
			bEdit.Image = (Image)DpiScaling.ScaleImage(this, bEdit.Image, bEdit.Image.Size);
			bRemove.Image = (Image)DpiScaling.ScaleImage(this, bRemove.Image, bRemove.Image.Size);
			bShareDS.Image = (Image)DpiScaling.ScaleImage(this, bShareDS.Image, bShareDS.Image.Size);
			bEditSharedDS.Image = (Image)DpiScaling.ScaleImage(this, bEditSharedDS.Image, bEditSharedDS.Image.Size);
			bDelete.Image = (Image)DpiScaling.ScaleImage(this, bDelete.Image, bDelete.Image.Size);
		}
		private void InitTooltips()
		{
			toolTip.SetToolTip(bAdd, CommonResources.AddReportIntoLibraryFromFile);
			toolTip.SetToolTip(bAddDataDisplayControl, ExplorerResources.DataExplorerAddDataDisplayControl);
			toolTip.SetToolTip(bEdit, CommonResources.Edit);
			toolTip.SetToolTip(bRemove, ExplorerResources.DataExplorerRemove);
			toolTip.SetToolTip(bShareDS, CommonResources.ShareDataSource);
			toolTip.SetToolTip(bEditSharedDS, ExplorerResources.DataExplorerEditSharedDataSource);
			toolTip.SetToolTip(bDelete, CommonResources.ExplorerTreeViewDelete);
		}

		internal override void InitializeToolbar()
		{
			// Tag drives routing: SetButtonVisibility and SetButtonEnabling skip buttons whose Tag
			// is null, such as bAdd and bDelete, which has no Tag set.
			bEdit.Tag = ExplorerCommands.DataExplorerEdit;
			bRemove.Tag = ExplorerCommands.DataExplorerRemove;
			bAdd.Tag = null;
			bShareDS.Tag = ExplorerCommands.DataExplorerShareDataSource;
			bEditSharedDS.Tag = ExplorerCommands.DataExplorerEditSharedDataSource;
			bAddDataDisplayControl.Tag = ExplorerCommands.DataExplorerAddDataDisplayControl;
			bAdd.Click += bAdd_Click;
			bEdit.Click += ExecuteButtonCommand;
			bRemove.Click += ExecuteButtonCommand;
			bShareDS.Click += ExecuteButtonCommand;
			bEditSharedDS.Click += ExecuteButtonCommand;
			bDelete.Click += DeleteExplorerItem;
			bAddDataDisplayControl.Click += ExecuteButtonCommand;
		}

		internal override void UpdateToolbarCommandsAction()
		{
			// With the placeholder model, no button state is changed.
			if (Model == DummyModel.Instance)
			{
				return;
			}
			_addPanel.UpdateModel(Model);
			// The drop-down and its ClickAction handler are built once, on the first update with a
			// real model; the handler closes the current drop-down.
			if (_addDropDown == null)
			{
			_addDropDown = new GrapeCity.ActiveReports.Viewer.Win.Controls.PopUpDropDown(_addPanel, addPanelVerticalOffset, addPanelHorizontalOffset);
			_addDropDown.IsDropDown = true;
			_addPanel.ClickAction += () =>
			{
				_addDropDown.Close();
			};
			}

			// Edit and Remove follow ToolbarVisible, while Add follows ContentsVisible.
			bAdd.Visible = (Model != DummyModel.Instance) && ContentsVisible;
			bEdit.Visible = bRemove.Visible = ToolbarVisible;
			SetButtonVisibility(bAddDataDisplayControl);
			SetButtonEnabling(bAddDataDisplayControl);
			SetButtonEnabling(bEdit);
			SetButtonEnabling(bRemove);
			if (Model is ReportExplorer2 flatModel)
			{
				bDelete.Visible = true;
				// With no selection, bDelete keeps its earlier enabled state.
				if (flatModel.SelectedItem != null)
				{
					bDelete.Enabled = flatModel.CanDelete(flatModel.SelectedItem);
				}
			}
			else
			{
				bDelete.Visible = false;
			}

			// Share is shown only for a tree model whose selected DataSource is not from the
			// master report and has no DataSourceReference.
			bShareDS.Visible = Model is ReportExplorerTree model && Model.SelectedItem != null && Model.SelectedItem.Tag is DataSource && !((ReportExplorerTree)Model).IsSelectedItemFromMasterReport && string.IsNullOrEmpty(((DataSource)Model.SelectedItem.Tag).DataSourceReference);
			if (bShareDS.Visible)
			{
				bShareDS.Enabled = EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources);
			}

			SetButtonVisibility(bEditSharedDS);
		}

		private void bAdd_Click(object sender, EventArgs e)
		{
			if (_addDropDown != null)
			{
				_addDropDown.Show(bAdd);
			}
		}

		private void ExecuteButtonCommand(object sender, EventArgs e)
		{
			// Only Button senders are handled; HoverButton qualifies, since SetButtonVisibility
			// accepts it as a Button.
			if ((sender is Button button) == false)
			{
				return;
			}

			// Each button wired to this handler has a CommandID in Tag set by InitializeToolbar.
			this.ExecuteCommand((CommandID)button.Tag);
		}

		private void SetButtonVisibility(Button button)
		{
			// A null Tag leaves the button's visibility unchanged.
			if (((CommandID)button.Tag) == null)
			{
				return;
			}

			button.Visible = this.IsCommandButtonVisible((CommandID)button.Tag);
		}

		private void SetButtonEnabling(Button button)
		{
			if (((CommandID)button.Tag) == null)
			{
				// A null Tag leaves the button's enabled state unchanged.
				return;
			}

			button.Enabled = this.IsCommandButtonEnabled((CommandID)button.Tag);
		}

		private void DeleteExplorerItem(object sender, EventArgs e)
		{
			// Deletion works only with the flat model and a selected item; in any other case the
			// click does nothing.
			if (Model is ReportExplorer2 flatModel)
			{
				if (flatModel.SelectedItem != null)
				{
					flatModel.DeleteItem(flatModel.SelectedItem);
				}
			}
		}

		/// <summary>
		///清理任何正在使用的资源。
		/// </summary>
		/// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// components owns the ToolTip created in InitializeComponent, so disposing it also
				// disposes the ToolTip.
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region 组件设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要
		/// 使用代码编辑器修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlatReportExplorerControl));
			this.explorer = new GrapeCity.ActiveReports.Design.ReportExplorer.FlatExplorer();
			this.toolbarPanel = new GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel(this.toolTip);
			this.bRemove = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
			this.bDelete = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
			this.bEdit = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
			this.bAdd = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
			this.bAddDataDisplayControl = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
			this.bShareDS = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
			this.bEditSharedDS = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
			this.toolbarPanel.SuspendLayout();
			this.SuspendLayout();
			//
			// genericExplorer1
			//
			this.explorer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
			resources.ApplyResources(this.explorer, "genericExplorer1");
			this.explorer.InvertIcon = null;
			this.explorer.Name = "genericExplorer1";
			this.explorer.ReApplyColors = null;
			this.explorer.RightToLeft = this.RightToLeft;
			//
			// toolbarPanel
			//
			resources.ApplyResources(this.toolbarPanel, "toolbarPanel");
			this.toolbarPanel.BackColor = Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
			this.toolbarPanel.Controls.Add(this.bDelete);
			this.toolbarPanel.Controls.Add(this.bEditSharedDS);
			this.toolbarPanel.Controls.Add(this.bShareDS);
			this.toolbarPanel.Controls.Add(this.bAddDataDisplayControl);
			this.toolbarPanel.Controls.Add(this.bRemove);
			this.toolbarPanel.Controls.Add(this.bEdit);
			this.toolbarPanel.Controls.Add(this.bAdd);
			this.toolbarPanel.Name = "toolbarPanel";
			//
			// bRemove
			//
			this.bRemove.Active = false;
			this.bRemove.ActiveColor = System.Drawing.Color.Empty;
			this.bRemove.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.bRemove, "bRemove");
			this.bRemove.FlatAppearance.BorderSize = 0;
			this.bRemove.HoverColor = System.Drawing.Color.Empty;
			this.bRemove.HoverFontColor = System.Drawing.Color.Empty;
			this.bRemove.IsTextShown = false;
			this.bRemove.Name = "bRemove";
			this.bRemove.NonActiveColor = System.Drawing.Color.Empty;
			this.bRemove.NonActiveFontColor = System.Drawing.Color.Empty;
			this.bRemove.UseVisualStyleBackColor = false;
			//
			// bEdit
			//
			this.bEdit.Active = false;
			this.bEdit.ActiveColor = System.Drawing.Color.Empty;
			this.bEdit.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.bEdit, "bEdit");
			this.bEdit.FlatAppearance.BorderSize = 0;
			this.bEdit.HoverColor = System.Drawing.Color.Empty;
			this.bEdit.HoverFontColor = System.Drawing.Color.Empty;
			this.bEdit.IsTextShown = false;
			this.bEdit.Name = "bEdit";
			this.bEdit.NonActiveColor = System.Drawing.Color.Empty;
			this.bEdit.NonActiveFontColor = System.Drawing.Color.Empty;
			this.bEdit.UseVisualStyleBackColor = false;
			//
			// bAdd
			//
			this.bAdd.Active = false;
			this.bAdd.ActiveColor = System.Drawing.Color.Empty;
			this.bAdd.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.bAdd, "bAdd");
			this.bAdd.FlatAppearance.BorderSize = 0;
			this.bAdd.HoverColor = System.Drawing.Color.Empty;
			this.bAdd.HoverFontColor = System.Drawing.Color.Empty;
			this.bAdd.IsTextShown = false;
			this.bAdd.Name = "bAdd";
			this.bAdd.NonActiveColor = System.Drawing.Color.Empty;
			this.bAdd.NonActiveFontColor = System.Drawing.Color.Empty;
			this.bAdd.UseVisualStyleBackColor = false;
			//
			// bAddDataDisplayControl
			//
			this.bAddDataDisplayControl.Active = false;
			this.bAddDataDisplayControl.ActiveColor = System.Drawing.Color.Empty;
			this.bAddDataDisplayControl.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.bAddDataDisplayControl, "bAddDataDisplayControl");
			this.bAddDataDisplayControl.FlatAppearance.BorderSize = 0;
			this.bAddDataDisplayControl.HoverColor = System.Drawing.Color.Empty;
			this.bAddDataDisplayControl.HoverFontColor = System.Drawing.Color.Empty;
			this.bAddDataDisplayControl.IsTextShown = false;
			this.bAddDataDisplayControl.Name = "bAddDataDisplayControl";
			this.bAddDataDisplayControl.NonActiveColor = System.Drawing.Color.Empty;
			this.bAddDataDisplayControl.NonActiveFontColor = System.Drawing.Color.Empty;
			this.bAddDataDisplayControl.UseVisualStyleBackColor = false;
			//
			// bShareDS
			//
			this.bShareDS.Active = false;
			this.bShareDS.ActiveColor = System.Drawing.Color.Empty;
			this.bShareDS.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.bShareDS, "bShareDS");
			this.bShareDS.FlatAppearance.BorderSize = 0;
			this.bShareDS.HoverColor = System.Drawing.Color.Empty;
			this.bShareDS.HoverFontColor = System.Drawing.Color.Empty;
			this.bShareDS.IsTextShown = false;
			this.bShareDS.Name = "bShareDS";
			this.bShareDS.NonActiveColor = System.Drawing.Color.Empty;
			this.bShareDS.NonActiveFontColor = System.Drawing.Color.Empty;
			this.bShareDS.UseVisualStyleBackColor = false;
			//
			// bEditSharedDS
			//
			this.bEditSharedDS.Active = false;
			this.bEditSharedDS.ActiveColor = System.Drawing.Color.Empty;
			this.bEditSharedDS.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.bEditSharedDS, "bEditSharedDS");
			this.bEditSharedDS.FlatAppearance.BorderSize = 0;
			this.bEditSharedDS.HoverColor = System.Drawing.Color.Empty;
			this.bEditSharedDS.HoverFontColor = System.Drawing.Color.Empty;
			this.bEditSharedDS.IsTextShown = false;
			this.bEditSharedDS.Name = "bEditSharedDS";
			this.bEditSharedDS.NonActiveColor = System.Drawing.Color.Empty;
			this.bEditSharedDS.NonActiveFontColor = System.Drawing.Color.Empty;
			this.bEditSharedDS.UseVisualStyleBackColor = false;
			//
			// bDelete
			//
			this.bDelete.Active = false;
			this.bDelete.ActiveColor = System.Drawing.Color.Empty;
			this.bDelete.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.bDelete, "bDelete");
			this.bDelete.FlatAppearance.BorderSize = 0;
			this.bDelete.HoverColor = System.Drawing.Color.Empty;
			this.bDelete.HoverFontColor = System.Drawing.Color.Empty;
			this.bDelete.IsTextShown = false;
			this.bDelete.Name = "bDelete";
			this.bDelete.NonActiveColor = System.Drawing.Color.Empty;
			this.bDelete.NonActiveFontColor = System.Drawing.Color.Empty;
			this.bDelete.UseVisualStyleBackColor = false;
			//
			//  FlatReportExplorer
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
			this.Controls.Add(this.explorer);
			this.Controls.Add(this.toolbarPanel);
			this.Name = "FlatReportExplorer";
			this.toolbarPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
