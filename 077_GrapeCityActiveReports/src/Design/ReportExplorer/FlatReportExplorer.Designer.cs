using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
  [global::System.ComponentModel.ToolboxItem(false)]
  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public class FlatReportExplorer : global::GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorerInternal
  {
    private global::GrapeCity.ActiveReports.Viewer.Win.Controls.PopUpDropDown _addDropDown;
    private global::GrapeCity.ActiveReports.Design.Win.Internal.ReportExplorerAddPanel _addPanel;
    private global::System.ComponentModel.IContainer components;
    private global::GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel toolbarPanel;
    private global::GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton bAdd;
    private global::GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton bAddDataDisplayControl;
    private global::GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton bEdit;
    private global::GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton bRemove;
    private global::GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton bDelete;
    private global::System.Windows.Forms.ToolTip toolTip;
    private global::GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton bEditSharedDS;
    private global::GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton bShareDS;

    [global::System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "GetDCEx")]
    internal static extern global::System.IntPtr GetDCEx(global::System.IntPtr hWnd, global::System.IntPtr hrgnClip, int flags);

    [global::System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "ReleaseDC")]
    internal static extern int ReleaseDC(global::System.IntPtr hWnd, global::System.IntPtr hDC);

    private void OnPaint(
      object sender,
      global::System.Windows.Forms.PaintEventArgs e)
    {
      global::System.Drawing.Color color = global::System.Drawing.Color.FromArgb(224, 224, 224);
      global::GrapeCity.ActiveReports.Design.DeviceContextValues deviceContextValues = global::GrapeCity.ActiveReports.Design.DeviceContextValues.Window | global::GrapeCity.ActiveReports.Design.DeviceContextValues.Cache | global::GrapeCity.ActiveReports.Design.DeviceContextValues.LockWindowUpdate;
      global::System.IntPtr handle = this.Handle;
      global::System.IntPtr zero = global::System.IntPtr.Zero;
      global::System.IntPtr hdc = global::GrapeCity.ActiveReports.Design.ReportExplorer.FlatReportExplorer.GetDCEx(handle, zero, (int) (uint) deviceContextValues);
      try
      {
        using (global::System.Drawing.Graphics graphics = global::System.Drawing.Graphics.FromHdc(hdc))
        {
          using (global::System.Drawing.Pen pen = new global::System.Drawing.Pen(color, 1f))
            graphics.DrawLine(pen, new global::System.Drawing.Point(this.toolbarPanel.Left + 4, this.toolbarPanel.Bottom - 1), new global::System.Drawing.Point(this.toolbarPanel.Right - 2, this.toolbarPanel.Bottom - 1));
        }
      }
      finally
      {
        if (hdc != global::System.IntPtr.Zero)
          global::GrapeCity.ActiveReports.Design.ReportExplorer.FlatReportExplorer.ReleaseDC(handle, hdc);
      }
    }

    private int addPanelVerticalOffset = 5;
    private int addPanelHorizontalOffset = 4;

    public FlatReportExplorer()
    {
      this.InitializeComponent();
      this.InitializeToolbar();
      this.BindToModel();
      this.ScaleToCurrentDpi();
      this.InitTooltips();
      this._addPanel = new global::GrapeCity.ActiveReports.Design.Win.Internal.ReportExplorerAddPanel(null);
      this.toolbarPanel.Paint += new global::System.Windows.Forms.PaintEventHandler(this.OnPaint);
      this.UpdateToolbarCommandsAvailability();
    }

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

    [global::System.ComponentModel.Browsable(false)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public override global::System.Collections.Generic.IEnumerable<global::GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableElement> GetElements()
    {
      return global::System.Linq.Enumerable.Concat<global::GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableElement>((global::System.Collections.Generic.IEnumerable<global::GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableElement>) this.toolbarPanel.GetComponentElements<global::GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel>(), (global::System.Collections.Generic.IEnumerable<global::GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableElement>) this._addPanel.GetComponentElements<global::GrapeCity.ActiveReports.Design.Win.Internal.ReportExplorerAddPanel>());
    }

    internal override global::GrapeCity.ActiveReports.Design.Win.Internal.ReportExplorerPresenter CreateARModel(
      global::GrapeCity.ActiveReports.Design.Win.Internal.CredentialsService credentialsService,
      global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.IUIThreadInvokerFactory invokerFactory)
    {
      return (global::GrapeCity.ActiveReports.Design.Win.Internal.ReportExplorerPresenter) new global::GrapeCity.ActiveReports.Design.ReportExplorer.ArFlatExplorerModel((global::GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorerInternal) this, credentialsService, invokerFactory);
    }

    internal override global::GrapeCity.ActiveReports.Design.Win.Internal.ReportExplorer2 CreateDDRModel(
      global::GrapeCity.ActiveReports.Design.Win.Internal.CredentialsCache2 credentialsCache)
    {
      return (global::GrapeCity.ActiveReports.Design.Win.Internal.ReportExplorer2) new global::GrapeCity.ActiveReports.Design.Win.Internal.DdrExplorerModel(credentialsCache);
    }

    private void ScaleToCurrentDpi()
    {
      this.bAdd.Image = (global::System.Drawing.Image) global::GrapeCity.ActiveReports.Design.DpiScaler.ScaleToCurrentDpi((global::System.Drawing.Image) this.bAdd.Image, this.bAdd.Image.Size);
      this.bAddDataDisplayControl.Image = (global::System.Drawing.Image) global::GrapeCity.ActiveReports.Design.DpiScaler.ScaleToCurrentDpi((global::System.Drawing.Image) this.bAddDataDisplayControl.Image, this.bAddDataDisplayControl.Image.Size);
      this.bEdit.Image = (global::System.Drawing.Image) global::GrapeCity.ActiveReports.Design.DpiScaler.ScaleToCurrentDpi((global::System.Drawing.Image) this.bEdit.Image, this.bEdit.Image.Size);
      this.bRemove.Image = (global::System.Drawing.Image) global::GrapeCity.ActiveReports.Design.DpiScaler.ScaleToCurrentDpi((global::System.Drawing.Image) this.bRemove.Image, this.bRemove.Image.Size);
      this.bShareDS.Image = (global::System.Drawing.Image) global::GrapeCity.ActiveReports.Design.DpiScaler.ScaleToCurrentDpi((global::System.Drawing.Image) this.bShareDS.Image, this.bShareDS.Image.Size);
      this.bEditSharedDS.Image = (global::System.Drawing.Image) global::GrapeCity.ActiveReports.Design.DpiScaler.ScaleToCurrentDpi((global::System.Drawing.Image) this.bEditSharedDS.Image, this.bEditSharedDS.Image.Size);
      this.bDelete.Image = (global::System.Drawing.Image) global::GrapeCity.ActiveReports.Design.DpiScaler.ScaleToCurrentDpi((global::System.Drawing.Image) this.bDelete.Image, this.bDelete.Image.Size);
    }

    private void InitTooltips()
    {
      this.toolTip.SetToolTip((global::System.Windows.Forms.Control) this.bAdd, global::GrapeCity.ActiveReports.Design.Resources.CommonResources.AddReportIntoLibraryFromFile);
      this.toolTip.SetToolTip((global::System.Windows.Forms.Control) this.bAddDataDisplayControl, global::GrapeCity.ActiveReports.Design.Resources.ExplorerResources.DataExplorerAddDataDisplayControl);
      this.toolTip.SetToolTip((global::System.Windows.Forms.Control) this.bEdit, global::GrapeCity.ActiveReports.Design.Resources.CommonResources.Edit);
      this.toolTip.SetToolTip((global::System.Windows.Forms.Control) this.bRemove, global::GrapeCity.ActiveReports.Design.Resources.ExplorerResources.DataExplorerRemove);
      this.toolTip.SetToolTip((global::System.Windows.Forms.Control) this.bShareDS, global::GrapeCity.ActiveReports.Design.Resources.CommonResources.ShareDataSource);
      this.toolTip.SetToolTip((global::System.Windows.Forms.Control) this.bEditSharedDS, global::GrapeCity.ActiveReports.Design.Resources.ExplorerResources.DataExplorerEditSharedDataSource);
      this.toolTip.SetToolTip((global::System.Windows.Forms.Control) this.bDelete, global::GrapeCity.ActiveReports.Design.Resources.CommonResources.ExplorerTreeViewDelete);
    }

    internal override void InitializeToolbar()
    {
      this.bEdit.Tag = (object) global::GrapeCity.ActiveReports.Design.Win.Internal.ReportDesignerCommands.DataExplorerEdit;
      this.bRemove.Tag = (object) global::GrapeCity.ActiveReports.Design.Win.Internal.ReportDesignerCommands.DataExplorerRemove;
      this.bAdd.Tag = (object) null;
      this.bShareDS.Tag = (object) global::GrapeCity.ActiveReports.Design.Win.Internal.ReportDesignerCommands.DataExplorerShareDataSource;
      this.bEditSharedDS.Tag = (object) global::GrapeCity.ActiveReports.Design.Win.Internal.ReportDesignerCommands.DataExplorerEditSharedDataSource;
      this.bAddDataDisplayControl.Tag = (object) global::GrapeCity.ActiveReports.Design.Win.Internal.ReportDesignerCommands.DataExplorerAddDataDisplayControl;
      this.bAdd.Click += new global::System.EventHandler(this.bAdd_Click);
      this.bEdit.Click += new global::System.EventHandler(this.ExecuteButtonCommand);
      this.bRemove.Click += new global::System.EventHandler(this.ExecuteButtonCommand);
      this.bShareDS.Click += new global::System.EventHandler(this.ExecuteButtonCommand);
      this.bEditSharedDS.Click += new global::System.EventHandler(this.ExecuteButtonCommand);
      this.bDelete.Click += new global::System.EventHandler(this.DeleteExplorerItem);
      this.bAddDataDisplayControl.Click += new global::System.EventHandler(this.ExecuteButtonCommand);
    }

    internal override void UpdateToolbarCommandsAction()
    {
      if (this.Model is global::GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorerInternal.DummyModel)
        return;
      this._addPanel.UpdateModel(this.Model);
      if (this._addDropDown == null)
      {
        this._addDropDown = new global::GrapeCity.ActiveReports.Viewer.Win.Controls.PopUpDropDown(this._addPanel, this.addPanelVerticalOffset, this.addPanelHorizontalOffset);
        this._addDropDown.IsDropDown = true;
        this._addPanel.ClickAction += (global::System.Action) (() => this._addDropDown.Close());
      }
      this.bAdd.Visible = !(this.Model is global::GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorerInternal.DummyModel) && this.ContentsVisible;
      this.bEdit.Visible = this.bRemove.Visible = this.ToolbarVisible;
      this.SetButtonVisibility(this.bAddDataDisplayControl);
      this.SetButtonEnabling(this.bAddDataDisplayControl);
      this.SetButtonEnabling(this.bEdit);
      this.SetButtonEnabling(this.bRemove);
      global::GrapeCity.ActiveReports.Design.ReportExplorer.ArFlatExplorerModel model = this.Model as global::GrapeCity.ActiveReports.Design.ReportExplorer.ArFlatExplorerModel;
      this.bDelete.Visible = model != null;
      if ((model != null ? model.SelectedItem : null) != null)
        this.bDelete.Enabled = model.CanDelete(model.SelectedItem);
      this.bShareDS.Visible = this.Model is global::GrapeCity.ActiveReports.Design.Win.Internal.ReportExplorer2 && this.Model.SelectedItem != null && this.Model.SelectedItem.Tag is global::GrapeCity.ActiveReports.PageReportModel.DataSource && !(this.Model as global::GrapeCity.ActiveReports.Design.Win.Internal.ReportExplorer2).IsSelectedItemFromMasterReport && string.IsNullOrEmpty(((global::GrapeCity.ActiveReports.PageReportModel.DataSource) this.Model.SelectedItem.Tag).DataSourceReference);
      if (this.bShareDS.Visible)
        this.bShareDS.Enabled = this.EnabledNodes.HasFlag((global::System.Enum) global::GrapeCity.ActiveReports.Design.ReportExplorerEnabledNodes.DataSources);
      this.SetButtonVisibility(this.bEditSharedDS);
    }

    private void bAdd_Click(object sender, global::System.EventArgs e)
    {
      if (this._addDropDown == null)
        return;
      this._addDropDown.Show((global::System.Windows.Forms.Control) this.bAdd);
    }

    private void ExecuteButtonCommand(object sender, global::System.EventArgs e)
    {
      global::System.Windows.Forms.Button button = sender as global::System.Windows.Forms.Button;
      if (button == null)
        return;
      this.ExecuteCommand((global::System.ComponentModel.Design.CommandID) button.Tag);
    }

    private void SetButtonVisibility(global::System.Windows.Forms.Button button)
    {
      global::System.ComponentModel.Design.CommandID tag = (global::System.ComponentModel.Design.CommandID) button.Tag;
      if (tag == null)
        return;
      button.Visible = this.IsCommandButtonVisible(tag);
    }

    private void SetButtonEnabling(global::System.Windows.Forms.Button button)
    {
      global::System.ComponentModel.Design.CommandID tag = (global::System.ComponentModel.Design.CommandID) button.Tag;
      if (tag == null)
        return;
      button.Enabled = this.IsCommandButtonEnabled(tag);
    }

    private void DeleteExplorerItem(object sender, global::System.EventArgs e)
    {
      global::GrapeCity.ActiveReports.Design.ReportExplorer.ArFlatExplorerModel model = this.Model as global::GrapeCity.ActiveReports.Design.ReportExplorer.ArFlatExplorerModel;
      if ((model != null ? model.SelectedItem : null) == null)
        return;
      model.DeleteItem(model.SelectedItem);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new global::System.ComponentModel.Container();
      this.toolTip = new global::System.Windows.Forms.ToolTip(this.components);
      global::System.ComponentModel.ComponentResourceManager componentResourceManager = new global::System.ComponentModel.ComponentResourceManager(typeof (global::GrapeCity.ActiveReports.Design.ReportExplorer.FlatReportExplorer));
      this.explorer = new global::GrapeCity.ActiveReports.Design.Win.Internal.ReportExplorerTree();
      this.toolbarPanel = new global::GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel(this.toolTip);
      this.bRemove = new global::GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.bDelete = new global::GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.bEdit = new global::GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.bAdd = new global::GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.bAddDataDisplayControl = new global::GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.bShareDS = new global::GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.bEditSharedDS = new global::GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
      this.toolbarPanel.SuspendLayout();
      this.SuspendLayout();
      this.explorer.BackColor = global::System.Drawing.Color.FromArgb(241, 241, 241);
      componentResourceManager.ApplyResources((object) this.explorer, "genericExplorer1");
      this.explorer.InvertIcon = null;
      this.explorer.Name = "genericExplorer1";
      this.explorer.ReApplyColors = null;
      this.explorer.RightToLeft = this.RightToLeft;
      componentResourceManager.ApplyResources((object) this.toolbarPanel, "toolbarPanel");
      this.toolbarPanel.BackColor = global::System.Drawing.Color.FromArgb(241, 241, 241);
      this.toolbarPanel.Controls.Add((global::System.Windows.Forms.Control) this.bDelete);
      this.toolbarPanel.Controls.Add((global::System.Windows.Forms.Control) this.bEditSharedDS);
      this.toolbarPanel.Controls.Add((global::System.Windows.Forms.Control) this.bShareDS);
      this.toolbarPanel.Controls.Add((global::System.Windows.Forms.Control) this.bAddDataDisplayControl);
      this.toolbarPanel.Controls.Add((global::System.Windows.Forms.Control) this.bRemove);
      this.toolbarPanel.Controls.Add((global::System.Windows.Forms.Control) this.bEdit);
      this.toolbarPanel.Controls.Add((global::System.Windows.Forms.Control) this.bAdd);
      this.toolbarPanel.Name = "toolbarPanel";
      this.bRemove.Active = false;
      this.bRemove.ActiveColor = global::System.Drawing.Color.Empty;
      this.bRemove.ActiveFontColor = global::System.Drawing.Color.Empty;
      componentResourceManager.ApplyResources((object) this.bRemove, "bRemove");
      this.bRemove.FlatAppearance.BorderSize = 0;
      this.bRemove.HoverColor = global::System.Drawing.Color.Empty;
      this.bRemove.HoverFontColor = global::System.Drawing.Color.Empty;
      this.bRemove.IsTextShown = false;
      this.bRemove.Name = "bRemove";
      this.bRemove.NonActiveColor = global::System.Drawing.Color.Empty;
      this.bRemove.NonActiveFontColor = global::System.Drawing.Color.Empty;
      this.bRemove.UseVisualStyleBackColor = false;
      this.bEdit.Active = false;
      this.bEdit.ActiveColor = global::System.Drawing.Color.Empty;
      this.bEdit.ActiveFontColor = global::System.Drawing.Color.Empty;
      componentResourceManager.ApplyResources((object) this.bEdit, "bEdit");
      this.bEdit.FlatAppearance.BorderSize = 0;
      this.bEdit.HoverColor = global::System.Drawing.Color.Empty;
      this.bEdit.HoverFontColor = global::System.Drawing.Color.Empty;
      this.bEdit.IsTextShown = false;
      this.bEdit.Name = "bEdit";
      this.bEdit.NonActiveColor = global::System.Drawing.Color.Empty;
      this.bEdit.NonActiveFontColor = global::System.Drawing.Color.Empty;
      this.bEdit.UseVisualStyleBackColor = false;
      this.bAdd.Active = false;
      this.bAdd.ActiveColor = global::System.Drawing.Color.Empty;
      this.bAdd.ActiveFontColor = global::System.Drawing.Color.Empty;
      componentResourceManager.ApplyResources((object) this.bAdd, "bAdd");
      this.bAdd.FlatAppearance.BorderSize = 0;
      this.bAdd.HoverColor = global::System.Drawing.Color.Empty;
      this.bAdd.HoverFontColor = global::System.Drawing.Color.Empty;
      this.bAdd.IsTextShown = false;
      this.bAdd.Name = "bAdd";
      this.bAdd.NonActiveColor = global::System.Drawing.Color.Empty;
      this.bAdd.NonActiveFontColor = global::System.Drawing.Color.Empty;
      this.bAdd.UseVisualStyleBackColor = false;
      this.bAddDataDisplayControl.Active = false;
      this.bAddDataDisplayControl.ActiveColor = global::System.Drawing.Color.Empty;
      this.bAddDataDisplayControl.ActiveFontColor = global::System.Drawing.Color.Empty;
      componentResourceManager.ApplyResources((object) this.bAddDataDisplayControl, "bAddDataDisplayControl");
      this.bAddDataDisplayControl.FlatAppearance.BorderSize = 0;
      this.bAddDataDisplayControl.HoverColor = global::System.Drawing.Color.Empty;
      this.bAddDataDisplayControl.HoverFontColor = global::System.Drawing.Color.Empty;
      this.bAddDataDisplayControl.IsTextShown = false;
      this.bAddDataDisplayControl.Name = "bAddDataDisplayControl";
      this.bAddDataDisplayControl.NonActiveColor = global::System.Drawing.Color.Empty;
      this.bAddDataDisplayControl.NonActiveFontColor = global::System.Drawing.Color.Empty;
      this.bAddDataDisplayControl.UseVisualStyleBackColor = false;
      this.bShareDS.Active = false;
      this.bShareDS.ActiveColor = global::System.Drawing.Color.Empty;
      this.bShareDS.ActiveFontColor = global::System.Drawing.Color.Empty;
      componentResourceManager.ApplyResources((object) this.bShareDS, "bShareDS");
      this.bShareDS.FlatAppearance.BorderSize = 0;
      this.bShareDS.HoverColor = global::System.Drawing.Color.Empty;
      this.bShareDS.HoverFontColor = global::System.Drawing.Color.Empty;
      this.bShareDS.IsTextShown = false;
      this.bShareDS.Name = "bShareDS";
      this.bShareDS.NonActiveColor = global::System.Drawing.Color.Empty;
      this.bShareDS.NonActiveFontColor = global::System.Drawing.Color.Empty;
      this.bShareDS.UseVisualStyleBackColor = false;
      this.bEditSharedDS.Active = false;
      this.bEditSharedDS.ActiveColor = global::System.Drawing.Color.Empty;
      this.bEditSharedDS.ActiveFontColor = global::System.Drawing.Color.Empty;
      componentResourceManager.ApplyResources((object) this.bEditSharedDS, "bEditSharedDS");
      this.bEditSharedDS.FlatAppearance.BorderSize = 0;
      this.bEditSharedDS.HoverColor = global::System.Drawing.Color.Empty;
      this.bEditSharedDS.HoverFontColor = global::System.Drawing.Color.Empty;
      this.bEditSharedDS.IsTextShown = false;
      this.bEditSharedDS.Name = "bEditSharedDS";
      this.bEditSharedDS.NonActiveColor = global::System.Drawing.Color.Empty;
      this.bEditSharedDS.NonActiveFontColor = global::System.Drawing.Color.Empty;
      this.bEditSharedDS.UseVisualStyleBackColor = false;
      this.bDelete.Active = false;
      this.bDelete.ActiveColor = global::System.Drawing.Color.Empty;
      this.bDelete.ActiveFontColor = global::System.Drawing.Color.Empty;
      componentResourceManager.ApplyResources((object) this.bDelete, "bDelete");
      this.bDelete.FlatAppearance.BorderSize = 0;
      this.bDelete.HoverColor = global::System.Drawing.Color.Empty;
      this.bDelete.HoverFontColor = global::System.Drawing.Color.Empty;
      this.bDelete.IsTextShown = false;
      this.bDelete.Name = "bDelete";
      this.bDelete.NonActiveColor = global::System.Drawing.Color.Empty;
      this.bDelete.NonActiveFontColor = global::System.Drawing.Color.Empty;
      this.bDelete.UseVisualStyleBackColor = false;
      componentResourceManager.ApplyResources((object) this, "$this");
      this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
      this.BackColor = global::System.Drawing.Color.FromArgb(241, 241, 241);
      this.Controls.Add((global::System.Windows.Forms.Control) this.explorer);
      this.Controls.Add((global::System.Windows.Forms.Control) this.toolbarPanel);
      this.Name = "FlatReportExplorer";
      this.toolbarPanel.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
