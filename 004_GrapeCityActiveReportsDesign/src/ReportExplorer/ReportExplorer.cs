/*
 * A WinForms designer control that pairs a tree explorer with a toolbar of report commands, where
 * each toolbar item holds a CommandID in its Tag and every click is routed to ExecuteCommand. The
 * constructor builds the child controls, binds to the model, fills in toolbar images and captions,
 * and then computes item availability. UpdateToolbarCommandsAction recomputes visibility and
 * enabled state from the current model, its selected item and the EnabledNodes flags. The two
 * factory overrides let the base class create either model kind with this control as its view.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

using GdiDefaultFontFactory = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	/// <summary>
	/// Designer for working with the hierarchy of report elements.
	/// </summary>
	[ResourceDescription("Desc_ReportExplorer")]
	[ToolboxBitmap(typeof(CommonResources), "CommonResources.ReportExplorer.bmp")]
	[ToolboxItem(true)]
	public class ReportExplorer : ReportExplorerInternal
	{
		private IContainer components;
		private ToolStrip toolbarToolStrip;
		private ToolStripDropDownButton tsddbAdd;
		private ToolStripMenuItem addDataSourceToolStripMenuItem;
		private ToolStripMenuItem addDataSetToolStripMenuItem;
		private ToolStripMenuItem addParameterToolStripMenuItem;
		private ToolStripMenuItem addSlicerToolStripMenuItem;
		private ToolStripMenuItem addEmbeddedImageToolStripMenuItem;
		private ToolStripButton tsbEdit;
		private ToolStripButton tsbDelete;
		private ToolStripButton tsbAddDataDisplayRegion;
		private ToolStripButton tsbShareDataSource;
		private ToolStripButton tsbEditSharedDataSource;
		private ToolStripMenuItem addEmbeddedStylesheetToolStripMenuItem;
		/// <summary>
		/// Handle seen by the previous OnHandleCreated, used to skip recomputing when the same
		/// handle is reported again.
		/// </summary>
		private IntPtr _lastHandle = IntPtr.Zero;
		/// <summary>
		/// Edge length in pixels of the toolbar icons; 16 is the unscaled size, and
		/// InitializeToolbar passes it to GetNearestImage.
		/// </summary>
		private int _iconSize = 16;

		/// <summary>
		/// Create object.
		/// </summary>
		public ReportExplorer() : base()
		{
			// InitializeComponent must run first because it creates explorer and every toolbar
			// item that the following calls touch.
			this.InitializeComponent();
			this.Font = GdiDefaultFontFactory.ApplicationDefaultFont;
			this.BindToModel();
			this.InitializeToolbar();
			this.UpdateToolbarCommandsAvailability();
		}

		static ReportExplorer()
		{
			// Runs once, before the first instance is created or a static member is used, so the
			// CommonResources embedded resources are registered before any instance reads images
			// or strings from them.
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(CommonResources));
		}

		/// <summary>
		/// Raises the System.Windows.Forms.Control.HandleCreated event.
		/// </summary>
		/// <param name="e">An System.EventArgs that contains the event data.</param>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// A repeated notification for an unchanged handle returns early, leaving the icon size
			// as already computed.
			if (this.Handle == _lastHandle)
				return;
			_lastHandle = Handle;
			if (!DesignMode)
			{
				// The scale factor is applied only at run time; in the designer the icon stays 16.
				// The cast truncates: a factor of 1.5 gives 24, and a factor of 1.3 gives 20.8,
				// stored as 20.
				_iconSize = (int)(16f * DpiScaling.GetScaleFactor(this));
			}
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.BackColorChanged"></see> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"></see> that contains the event data.</param>
		protected override void OnBackColorChanged(EventArgs e)
		{
			// explorer is created in InitializeComponent, so a BackColor change raised before
			// that, during base construction, finds it null.
			if (explorer != null)
			{
				explorer.SetTreeViewBackColor(this.BackColor);
			}
			base.OnBackColorChanged(e);
		}

		private void toolbarToolStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// Only the six top-level items raise ItemClicked. tsddbAdd has a null Tag, so clicking
			// it passes a null command.
			var command = (CommandID)e.ClickedItem.Tag;
			this.ExecuteCommand(command);
		}

		/// <summary>
		/// Enumerates the UI elements that can be colored.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override System.Collections.Generic.IEnumerable<Viewer.Win.Theming.ColorableElement> GetElements()
			=> toolbarToolStrip.GetComponentElements();

		/// <summary>
		/// Assigns images at the current _iconSize, localized captions and CommandID tags.
		/// Drop-down entries are not items of toolbarToolStrip, so ItemClicked never fires for
		/// them, and each entry gets its own Click handler instead.
		/// </summary>
		internal override void InitializeToolbar()
		{
			this.toolbarToolStrip.Visible = this.ToolbarVisible;
			this.tsddbAdd.Image = CommonCommandImages.CmdCommonAdd.GetNearestImage(_iconSize);
			this.tsddbAdd.ToolTipText = ExplorerResources.DataExplorerAdd;
			// The drop-down button itself carries no command; its entries do.
			this.tsddbAdd.Tag = null;
			this.addDataSetToolStripMenuItem.Image = ExplorerIconSet.dataset.GetNearestImage(_iconSize);
			this.addDataSetToolStripMenuItem.ToolTipText = ExplorerResources.DataExplorerAddDataSet;
			this.addDataSetToolStripMenuItem.Text = ExplorerResources.DataExplorerAddDataSet;
			this.addDataSetToolStripMenuItem.Tag = ExplorerCommands.DataExplorerAddDataSet;
			this.addDataSetToolStripMenuItem.Click += (a, b) => this.ExecuteCommand((CommandID)this.addDataSetToolStripMenuItem.Tag);
			this.addDataSourceToolStripMenuItem.Image = ExplorerIconSet.CoreDataExplorerDataSource.GetNearestImage(_iconSize);
			this.addDataSourceToolStripMenuItem.ToolTipText = ExplorerResources.DataExplorerAddDataSource;
			this.addDataSourceToolStripMenuItem.Text = ExplorerResources.DataExplorerAddDataSource;
			this.addDataSourceToolStripMenuItem.Tag = ExplorerCommands.DataExplorerAddDataSource;
			this.addDataSourceToolStripMenuItem.Click += (a, b) => this.ExecuteCommand((CommandID)this.addDataSourceToolStripMenuItem.Tag);
			this.addEmbeddedImageToolStripMenuItem.Image = ExplorerIconSet.CmdEmbeddedImages.GetNearestImage(_iconSize);
			this.addEmbeddedImageToolStripMenuItem.ToolTipText = ExplorerResources.DataExplorerAddEmbeddedImage;
			this.addEmbeddedImageToolStripMenuItem.Text = ExplorerResources.DataExplorerAddEmbeddedImage;
			this.addEmbeddedImageToolStripMenuItem.Tag = ExplorerCommands.DataExplorerAddEmbeddedImage;
			this.addEmbeddedImageToolStripMenuItem.Click += (a, b) => this.ExecuteCommand((CommandID)this.addEmbeddedImageToolStripMenuItem.Tag);
			this.addEmbeddedStylesheetToolStripMenuItem.Image = ExplorerIconSet.EmbeddedStyleSheets.GetNearestImage(_iconSize);
			this.addEmbeddedStylesheetToolStripMenuItem.ToolTipText = ExplorerResources.DataExplorerAddEmbeddedStyleSheet;
			this.addEmbeddedStylesheetToolStripMenuItem.Text = ExplorerResources.DataExplorerAddEmbeddedStyleSheet;
			this.addEmbeddedStylesheetToolStripMenuItem.Tag = ExplorerCommands.DataExplorerAddEmbeddedStyleSheet;
			this.addEmbeddedStylesheetToolStripMenuItem.Click += (a, b) => this.ExecuteCommand((CommandID)this.addEmbeddedStylesheetToolStripMenuItem.Tag);
			this.addParameterToolStripMenuItem.Image = ExplorerIconSet.ReportSmartPanelParametersIconSmall.GetNearestImage(_iconSize);
			this.addParameterToolStripMenuItem.ToolTipText = ExplorerResources.DataExplorerAddParameter;
			this.addParameterToolStripMenuItem.Text = ExplorerResources.DataExplorerAddParameter;
			this.addParameterToolStripMenuItem.Tag = ExplorerCommands.DataExplorerAddParameter;
			this.addParameterToolStripMenuItem.Click += (a, b) => this.ExecuteCommand((CommandID)this.addParameterToolStripMenuItem.Tag);
			this.addSlicerToolStripMenuItem.Image = ExplorerIconSet.ReportSmartPanelSlicersIconSmall.GetNearestImage(_iconSize);
			this.addSlicerToolStripMenuItem.ToolTipText = ExplorerResources.DataExplorerAddSlicer;
			this.addSlicerToolStripMenuItem.Text = ExplorerResources.DataExplorerAddSlicer;
			this.addSlicerToolStripMenuItem.Tag = ExplorerCommands.DataExplorerAddSlicer;
			// Initial visibility only; SetAddSlicerMenuVisibility can later override it.
			this.addSlicerToolStripMenuItem.Visible = Model.SlicersNodeVisible;
			this.addSlicerToolStripMenuItem.Click += (a, b) => this.ExecuteCommand((CommandID)this.addSlicerToolStripMenuItem.Tag);
			this.tsbEdit.Image = CommonCommandImages.CmdCommonEdit.GetNearestImage(_iconSize);
			this.tsbEdit.ToolTipText = ExplorerResources.DataExplorerEdit;
			this.tsbEdit.Tag = ExplorerCommands.DataExplorerEdit;
			this.tsbDelete.Image = CommonCommandImages.CmdCommonDelete.GetNearestImage(_iconSize);
			this.tsbDelete.ToolTipText = ExplorerResources.DataExplorerRemove;
			this.tsbDelete.Tag = ExplorerCommands.DataExplorerRemove;
			this.tsbShareDataSource.Image = ExplorerIconSet.SharedDataSource.GetNearestImage(_iconSize);
			this.tsbShareDataSource.ToolTipText = ExplorerResources.DataExplorerShareDataSource;
			this.tsbShareDataSource.Tag = ExplorerCommands.DataExplorerShareDataSource;
			this.tsbEditSharedDataSource.ToolTipText = ExplorerResources.DataExplorerEditSharedDataSource;
			this.tsbEditSharedDataSource.Image = ExplorerIconSet.EditSharedDataSource.GetNearestImage(_iconSize);
			this.tsbEditSharedDataSource.Tag = ExplorerCommands.DataExplorerEditSharedDataSource;
			this.tsbAddDataDisplayRegion.Tag = ExplorerCommands.DataExplorerAddDataDisplayControl;
			this.tsbAddDataDisplayRegion.ToolTipText = ExplorerResources.DataExplorerAddDataDisplayControl;
			this.tsbAddDataDisplayRegion.Image = CommonCommandImages.CmdAddDataRegion.GetNearestImage(_iconSize);
		}

		internal override void UpdateToolbarCommandsAction()
		{
			// DummyModel.Instance stands for the absence of a real model, so the whole toolbar is
			// hidden and no other state is computed.
			if (this.Model == DummyModel.Instance)
			{
				// Items holds only the six top-level items, so drop-down entries keep their own
				// visibility here and at the next line.
				this.toolbarToolStrip.Items.Cast<ToolStripItem>().ForEach(item => item.Visible = false);
				return;
			}
			this.toolbarToolStrip.Items.Cast<ToolStripItem>().ForEach(item => item.Visible = true);
			this.addParameterToolStripMenuItem.Enabled = EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters);
			this.addSlicerToolStripMenuItem.Enabled = Model.SlicersNodeEnabled;
			this.addDataSourceToolStripMenuItem.Enabled = EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources);
			// Shown when the selection is a data set without a SharedDataSet, or a data source
			// whose node is Valid. With no selection it is hidden.
			this.addDataSetToolStripMenuItem.Visible = (Model.SelectedItem != null && ((Model.SelectedItem.Tag is IDataSet && (Model.SelectedItem.Tag as IDataSet).SharedDataSet == null) || (Model.SelectedItem.Tag is DataSource && Model.SelectedItem.Valid)));
			this.tsbEdit.Enabled = IsCommandButtonEnabled((CommandID)(this.tsbEdit.Tag));
			this.tsbDelete.Enabled = IsCommandButtonEnabled((CommandID)(this.tsbDelete.Tag));

			// Only the ReportExplorerTree model can report master-report items; any other model
			// counts as not from the master.
			bool isFromMaster = Model is ReportExplorerTree && (Model as ReportExplorerTree).IsSelectedItemFromMasterReport;
			// Offered only for an embedded data source in this report, meaning one with a null or
			// empty DataSourceReference that does not come from a master report.
			this.tsbShareDataSource.Visible = Model.SelectedItem != null
				&& Model.SelectedItem.Tag is DataSource
				&& !isFromMaster
				&& string.IsNullOrEmpty((Model.SelectedItem.Tag as DataSource).DataSourceReference);

			this.tsbEditSharedDataSource.Visible = IsCommandButtonVisible((CommandID)(this.tsbEditSharedDataSource.Tag));

			// Both shared-data-source buttons depend on the same DataSources flag, independently
			// of their visibility above.
			this.tsbShareDataSource.Enabled = this.tsbEditSharedDataSource.Enabled = EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources);
			this.tsbAddDataDisplayRegion.Enabled = IsCommandButtonEnabled((CommandID)(this.tsbAddDataDisplayRegion.Tag));
			this.tsbAddDataDisplayRegion.Visible = IsCommandButtonVisible((CommandID)(this.tsbAddDataDisplayRegion.Tag));
			// Evaluated last so that, for a ReportExplorerTree, the add-data-source entry follows
			// CanUseLocalDataSources whatever was set before.
			if (Model is ReportExplorerTree model)
			{
				this.addDataSourceToolStripMenuItem.Visible = model.CanUseLocalDataSources;
			}

		}

		/// <summary>
		/// Sets visibility directly; UpdateToolbarCommandsAction changes only the items, not the
		/// strip.
		/// </summary>
		internal override void SetToolbarVisibility(bool visible)
		{
			this.toolbarToolStrip.Visible = visible;
		}

		internal override void SetAddDataSourceMenuVisibility(bool visible)
		{
			this.addDataSourceToolStripMenuItem.Visible = visible;
		}

		internal override void SetAddParameterMenuVisibility(bool visible)
		{
			this.addParameterToolStripMenuItem.Visible = visible;
		}

		internal override void SetAddSlicerMenuVisibility(bool visible)
		{
			this.addSlicerToolStripMenuItem.Visible = visible;
		}

		/// <summary>
		/// Factory used by the base class; the presenter receives this control as its view.
		/// </summary>
		internal override ReportExplorerPresenter CreateARModel(CredentialsService credentialsService,
			DdrDesigner.Tools.IUIThreadInvokerFactory factory)
		{
			return new ReportExplorerPresenter(this, credentialsService, factory);
		}

		/// <summary>
		/// Factory for the tree model, which UpdateToolbarCommandsAction inspects for master-report
		/// and local data source rules.
		/// </summary>
		internal override ReportExplorerTree CreateDDRModel(CredentialsCacheService credentialsCacheService)
		{
			return new ReportExplorerTree(this, credentialsCacheService);
		}

#region For tests only
		internal ExplorerTreeBase FOR_TESTS_ONLY_CurrentModel => Model;
		internal bool FOR_TESTS_ONLY_ToolbarToolStripVisible => this.toolbarToolStrip.Visible;
		/// <summary>
		/// Available reports the item's own setting, while Visible also depends on whether its
		/// parent is shown. The closed drop-down would therefore make Visible read false.
		/// </summary>
		internal bool FOR_TESTS_ONLY_AddDataSetButtonVisible => this.addDataSetToolStripMenuItem.Available;
		internal bool FOR_TESTS_ONLY_AddDataSourceButtonVisible => this.addDataSourceToolStripMenuItem.Available;
		internal bool FOR_TESTS_ONLY_AddEmbeddedImageButtonVisible => this.addEmbeddedImageToolStripMenuItem.Available;
		internal bool FOR_TESTS_ONLY_AddParameterButtonVisible => this.addParameterToolStripMenuItem.Available;
		internal bool FOR_TESTS_ONLY_EditButtonEnabled => this.tsbEdit.Enabled;
		internal bool FOR_TESTS_ONLY_DeleteButtonEnabled => this.tsbDelete.Enabled;
		internal bool FOR_TESTS_ONLY_ShareDataSourceVisible => this.tsbShareDataSource.Visible;
		internal GenericExplorerControl FOR_TESTS_ONLY_GenericExplorer => explorer;
#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// components is disposed only on an explicit Dispose; child controls are disposed by
			// base.Dispose through Controls.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Creates explorer and the toolbar, orders the top-level and drop-down items, and applies
		/// layout and text from the ReportExplorer resources. Layout stays suspended until every
		/// child has been added.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportExplorer));
			this.explorer = new GenericExplorerControl();
			this.toolbarToolStrip = new System.Windows.Forms.ToolStrip();
			this.tsddbAdd = new System.Windows.Forms.ToolStripDropDownButton();
			this.addDataSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addDataSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addParameterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addSlicerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addEmbeddedImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addEmbeddedStylesheetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbAddDataDisplayRegion = new System.Windows.Forms.ToolStripButton();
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
			this.explorer.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.explorer.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			// 
			// toolbarToolStrip
			// 
			this.toolbarToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsddbAdd,
            this.tsbEdit,
            this.tsbDelete,
            this.tsbAddDataDisplayRegion,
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
			// tsbAddDataDisplayRegion
			// 
			this.tsbAddDataDisplayRegion.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbAddDataDisplayRegion, "tsbAddDataDisplayRegion");
			this.tsbAddDataDisplayRegion.Name = "tsbAddDataDisplayRegion";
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
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.explorer);
			this.Controls.Add(this.toolbarToolStrip);
			this.Name = "ReportExplorer";
			this.toolbarToolStrip.ResumeLayout(false);
			this.toolbarToolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
