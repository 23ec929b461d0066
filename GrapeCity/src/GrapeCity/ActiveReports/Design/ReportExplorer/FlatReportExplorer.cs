/*
 * A report designer explorer control that pairs a ReportExplorerPanel with a flat toolbar of hover
 * buttons and a popup add panel. The constructor builds the controls, tags the command buttons
 * with CommandIDs and wires their click handlers. Each toolbar update then gives the add panel the
 * current model, builds a new add drop-down, and sets button visibility and enabling from the
 * Model and its selection. Tagged buttons run their command through ExecuteCommand, the add button
 * opens the drop-down, and the delete button deletes the selection through a ReportExplorer3
 * model. A paint handler draws a separator under the toolbar through a window device context taken
 * from User32.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using PopUpForms = GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    /// <summary>
    /// Hidden from the toolbox and from editor browsing; the base setters for toolbar and menu
    /// visibility are overridden here with empty bodies.
    /// </summary>
    [ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
    public class FlatReportExplorer : ReportExplorerInternal
    {
        /// <summary>
        /// Offsets in pixels passed to the add drop-down when it is created.
        /// </summary>
        private int addPanelVerticalOffset = 5;
        private int addPanelHorizontalOffset = 4;

        private PopUpDropDown _addDropDown;
        /// <summary>
        /// One panel for the control's lifetime; every drop-down built in
        /// UpdateToolbarCommandsAction wraps this same instance, and GetElements includes its
        /// colorable elements.
        /// </summary>
        private FlatReportExplorerAddPopupPanel _addPanel;
        public FlatReportExplorer()
        {
            // Must run first, because InitializeToolbar, BindToModel and InitTooltips use the
            // buttons and toolTip it creates.
            InitializeComponent();
            InitializeToolbar();
            BindToModel();
            InitTooltips();
            // Built without a model; UpdateModel supplies one when the toolbar is updated.
            _addPanel = new FlatReportExplorerAddPopupPanel(null);
            // Draws the separator after each toolbar panel paint; see OnPaint.
            toolbarPanel.Paint += OnPaint;
            // Runs last, after the buttons, tags, tooltips and add panel all exist.
            UpdateToolbarCommandsAvailability();
        }

        /// <summary>
        /// Empty on purpose: this toolbar sets its own button visibility in
        /// UpdateToolbarCommandsAction, so base requests are ignored.
        /// </summary>
        internal override void SetToolbarVisibility(bool visible)
        {
        }

        /// <summary>
        /// No-op, as are the two overrides after it, so these calls leave the control unchanged.
        /// </summary>
        internal override void SetAddDataSourceMenuVisibility(bool visible)
        {
        }

        internal override void SetAddParameterMenuVisibility(bool visible)
        {
        }

        internal override void SetAddSlicerMenuVisibility(bool visible)
        {
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override IEnumerable<ColorableElement> GetElements()
        {
            // Returns the toolbar's and the add panel's colorable elements together, so theming
            // reaches the popup too.
            return toolbarPanel.GetComponentElements<TooltipPanel>().Concat(_addPanel.GetComponentElements<FlatReportExplorerAddPopupPanel>());
        }

        /// <summary>
        /// Passes this control to ReportExplorer3; UpdateToolbarCommandsAction and
        /// DeleteExplorerItem check for this model type to show bDelete and to delete.
        /// </summary>
        internal override ReportExplorer2 CreateARModel()
        {
            return new ReportExplorer3(this);
        }

        /// <summary>
        /// Being a ReportExplorerTree is what lets bShareDS become visible in
        /// UpdateToolbarCommandsAction.
        /// </summary>
        internal override ReportExplorerTree CreateDDRModel()
        {
            return new FlatReportExplorerTree();
        }

        private void InitTooltips()
        {
            toolTip.SetToolTip(bAdd, CommonResources.AddReportIntoLibraryFromFile);
            toolTip.SetToolTip(bEdit, CommonResources.Edit);
            toolTip.SetToolTip(bRemove, CommonResources.DataExplorerRemove);
            toolTip.SetToolTip(bShareDS, CommonResources.ShareDataSource);
            toolTip.SetToolTip(bEditSharedDS, CommonResources.DataExplorerEditSharedDataSource);
            toolTip.SetToolTip(bDelete, CommonResources.ExplorerTreeViewDelete);
        }

        internal override void InitializeToolbar()
        {
            // These Tags hold the CommandIDs that ExecuteButtonCommand, SetButtonVisibility and
            // SetButtonEnabling read. bAdd is set to null and bDelete keeps the default null Tag,
            // so neither carries a command.
            bEdit.Tag = ReportDesignerCommands.DataExplorerEdit;
            bRemove.Tag = ReportDesignerCommands.DataExplorerRemove;
            bAdd.Tag = null;
            bShareDS.Tag = ReportDesignerCommands.DataExplorerShareDataSource;
            bEditSharedDS.Tag = ReportDesignerCommands.DataExplorerEditSharedDataSource;
            // bAdd opens the popup and bDelete deletes through the model, instead of running a
            // command.
            bAdd.Click += bAdd_Click;
            bEdit.Click += ExecuteButtonCommand;
            bRemove.Click += ExecuteButtonCommand;
            bShareDS.Click += ExecuteButtonCommand;
            bEditSharedDS.Click += ExecuteButtonCommand;
            bDelete.Click += DeleteExplorerItem;
        }

        internal override void UpdateToolbarCommandsAction()
        {
            // With the null model the method returns before any button changes, so the buttons
            // keep their previous state.
            if (Model is ReportExplorerInternal.NullExplorerModel)
                return;
            // Gives the add panel the current model before the new drop-down wraps it.
            _addPanel.UpdateModel(Model);
            // A new drop-down is built on every update; the field always holds the latest one for
            // bAdd_Click.
            _addDropDown = new PopUpDropDown(_addPanel, addPanelVerticalOffset, addPanelHorizontalOffset);
            _addDropDown.IsDropDown = true;
            // A handler is added on every update, and each one closes whatever drop-down the field
            // holds when the click happens.
            _addPanel.ClickAction += () =>
            {
                _addDropDown.Close();
            };
            bAdd.Visible = !(Model is ReportExplorerInternal.NullExplorerModel) && ContentsVisible;
            // bEdit and bRemove share one visibility flag but are enabled separately from their
            // own command status.
            bEdit.Visible = bRemove.Visible = ToolbarVisible;
            SetButtonEnabling(bEdit);
            SetButtonEnabling(bRemove);
            var arModel = Model as ReportExplorer3;
            // bDelete appears only with a ReportExplorer3 model, such as the one CreateARModel
            // builds.
            bDelete.Visible = arModel != null;
            // bDelete.Enabled changes only when an item is selected; with no selection it keeps
            // its last value.
            if (arModel?.SelectedItem != null)
            {
                bDelete.Enabled = arModel.CanDelete(arModel.SelectedItem);
            }
            // Share is offered only for a data source selected in a tree model that does not come
            // from the master report and has no DataSourceReference yet, so an already shared
            // source never shows it.
            bShareDS.Visible = Model is ReportExplorerTree && Model.SelectedItem != null &&
                Model.SelectedItem.Tag is DataSource &&
                !(Model as ReportExplorerTree).IsSelectedItemFromMasterReport &&
                string.IsNullOrEmpty(((DataSource)Model.SelectedItem.Tag).DataSourceReference);
            if (bShareDS.Visible)
            {
                // Visibility depends on the selection, but enabling also depends on whether data
                // source nodes are enabled.
                bShareDS.Enabled = EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources);
            }
            // bEditSharedDS takes its visibility from its command status; bEdit and bRemove use
            // command status only for enabling.
            SetButtonVisibility(bEditSharedDS);
        }

        private void bAdd_Click(object sender, EventArgs e)
        {
            // Stays null until the first update with a real model, so clicks before that do
            // nothing.
            if (_addDropDown != null)
            {
                _addDropDown.Show(bAdd);
            }
        }

        private void ExecuteButtonCommand(object sender, EventArgs e)
        {
            var button = sender as Button;
            if (button == null)
                return;
            // Only buttons tagged with a CommandID in InitializeToolbar are wired to this handler.
            ExecuteCommand((CommandID)button.Tag);
        }

        private void SetButtonVisibility(Button button)
        {
            // bAdd and bDelete carry no command in Tag, so the cast gives null and the button is
            // left as it is.
            var id = (CommandID)button.Tag;
            if (id == null)
                return;
            button.Visible = IsCommandButtonVisible(id);
        }

        /// <summary>
        /// Same null-Tag rule as SetButtonVisibility, applied to Enabled instead.
        /// </summary>
        private void SetButtonEnabling(Button button)
        {
            var id = (CommandID)button.Tag;
            if (id == null)
                return;
            button.Enabled = IsCommandButtonEnabled(id);
        }

        private void DeleteExplorerItem(object sender, EventArgs e)
        {
            // Does nothing unless the model is a ReportExplorer3 with a selected item.
            var arModel = Model as ReportExplorer3;
            if (arModel?.SelectedItem != null)
            {
                arModel.DeleteItem(arModel.SelectedItem);
            }
        }

        /// <summary>
        /// The parameters are the window handle, the clip region and the DCX flags passed as an
        /// int.
        /// </summary>
        [DllImport("User32.dll")]
        internal static extern IntPtr GetDCEx(IntPtr a, IntPtr b, int c);

        [DllImport("User32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        private void OnPaint(object sender, PaintEventArgs e)
        {
            // Light grey line, set apart from the 241 grey background set in InitializeComponent.
            var color = Color.FromArgb(224, 224, 224);
            // Cache takes a common DC from the system cache, which must be given back with
            // ReleaseDC; LockWindowUpdate allows drawing even while window updates are locked.
            var flags = DeviceContextValues.Window | DeviceContextValues.Cache | DeviceContextValues.LockWindowUpdate;
            var handle = Handle;
            // A zero region asks for no extra clipping.
            var hrgnClip = IntPtr.Zero;
            // GetDCEx with the Window flag gives a device context for this whole control, so the
            // line is drawn in this control's coordinates, using the toolbar panel's bounds.
            var hdc = GetDCEx(handle, hrgnClip, (int)flags);
            try
            {
                // The Graphics is disposed before ReleaseDC runs in finally, so the DC is released
                // only after drawing ends. With toolbarPanel Left 0, Right 200 and Bottom 30, the
                // line runs from (4, 29) to (198, 29).
                using (Graphics graphics = Graphics.FromHdc(hdc))
                using (Pen pen = new Pen(color, 1))
                {
                    // Draws a 1-pixel separator along the toolbar's bottom edge, inset 4 pixels on the
                    // left and 2 on the right.
                    graphics.DrawLine(pen, new Point(toolbarPanel.Left + 4, toolbarPanel.Bottom - 1), new Point(toolbarPanel.Right - 2, toolbarPanel.Bottom - 1));
                }
            }
            finally
            {
                // Runs even if drawing throws, so the cached DC is returned on every paint.
                ReleaseDC(handle, hdc);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The container owns toolTip, so disposing it also disposes the tooltip.
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout and text come from this type's resources by key; explorer uses the key
        /// genericExplorer1 as its Name. Layout is suspended while the controls are set up and
        /// resumed without an immediate layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            toolTip = new ToolTip(components);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlatReportExplorer));
            explorer = new ReportExplorerPanel();
            toolbarPanel = new TooltipPanel(toolTip);
            bRemove = new HoverButton();
            bDelete = new HoverButton();
            bEdit = new HoverButton();
            bAdd = new HoverButton();
            bShareDS = new HoverButton();
            bEditSharedDS = new HoverButton();
            toolbarPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // explorer
            // 
            explorer.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
            resources.ApplyResources(explorer, "genericExplorer1");
            explorer.InvertIcon = null;
            explorer.Name = "genericExplorer1";
            explorer.ReApplyColors = null;
            explorer.RightToLeft = this.RightToLeft;
            // 
            // toolbarPanel
            // 
            resources.ApplyResources(toolbarPanel, "toolbarPanel");
            toolbarPanel.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
            toolbarPanel.Controls.Add(this.bDelete);
            toolbarPanel.Controls.Add(this.bEditSharedDS);
            toolbarPanel.Controls.Add(this.bShareDS);
            toolbarPanel.Controls.Add(this.bRemove);
            toolbarPanel.Controls.Add(this.bEdit);
            toolbarPanel.Controls.Add(this.bAdd);
            toolbarPanel.Name = "toolbarPanel";
            // 
            // bRemove
            // 
            bRemove.Active = false;
            bRemove.ActiveColor = System.Drawing.Color.Empty;
            bRemove.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(bRemove, "bRemove");
            bRemove.FlatAppearance.BorderSize = 0;
            bRemove.HoverColor = System.Drawing.Color.Empty;
            bRemove.HoverFontColor = System.Drawing.Color.Empty;
            bRemove.IsTextShown = false;
            bRemove.Name = "bRemove";
            bRemove.NonActiveColor = System.Drawing.Color.Empty;
            bRemove.NonActiveFontColor = System.Drawing.Color.Empty;
            bRemove.UseVisualStyleBackColor = false;
            // 
            // bEdit
            // 
            bEdit.Active = false;
            bEdit.ActiveColor = System.Drawing.Color.Empty;
            bEdit.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(bEdit, "bEdit");
            bEdit.FlatAppearance.BorderSize = 0;
            bEdit.HoverColor = System.Drawing.Color.Empty;
            bEdit.HoverFontColor = System.Drawing.Color.Empty;
            bEdit.IsTextShown = false;
            bEdit.Name = "bEdit";
            bEdit.NonActiveColor = System.Drawing.Color.Empty;
            bEdit.NonActiveFontColor = System.Drawing.Color.Empty;
            bEdit.UseVisualStyleBackColor = false;
            // 
            // bAdd
            // 
            bAdd.Active = false;
            bAdd.ActiveColor = System.Drawing.Color.Empty;
            bAdd.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(bAdd, "bAdd");
            bAdd.FlatAppearance.BorderSize = 0;
            bAdd.HoverColor = System.Drawing.Color.Empty;
            bAdd.HoverFontColor = System.Drawing.Color.Empty;
            bAdd.IsTextShown = false;
            bAdd.Name = "bAdd";
            bAdd.NonActiveColor = System.Drawing.Color.Empty;
            bAdd.NonActiveFontColor = System.Drawing.Color.Empty;
            bAdd.UseVisualStyleBackColor = false;
            // 
            // bShareDS
            // 
            bShareDS.Active = false;
            bShareDS.ActiveColor = System.Drawing.Color.Empty;
            bShareDS.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(bShareDS, "bShareDS");
            bShareDS.FlatAppearance.BorderSize = 0;
            bShareDS.HoverColor = System.Drawing.Color.Empty;
            bShareDS.HoverFontColor = System.Drawing.Color.Empty;
            bShareDS.IsTextShown = false;
            bShareDS.Name = "bShareDS";
            bShareDS.NonActiveColor = System.Drawing.Color.Empty;
            bShareDS.NonActiveFontColor = System.Drawing.Color.Empty;
            bShareDS.UseVisualStyleBackColor = false;
            // 
            // bEditSharedDS
            // 
            bEditSharedDS.Active = false;
            bEditSharedDS.ActiveColor = System.Drawing.Color.Empty;
            bEditSharedDS.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(bEditSharedDS, "bEditSharedDS");
            bEditSharedDS.FlatAppearance.BorderSize = 0;
            bEditSharedDS.HoverColor = System.Drawing.Color.Empty;
            bEditSharedDS.HoverFontColor = System.Drawing.Color.Empty;
            bEditSharedDS.IsTextShown = false;
            bEditSharedDS.Name = "bEditSharedDS";
            bEditSharedDS.NonActiveColor = System.Drawing.Color.Empty;
            bEditSharedDS.NonActiveFontColor = System.Drawing.Color.Empty;
            bEditSharedDS.UseVisualStyleBackColor = false;
            // 
            // bDelete
            // 
            bDelete.Active = false;
            bDelete.ActiveColor = System.Drawing.Color.Empty;
            bDelete.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(bDelete, "bDelete");
            bDelete.FlatAppearance.BorderSize = 0;
            bDelete.HoverColor = System.Drawing.Color.Empty;
            bDelete.HoverFontColor = System.Drawing.Color.Empty;
            bDelete.IsTextShown = false;
            bDelete.Name = "bDelete";
            bDelete.NonActiveColor = System.Drawing.Color.Empty;
            bDelete.NonActiveFontColor = System.Drawing.Color.Empty;
            bDelete.UseVisualStyleBackColor = false;
            // 
            // FlatReportExplorer
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.Controls.Add(this.explorer);
            this.Controls.Add(this.toolbarPanel);
            this.Name = "FlatReportExplorer";
            toolbarPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Owns toolTip through the ToolTip(components) constructor, so Dispose releases the
        /// tooltip with it.
        /// </summary>
        private IContainer components;
        private TooltipPanel toolbarPanel;
        /// <summary>
        /// Declared through the PopUpForms alias, which names the same namespace as the unaliased
        /// HoverButton created in InitializeComponent.
        /// </summary>
        private PopUpForms.HoverButton bAdd;
        private PopUpForms.HoverButton bEdit;
        private PopUpForms.HoverButton bRemove;
        private PopUpForms.HoverButton bDelete;
        private ToolTip toolTip;
        private PopUpForms.HoverButton bEditSharedDS;
        private PopUpForms.HoverButton bShareDS;
    }
}
