/*
 * A Windows Forms control that pairs a GenericExplorer tree with a toolbar for adding, editing,
 * removing and sharing page-report items such as data sources, data sets, parameters, slicers,
 * embedded images and style sheets. The constructor builds the child controls, binds the base
 * model, assigns each toolbar item its image, text and CommandID tag, and then computes which
 * items are available. Top-level buttons reach ExecuteCommand through the toolbar's ItemClicked
 * handler, while Add menu items do so through their own Click handlers.
 * UpdateToolbarCommandsAction recomputes visibility and enabled state from the current Model, its
 * selected item and EnabledNodes. The FOR_TESTS_ONLY properties expose this state for tests.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
  /// <summary>
  /// Represents the Report Explorer which can display data sources, data sets, parameters, slicers and embedded images of the current page report and manage them.
  /// </summary>
  [LocalizedDescriptionAttribute2("Desc_ReportExplorer")]
  [System.Drawing.ToolboxBitmap(typeof(CommonResources), "CommonResources.ReportExplorer.bmp")]
  [ToolboxItem(true)]
  public class ReportExplorer : ReportExplorerInternal
  {
    /// <summary>
    /// BindToModel must run before InitializeToolbar, which reads Model to decide whether the Add
    /// Slicer item is visible; availability is then computed once for the initial model.
    /// </summary>
    public ReportExplorer()
    {
      InitializeComponent();
      // Set after InitializeComponent, so it replaces any font the resources applied. Child
      // controls that have no font of their own inherit it as an ambient property.
      this.Font = DefaultFontFactory.ApplicationDefaultFont;
      BindToModel();
      InitializeToolbar();
      UpdateToolbarCommandsAvailability();
    }

    /// <summary>
    /// Copies the control's back color onto the tree view, so changing BackColor on this control
    /// also recolors the explorer area.
    /// </summary>
    protected override void OnBackColorChanged(EventArgs e)
    {
      // The explorer is null while the base constructor runs, before InitializeComponent has
      // created it.
      if (explorer != null)
        explorer.SetTreeViewBackColor(this.BackColor);
      // The base call comes last, so BackColorChanged subscribers run after the tree already has
      // the new color.
      base.OnBackColorChanged(e);
    }

    /// <summary>
    /// Every toolbar item carries its CommandID in Tag; the Add drop-down has a null Tag, so
    /// clicking it fails the cast's use in ExecuteCommand unless handled elsewhere.
    /// </summary>
    private void toolbarToolStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      // Only the five top-level items raise this event; clicks on the Add drop-down's menu items
      // are raised by the drop-down, not by the toolbar.
      var commandID = (CommandID)e.ClickedItem.Tag;
      this.ExecuteCommand(commandID);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public override IEnumerable<ColorableElement> GetElements()
    {
      // Returns the Add drop-down's colorable elements first and the toolbar's after them. The
      // drop-down menu is a separate window rather than a child of the toolbar, so it has to be
      // listed on its own.
      return tsddbAdd.GetComponentElements().Concat(toolbarToolStrip.GetComponentElements());
    }
    #region ReportExplorerInternal impl.

    /// <summary>
    /// Assigns each item its image, text and command; the Add menu items run their command from
    /// their own Click handlers, while the top-level buttons go through the toolbar's ItemClicked
    /// handler.
    /// </summary>
    internal override void InitializeToolbar()
    {
      // ToolbarVisible gives the starting state, and SetToolbarVisibility can change it later.
      toolbarToolStrip.Visible = ToolbarVisible;

      tsddbAdd.Image = CommonSmartPanel.Add;
      tsddbAdd.ToolTipText = CommonResources.DataExplorerAdd;
      // The drop-down itself runs no command, so only its menu items carry a CommandID.
      tsddbAdd.Tag = null;

      addDataSetToolStripMenuItem.Image = GrapeCity.ActiveReports.Design.Win.Internal.ImageHelper2.MakeTransparentCopy(CommonResources.dataSet);
      addDataSetToolStripMenuItem.ToolTipText = CommonResources.DataExplorerAddDataSet;
      addDataSetToolStripMenuItem.Text = CommonResources.DataExplorerAddDataSet;
      addDataSetToolStripMenuItem.Tag = ReportDesignerCommands.DataExplorerAddDataSet;
      // The lambda reads Tag when the item is clicked, not when the handler is attached, so
      // assigning a new Tag later changes the command that runs.
      this.addDataSetToolStripMenuItem.Click += (a, b) => { this.ExecuteCommand((CommandID)this.addDataSetToolStripMenuItem.Tag); };

      addDataSourceToolStripMenuItem.Image = GrapeCity.ActiveReports.Design.Win.Internal.ImageHelper2.MakeTransparentCopy(CommonResources.CoreDataExplorerDataSource);
      addDataSourceToolStripMenuItem.ToolTipText = CommonResources.DataExplorerAddDataSource;
      addDataSourceToolStripMenuItem.Text = CommonResources.DataExplorerAddDataSource;
      addDataSourceToolStripMenuItem.Tag = ReportDesignerCommands.DataExplorerAddDataSource;
      addDataSourceToolStripMenuItem.Click += (a, b) => { this.ExecuteCommand((CommandID)this.addDataSourceToolStripMenuItem.Tag); };

      addEmbeddedImageToolStripMenuItem.Image = Resources.Images.CmdEmbededImages;
      addEmbeddedImageToolStripMenuItem.ToolTipText = CommonResources.DataExplorerAddEmbeddedImage;
      addEmbeddedImageToolStripMenuItem.Text = CommonResources.DataExplorerAddEmbeddedImage;
      addEmbeddedImageToolStripMenuItem.Tag = ReportDesignerCommands.DataExplorerAddEmbeddedImage;
      this.addEmbeddedImageToolStripMenuItem.Click += (a, b) => { this.ExecuteCommand((CommandID)this.addEmbeddedImageToolStripMenuItem.Tag); };

      this.addEmbeddedStylesheetToolStripMenuItem.Image = CommonResources.EmbeddedStyleSheets;
      this.addEmbeddedStylesheetToolStripMenuItem.ToolTipText = CommonResources.DataExplorerAddEmbeddedStyleSheet;
      this.addEmbeddedStylesheetToolStripMenuItem.Text = CommonResources.DataExplorerAddEmbeddedStyleSheet;
      this.addEmbeddedStylesheetToolStripMenuItem.Tag = ReportDesignerCommands.DataExplorerAddEmbeddedStyleSheet;
      this.addEmbeddedStylesheetToolStripMenuItem.Click += (a, b) => { ExecuteCommand((CommandID)addEmbeddedStylesheetToolStripMenuItem.Tag); };

      addParameterToolStripMenuItem.Image = CommonResources.ReportSmartPanelParametersIconSmall;
      addParameterToolStripMenuItem.ToolTipText = CommonResources.DataExplorerAddParameter;
      addParameterToolStripMenuItem.Text = CommonResources.DataExplorerAddParameter;
      addParameterToolStripMenuItem.Tag = ReportDesignerCommands.DataExplorerAddParameter;
      addParameterToolStripMenuItem.Click += (a, b) => { this.ExecuteCommand((CommandID)this.addParameterToolStripMenuItem.Tag); };

      addSlicerToolStripMenuItem.Image = CommonResources.ReportSmartPanelSlicersIconSmall;
      addSlicerToolStripMenuItem.ToolTipText = CommonResources.DataExplorerAddSlicer;
      addSlicerToolStripMenuItem.Text = CommonResources.DataExplorerAddSlicer;
      addSlicerToolStripMenuItem.Tag = ReportDesignerCommands.DataExplorerAddSlicer;
      // Only this line and SetAddSlicerMenuVisibility set the slicer item's visibility;
      // UpdateToolbarCommandsAction changes only its Enabled state.
      addSlicerToolStripMenuItem.Visible = Model.SlicersNodeVisible;
      addSlicerToolStripMenuItem.Click += (a, b) => { this.ExecuteCommand((CommandID)this.addSlicerToolStripMenuItem.Tag); };

      // The top-level buttons use the Image display style and get no Text, so the tooltip is their
      // only label.
      tsbEdit.Image = CommonResources.EditDataElement;
      tsbEdit.ToolTipText = CommonResources.DataExplorerEdit;
      tsbEdit.Tag = ReportDesignerCommands.DataExplorerEdit;
      this.tsbDelete.Image = Resources.Images.CmdDelete;
      this.tsbDelete.ToolTipText = CommonResources.DataExplorerRemove;
      this.tsbDelete.Tag = ReportDesignerCommands.DataExplorerRemove;
      this.tsbShareDataSource.Image = CommonResources.SharedDataSource;
      this.tsbShareDataSource.ToolTipText = CommonResources.DataExplorerShareDataSource;
      this.tsbShareDataSource.Tag = ReportDesignerCommands.DataExplorerShareDataSource;
      this.tsbEditSharedDataSource.ToolTipText = CommonResources.DataExplorerEditSharedDataSource;
      this.tsbEditSharedDataSource.Image = CommonResources.EditSharedDataSource;
      this.tsbEditSharedDataSource.Tag = ReportDesignerCommands.DataExplorerEditSharedDataSource;

    }

    /// <summary>
    /// Shows only the actions that fit the current model and selection; with the null model every
    /// toolbar item is hidden.
    /// </summary>
    internal override void UpdateToolbarCommandsAction()
    {
      if (this.Model is ReportExplorerInternal.NullExplorerModel)
      {
        // Items holds only the five top-level entries, not the Add menu items. Those keep their
        // own Visible values and are out of reach only because the drop-down button is hidden.
        this.toolbarToolStrip.Items.Cast<ToolStripItem>().ForEach(a => { a.Visible = false; });
        return;
      }

      // Makes every item visible first, so that the checks below only have to hide what does not
      // apply.
      this.toolbarToolStrip.Items.Cast<ToolStripItem>().ForEach(a => { a.Visible = true; });

      // A flags test: if EnabledNodes holds only DataSources, Add Parameter stays visible but is
      // greyed out, while Add Data Source stays enabled.
      addParameterToolStripMenuItem.Enabled = this.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters);
      // The slicer item's enabled state comes from the model, not from EnabledNodes.
      addSlicerToolStripMenuItem.Enabled = Model.SlicersNodeEnabled;
      addDataSourceToolStripMenuItem.Enabled = this.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources);
      // Add Data Set appears only for a data set not bound to a shared data set, or for a valid
      // data source.
      addDataSetToolStripMenuItem.Visible = Model.SelectedItem != null && ((Model.SelectedItem.Tag is GrapeCity.ActiveReports.PageReportModel.IDataSet && ((GrapeCity.ActiveReports.PageReportModel.IDataSet)Model.SelectedItem.Tag).SharedDataSet == null) || (Model.SelectedItem.Tag is GrapeCity.ActiveReports.PageReportModel.DataSource && Model.SelectedItem.Valid));
      
      // Edit and Delete stay visible and are only enabled or disabled, according to the base
      // class's check for their commands.
      tsbEdit.Enabled = this.IsCommandButtonEnabled((CommandID)tsbEdit.Tag);
      tsbDelete.Enabled = this.IsCommandButtonEnabled((CommandID)tsbDelete.Tag);
      // For any model that is not a ReportExplorerTree this is false, so master-report filtering
      // applies only to that model type.
      bool nSelectedNodeFromMasterReport = Model is ReportExplorerTree && (Model as ReportExplorerTree).IsSelectedItemFromMasterReport;
      // Sharing is offered only for a data source of this report, not of a master report, that
      // does not already refer to a shared data source.
      tsbShareDataSource.Visible = Model.SelectedItem != null && Model.SelectedItem.Tag is GrapeCity.ActiveReports.PageReportModel.DataSource && !nSelectedNodeFromMasterReport && string.IsNullOrEmpty(((GrapeCity.ActiveReports.PageReportModel.DataSource)Model.SelectedItem.Tag).DataSourceReference);
      // Unlike Share, the Edit Shared button's visibility comes from the base class's check for
      // its command rather than from the selection here.
      tsbEditSharedDataSource.Visible = this.IsCommandButtonVisible((CommandID)tsbEditSharedDataSource.Tag);
      // Both share buttons follow the DataSources flag, whatever their visibility.
      tsbShareDataSource.Enabled = tsbEditSharedDataSource.Enabled = this.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources);

      //When add data source button is displayed on tool bar, we need to check if we can use local data source
      if (this.Model is ReportExplorerTree)
      {
        // Runs last so it overrides any earlier visibility of the Add Data Source item for this
        // model type.
        var pageReportState = this.Model as ReportExplorerTree;
        // A ReportExplorerTree that cannot use local data sources hides Add Data Source, even if
        // SetAddDataSourceMenuVisibility showed it earlier.
        this.addDataSourceToolStripMenuItem.Visible = pageReportState.CanUseLocalDataSources;
      }
    }

    /// <summary>
    /// Sets the whole strip, which UpdateToolbarCommandsAction never touches, so this setting
    /// persists across updates.
    /// </summary>
    internal override void SetToolbarVisibility(bool visible)
    {
      toolbarToolStrip.Visible = visible;
    }

    /// <summary>
    /// For a ReportExplorerTree model, the next UpdateToolbarCommandsAction overwrites this value
    /// with CanUseLocalDataSources.
    /// </summary>
    internal override void SetAddDataSourceMenuVisibility(bool visible)
    {
      addDataSourceToolStripMenuItem.Visible = visible;
    }

    /// <summary>
    /// Nothing in UpdateToolbarCommandsAction sets this item's visibility, so the value given here
    /// persists.
    /// </summary>
    internal override void SetAddParameterMenuVisibility(bool visible)
    {
      addParameterToolStripMenuItem.Visible = visible;
    }

    internal override void SetAddSlicerMenuVisibility(bool visible)
    {
      addSlicerToolStripMenuItem.Visible = visible;
    }

    /// <summary>
    /// The model gets a reference to this control, unlike the tree model, which is created without
    /// arguments.
    /// </summary>
    internal override ReportExplorer2 CreateARModel()
    {
      return new ReportExplorer2(this);
    }

    internal override ReportExplorerTree CreateDDRModel()
    {
      return new ReportExplorerTree();
    }

    /// <summary>
    /// Lets tests see which model the base class currently holds.
    /// </summary>
    internal ExplorerModelBase FOR_TESTS_ONLY_CurrentModel
    {
      get
      {
        return Model;
      }
    }

    internal bool FOR_TESTS_ONLY_ToolbarToolStripVisible
    {
      get
      {
        return this.toolbarToolStrip.Visible;
      }
    }

    /// <summary>
    /// Available reflects the item's own setting even when the drop-down is closed, unlike Visible,
    /// which also depends on the parent being shown.
    /// </summary>
    internal bool FOR_TESTS_ONLY_AddDataSetButtonVisible
    {
      get
      {
        return this.addDataSetToolStripMenuItem.Available;
      }
    }

    internal bool FOR_TESTS_ONLY_AddDataSourceButtonVisible
    {
      get
      {
        return this.addDataSourceToolStripMenuItem.Available;
      }
    }

        /// <summary>
        /// No code in this class changes this item's visibility after setup, so this reflects its
        /// initial or designer state.
        /// </summary>
        internal bool FOR_TESTS_ONLY_AddEmbeddedImageButtonVisible
    {
      get
      {
        return this.addEmbeddedImageToolStripMenuItem.Available;
      }
    }

    internal bool FOR_TESTS_ONLY_AddParameterButtonVisible
    {
      get
      {
        return this.addParameterToolStripMenuItem.Available;
      }
    }

    internal bool FOR_TESTS_ONLY_EditButtonEnabled
    {
      get
      {
        return this.tsbEdit.Enabled;
      }
    }

    internal bool FOR_TESTS_ONLY_DeleteButtonEnabled
    {
      get
      {
        return this.tsbDelete.Enabled;
      }
    }

    /// <summary>
    /// Unlike the Add menu getters, this reads Visible, which is false whenever the toolbar is not
    /// shown, even if the item's own setting is on.
    /// </summary>
    internal bool FOR_TESTS_ONLY_ShareDataSourceVisible
    {
      get
      {
        return this.tsbShareDataSource.Visible;
      }
    }

    internal GenericExplorer FOR_TESTS_ONLY_GenericExplorer
    {
      get
      {
        return this.explorer;
      }
    }
    #endregion

    #region Disposing

    /// <summary>
    /// The components container is disposed only on an explicit Dispose, not during finalization.
    /// The base Control disposes the child controls held in Controls.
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
    #endregion

    #region Windows Forms Designer generated code

    /// <summary>
    /// Creates the tree and the toolbar, puts the five top-level items on the toolbar and the six
    /// Add entries in the drop-down, and applies localized layout resources while layout is
    /// suspended. Images, tooltips, texts and tags are assigned afterwards by InitializeToolbar.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportExplorer));
      this.explorer = new GenericExplorer();
      this.toolbarToolStrip = new System.Windows.Forms.ToolStrip();
      this.tsddbAdd = new System.Windows.Forms.ToolStripDropDownButton();
      this.addDataSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.addDataSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.addParameterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.addSlicerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.addEmbeddedImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.addEmbeddedStylesheetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.tsbEdit = new System.Windows.Forms.ToolStripButton();
      this.tsbDelete = new System.Windows.Forms.ToolStripButton();
      this.tsbShareDataSource = new System.Windows.Forms.ToolStripButton();
      this.tsbEditSharedDataSource = new System.Windows.Forms.ToolStripButton();
      this.toolbarToolStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // genericExplorer1
      // 
      resources.ApplyResources(this.explorer, "genericExplorer1");
      this.explorer.Name = "genericExplorer1";
      this.explorer.RightToLeft = this.RightToLeft;
      this.explorer.AutoScaleMode = AutoScaleMode.Dpi;
      this.explorer.AutoScaleDimensions = new SizeF(96F, 96F);
      // 
      // toolbarToolStrip
      // 
      this.toolbarToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsddbAdd,
            this.tsbEdit,
            this.tsbDelete,
            this.tsbShareDataSource,
            this.tsbEditSharedDataSource});
      resources.ApplyResources(this.toolbarToolStrip, "toolbarToolStrip");
      this.toolbarToolStrip.Name = "toolbarToolStrip";
      this.toolbarToolStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolbarToolStrip_ItemClicked);
      // 
      // tsddbAdd
      // 
      this.tsddbAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsddbAdd.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addDataSourceToolStripMenuItem,
            this.addDataSetToolStripMenuItem,
            this.addParameterToolStripMenuItem,
            this.addSlicerToolStripMenuItem,
            this.addEmbeddedImageToolStripMenuItem,
            this.addEmbeddedStylesheetToolStripMenuItem});
      resources.ApplyResources(this.tsddbAdd, "tsddbAdd");
      this.tsddbAdd.Name = "tsddbAdd";
      // 
      // addDataSourceToolStripMenuItem
      // 
      this.addDataSourceToolStripMenuItem.Name = "addDataSourceToolStripMenuItem";
      resources.ApplyResources(this.addDataSourceToolStripMenuItem, "addDataSourceToolStripMenuItem");
      // 
      // addDataSetToolStripMenuItem
      // 
      this.addDataSetToolStripMenuItem.Name = "addDataSetToolStripMenuItem";
      resources.ApplyResources(this.addDataSetToolStripMenuItem, "addDataSetToolStripMenuItem");
      // 
      // addParameterToolStripMenuItem
      // 
      this.addParameterToolStripMenuItem.Name = "addParameterToolStripMenuItem";
      resources.ApplyResources(this.addParameterToolStripMenuItem, "addParameterToolStripMenuItem");
      // 
      // addSlicerToolStripMenuItem
      // 
      this.addSlicerToolStripMenuItem.Name = "addSlicerToolStripMenuItem";
      resources.ApplyResources(this.addSlicerToolStripMenuItem, "addSlicerToolStripMenuItem");
      // 
      // addEmbeddedImageToolStripMenuItem
      // 
      this.addEmbeddedImageToolStripMenuItem.Name = "addEmbeddedImageToolStripMenuItem";
      resources.ApplyResources(this.addEmbeddedImageToolStripMenuItem, "addEmbeddedImageToolStripMenuItem");
      // 
      // addEmbeddedStylesheetToolStripMenuItem
      // 
      this.addEmbeddedStylesheetToolStripMenuItem.Name = "addEmbeddedStylesheetToolStripMenuItem";
      resources.ApplyResources(this.addEmbeddedStylesheetToolStripMenuItem, "addEmbeddedStylesheetToolStripMenuItem");
      // 
      // tsbEdit
      // 
      this.tsbEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tsbEdit, "tsbEdit");
      this.tsbEdit.Name = "tsbEdit";
      // 
      // tsbDelete
      // 
      this.tsbDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tsbDelete, "tsbDelete");
      this.tsbDelete.Name = "tsbDelete";
      // 
      // tsbShareDataSource
      // 
      this.tsbShareDataSource.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tsbShareDataSource, "tsbShareDataSource");
      this.tsbShareDataSource.Name = "tsbShareDataSource";
      // 
      // tsbEditSharedDataSource
      // 
      this.tsbEditSharedDataSource.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tsbEditSharedDataSource, "tsbEditSharedDataSource");
      this.tsbEditSharedDataSource.Name = "tsbEditSharedDataSource";
      // 
      // ReportExplorer
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add(this.explorer);
      this.Controls.Add(this.toolbarToolStrip);
      this.Name = "ReportExplorer";

      this.toolbarToolStrip.ResumeLayout(false);
      this.toolbarToolStrip.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    /// <summary>
    /// Disposed in Dispose(bool) when it is not null.
    /// </summary>
    IContainer components;
    ToolStrip toolbarToolStrip;
    ToolStripDropDownButton tsddbAdd;
    ToolStripMenuItem addDataSourceToolStripMenuItem;
    ToolStripMenuItem addDataSetToolStripMenuItem;
    ToolStripMenuItem addParameterToolStripMenuItem;
    ToolStripMenuItem addSlicerToolStripMenuItem;
    ToolStripMenuItem addEmbeddedImageToolStripMenuItem;
    ToolStripButton tsbEdit;
    ToolStripButton tsbDelete;
    ToolStripButton tsbShareDataSource;
    ToolStripButton tsbEditSharedDataSource;
    /// <summary>
    /// Declared last but shown last in the Add menu as well, because menu order follows the
    /// AddRange call in InitializeComponent, not the field order.
    /// </summary>
    ToolStripMenuItem addEmbeddedStylesheetToolStripMenuItem;
  }
}
