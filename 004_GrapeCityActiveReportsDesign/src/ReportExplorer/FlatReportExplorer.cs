/*
 * Provides a flat-styled report explorer panel: a tree view beneath a row of icon buttons, with a
 * light separator line painted under the toolbar. The constructor builds the controls, scales
 * their images to the current DPI, attaches tooltips and the add popup, and then refreshes command
 * availability. UpdateToolbarCommandsAction recomputes each button's visibility and enabled state
 * from the current model, which is either the report-library model or the data-set tree built by
 * the two factory methods. Buttons whose Tag holds a CommandID route clicks and state queries to
 * base-class commands, while Add opens a drop-down popup and Delete acts on the selected library
 * item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.ReportExplorer;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using Res = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class FlatReportExplorer : ReportExplorerInternal
    {
        /// <summary>
        /// Draws a 1-pixel light-gray separator along the bottom edge of toolbarPanel. The device
        /// context belongs to this control's window, not the panel's, so toolbarPanel's
        /// Left/Right/Bottom already sit in the right coordinates. For example, with Left=0,
        /// Right=200 and Bottom=30, the line runs from (4,29) to (198,29).
        /// </summary>
        private void OnPaint(object sender, PaintEventArgs e)
        {
            var color = Color.FromArgb(224, 224, 224);
            var flags = DeviceContextValues.Window | DeviceContextValues.Cache | DeviceContextValues.LockWindowUpdate;

            var hdc = GetDCEx(Handle, IntPtr.Zero, (int)flags);
            try
            {
                using (var g = Graphics.FromHdc(hdc))
                {
                    using (var pen = new Pen(color))
                        g.DrawLine(pen, new Point(toolbarPanel.Left + 4, toolbarPanel.Bottom - 1), new Point(toolbarPanel.Right - 2, toolbarPanel.Bottom - 1));
                }
            }
            finally
            {
                // Runs in finally so the device context is released even if creating the Graphics
                // or drawing throws.
                ReleaseDC(Handle, hdc);
            }
        }

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        public FlatReportExplorer()
        {
            // These offsets place the add popup relative to bAdd; they are read when
            // UpdateToolbarCommandsAction builds the PopUpDropDown.
            addPanelVerticalOffset = 5;
            addPanelHorizontalOffset = 4;
            // Must run first, because the DPI scaling, tooltips and paint hook below all
            // dereference the buttons and panel created here.
            InitializeComponent();
            InitializeToolbar();
            BindToModel();
            ScaleToCurrentDpi();
            InitTooltips();
            // Created before the availability refresh, since UpdateToolbarCommandsAction and
            // GetElements both dereference _addPanel.
            _addPanel = new ReportExplorerAddPopup(null);
            toolbarPanel.Paint += OnPaint;
            UpdateToolbarCommandsAvailability();
        }
        /// <summary>
        /// Left empty here, so the base visibility switches have no effect on this toolbar;
        /// visibility is computed in UpdateToolbarCommandsAction instead.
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

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override IEnumerable<ColorableElement> GetElements()
        {
            // Exposes the colorable elements of both the toolbar and the add popup, so a theme can
            // reach the popup even while it is closed.
            return toolbarPanel.GetComponentElements().Concat(_addPanel.GetComponentElements());
        }

        internal override ActiveReportsModel CreateARModel(CredentialsService settings, IUIThreadInvokerFactory uiInvokerFactory)
        {
            // The concrete type matters: UpdateToolbarCommandsAction shows bDelete only when Model
            // is an ArReportExplorerModel.
            return new ArReportExplorerModel(this, settings, uiInvokerFactory);
        }

        internal override DataSetTree CreateDDRModel(CredentialsCacheService model)
        {
            // Returned as a DataSetTree, which is the type that enables the share-data-source
            // button.
            return new DataExplorerModel(model);
        }

        private void ScaleToCurrentDpi()
        {
            // Each image is rescaled from its own current size; every button needs an image here,
            // or reading .Size throws.
            bAdd.Image = DpiScaler.ScaleToCurrentDpi(bAdd.Image, bAdd.Image.Size);
            bAddDataDisplayControl.Image = DpiScaler.ScaleToCurrentDpi(bAddDataDisplayControl.Image, bAddDataDisplayControl.Image.Size);
            bEdit.Image = DpiScaler.ScaleToCurrentDpi(bEdit.Image, bEdit.Image.Size);
            bRemove.Image = DpiScaler.ScaleToCurrentDpi(bRemove.Image, bRemove.Image.Size);
            bShareDS.Image = DpiScaler.ScaleToCurrentDpi(bShareDS.Image, bShareDS.Image.Size);
            bEditSharedDS.Image = DpiScaler.ScaleToCurrentDpi(bEditSharedDS.Image, bEditSharedDS.Image.Size);
            bDelete.Image = DpiScaler.ScaleToCurrentDpi(bDelete.Image, bDelete.Image.Size);
        }

        private void InitTooltips()
        {
            toolTip.SetToolTip(bAdd, Res.AddReportIntoLibraryFromFile);
            toolTip.SetToolTip(bAddDataDisplayControl, Res.DataExplorerAddDataDisplayControl);
            toolTip.SetToolTip(bEdit, Res.Edit);
            toolTip.SetToolTip(bRemove, Res.DataExplorerRemove);
            toolTip.SetToolTip(bShareDS, Res.ShareDataSource);
            toolTip.SetToolTip(bEditSharedDS, Res.DataExplorerEditSharedDataSource);
            toolTip.SetToolTip(bDelete, Res.ExplorerTreeViewDelete);
        }

        internal override void UpdateToolbarCommandsAction()
        {
            // With the placeholder model, the method returns at once and every button keeps its
            // previous state.
            if (Model == DummyModel.Instance)
                return;

            _addPanel.UpdateModel(Model);

            // A fresh drop-down is built on every refresh. The handler below reads the
            // _addDropDown field when clicked, so it closes whichever drop-down is current.
            _addDropDown =
                new PopUpDropDown(_addPanel, addPanelVerticalOffset, addPanelHorizontalOffset) { IsDropDown = true };
            _addPanel.ClickAction += () => _addDropDown.Close();

            bAdd.Visible = Model != DummyModel.Instance && ContentsVisible;
            bEdit.Visible = bRemove.Visible = ToolbarVisible;
            SetButtonVisibility(bAddDataDisplayControl);

            SetButtonEnabling(bAddDataDisplayControl);
            SetButtonEnabling(bEdit);
            SetButtonEnabling(bRemove);


            if (Model is ArReportExplorerModel arModel)
            {
                bDelete.Visible = true;
                // With nothing selected, bDelete stays visible but keeps its previous Enabled
                // value.
                if (arModel.SelectedItem != null)
                    bDelete.Enabled = arModel.CanDelete(arModel.SelectedItem);
            }
            else
                bDelete.Visible = false;

            // Shown only when a data source in this report, not one from a master report, is
            // selected and its DataSourceReference is empty.
            bShareDS.Visible = Model is DataSetTree && Model.SelectedItem != null && Model.SelectedItem.Tag is DataSource && !((DataSetTree)Model).IsSelectedItemFromMasterReport && string.IsNullOrEmpty(((DataSource)Model.SelectedItem.Tag).DataSourceReference);

            if (bShareDS.Visible)
                bShareDS.Enabled = EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources);

            SetButtonVisibility(bEditSharedDS);
        }

        private void bAdd_Click(object sender, EventArgs e)
        {
            // Null until the first refresh with a real model, so clicks before then do nothing.
            if (_addDropDown != null)
                _addDropDown.Show(bAdd);
        }
        private void ExecuteButtonCommand(object sender, EventArgs e)
        {
            // Any sender that is not a Button is ignored.
            if (!(sender is Button button))
                return;

            ExecuteCommand((CommandID)button.Tag);
        }

        private void SetButtonVisibility(Button button)
        {
            // A Tag holding something other than a CommandID makes this cast throw; a null Tag
            // leaves the button unchanged.
            var cmd = (CommandID)button.Tag;
            if (cmd == null)
                return;
            button.Visible = IsCommandButtonVisible(cmd);
        }
        private void SetButtonEnabling(Button button)
        {
            var cmd = (CommandID)button.Tag;
            if (cmd == null)
                return;
            button.Enabled = IsCommandButtonEnabled(cmd);
        }

        private void DeleteExplorerItem(object sender, EventArgs e)
        {
            // Deletion applies only in the report-library model and only when an item is selected.
            if (Model is ArReportExplorerModel arModel && arModel.SelectedItem != null)
                arModel.DeleteItem(arModel.SelectedItem);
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
                    // The container also owns the toolTip, so disposing it disposes the tooltips
                    // too.
                    components.Dispose();
                }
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
            components = new System.ComponentModel.Container();
            toolTip = new System.Windows.Forms.ToolTip(components);
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(FlatReportExplorer));
            this.explorer = new GrapeCity.ActiveReports.Design.Win.Internal.LibraryTreeViewPanel();
            this.toolbarPanel = new GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel(toolTip);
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
            // explorer
            // 
            this.explorer.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
            resources.ApplyResources(this.explorer, "genericExplorer1");
            this.explorer.InvertIcon = null;
            this.explorer.Name = "genericExplorer1";
            this.explorer.ReApplyColors = null;
            this.explorer.RightToLeft = this.RightToLeft;
            // 
            // toolbarPanel
            // 
            resources.ApplyResources(this.toolbarPanel, "toolbarPanel");
            this.toolbarPanel.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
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
            this.bRemove.ActiveColor = global::System.Drawing.Color.Empty;
            this.bRemove.ActiveFontColor = global::System.Drawing.Color.Empty;
            resources.ApplyResources(this.bRemove, "bRemove");
            this.bRemove.FlatAppearance.BorderSize = 0;
            this.bRemove.HoverColor = global::System.Drawing.Color.Empty;
            this.bRemove.HoverFontColor = global::System.Drawing.Color.Empty;
            this.bRemove.IsTextShown = false;
            this.bRemove.Name = "bRemove";
            this.bRemove.NonActiveColor = global::System.Drawing.Color.Empty;
            this.bRemove.NonActiveFontColor = global::System.Drawing.Color.Empty;
            this.bRemove.UseVisualStyleBackColor = false;
            // 
            // bEdit
            // 
            this.bEdit.Active = false;
            this.bEdit.ActiveColor = global::System.Drawing.Color.Empty;
            this.bEdit.ActiveFontColor = global::System.Drawing.Color.Empty;
            resources.ApplyResources(this.bEdit, "bEdit");
            this.bEdit.FlatAppearance.BorderSize = 0;
            this.bEdit.HoverColor = global::System.Drawing.Color.Empty;
            this.bEdit.HoverFontColor = global::System.Drawing.Color.Empty;
            this.bEdit.IsTextShown = false;
            this.bEdit.Name = "bEdit";
            this.bEdit.NonActiveColor = global::System.Drawing.Color.Empty;
            this.bEdit.NonActiveFontColor = global::System.Drawing.Color.Empty;
            this.bEdit.UseVisualStyleBackColor = false;
            // 
            // bAdd
            // 
            this.bAdd.Active = false;
            this.bAdd.ActiveColor = global::System.Drawing.Color.Empty;
            this.bAdd.ActiveFontColor = global::System.Drawing.Color.Empty;
            resources.ApplyResources(this.bAdd, "bAdd");
            this.bAdd.FlatAppearance.BorderSize = 0;
            this.bAdd.HoverColor = global::System.Drawing.Color.Empty;
            this.bAdd.HoverFontColor = global::System.Drawing.Color.Empty;
            this.bAdd.IsTextShown = false;
            this.bAdd.Name = "bAdd";
            this.bAdd.NonActiveColor = global::System.Drawing.Color.Empty;
            this.bAdd.NonActiveFontColor = global::System.Drawing.Color.Empty;
            this.bAdd.UseVisualStyleBackColor = false;
            // 
            // bAddDataDisplayControl
            // 
            this.bAddDataDisplayControl.Active = false;
            this.bAddDataDisplayControl.ActiveColor = global::System.Drawing.Color.Empty;
            this.bAddDataDisplayControl.ActiveFontColor = global::System.Drawing.Color.Empty;
            resources.ApplyResources(this.bAddDataDisplayControl, "bAddDataDisplayControl");
            this.bAddDataDisplayControl.FlatAppearance.BorderSize = 0;
            this.bAddDataDisplayControl.HoverColor = global::System.Drawing.Color.Empty;
            this.bAddDataDisplayControl.HoverFontColor = global::System.Drawing.Color.Empty;
            this.bAddDataDisplayControl.IsTextShown = false;
            this.bAddDataDisplayControl.Name = "bAddDataDisplayControl";
            this.bAddDataDisplayControl.NonActiveColor = global::System.Drawing.Color.Empty;
            this.bAddDataDisplayControl.NonActiveFontColor = global::System.Drawing.Color.Empty;
            this.bAddDataDisplayControl.UseVisualStyleBackColor = false;
            // 
            // bShareDS
            // 
            this.bShareDS.Active = false;
            this.bShareDS.ActiveColor = global::System.Drawing.Color.Empty;
            this.bShareDS.ActiveFontColor = global::System.Drawing.Color.Empty;
            resources.ApplyResources(this.bShareDS, "bShareDS");
            this.bShareDS.FlatAppearance.BorderSize = 0;
            this.bShareDS.HoverColor = global::System.Drawing.Color.Empty;
            this.bShareDS.HoverFontColor = global::System.Drawing.Color.Empty;
            this.bShareDS.IsTextShown = false;
            this.bShareDS.Name = "bShareDS";
            this.bShareDS.NonActiveColor = global::System.Drawing.Color.Empty;
            this.bShareDS.NonActiveFontColor = global::System.Drawing.Color.Empty;
            this.bShareDS.UseVisualStyleBackColor = false;
            // 
            // bEditSharedDS
            // 
            this.bEditSharedDS.Active = false;
            this.bEditSharedDS.ActiveColor = global::System.Drawing.Color.Empty;
            this.bEditSharedDS.ActiveFontColor = global::System.Drawing.Color.Empty;
            resources.ApplyResources(this.bEditSharedDS, "bEditSharedDS");
            this.bEditSharedDS.FlatAppearance.BorderSize = 0;
            this.bEditSharedDS.HoverColor = global::System.Drawing.Color.Empty;
            this.bEditSharedDS.HoverFontColor = global::System.Drawing.Color.Empty;
            this.bEditSharedDS.IsTextShown = false;
            this.bEditSharedDS.Name = "bEditSharedDS";
            this.bEditSharedDS.NonActiveColor = global::System.Drawing.Color.Empty;
            this.bEditSharedDS.NonActiveFontColor = global::System.Drawing.Color.Empty;
            this.bEditSharedDS.UseVisualStyleBackColor = false;
            // 
            // bDelete
            // 
            this.bDelete.Active = false;
            this.bDelete.ActiveColor = global::System.Drawing.Color.Empty;
            this.bDelete.ActiveFontColor = global::System.Drawing.Color.Empty;
            resources.ApplyResources(this.bDelete, "bDelete");
            this.bDelete.FlatAppearance.BorderSize = 0;
            this.bDelete.HoverColor = global::System.Drawing.Color.Empty;
            this.bDelete.HoverFontColor = global::System.Drawing.Color.Empty;
            this.bDelete.IsTextShown = false;
            this.bDelete.Name = "bDelete";
            this.bDelete.NonActiveColor = global::System.Drawing.Color.Empty;
            this.bDelete.NonActiveFontColor = global::System.Drawing.Color.Empty;
            this.bDelete.UseVisualStyleBackColor = false;
            // 
            // FlatReportExplorer
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.Controls.Add(this.explorer);
            this.Controls.Add(this.toolbarPanel);
            this.Name = "FlatReportExplorer";
            this.toolbarPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
