/*
 * A report-structure panel that hosts an ExplorerControl tree above a toolbar, where each button
 * and Add drop-down item carries a CommandID in its Tag. Any click sends that CommandID to
 * ExecuteCommand. The constructor builds the child controls, binds to the model, sets up the
 * toolbar and then refreshes which commands are available. UpdateToolbarCommandsAction derives
 * each item's visibility and enabled state from the current Model, its SelectedItem and
 * EnabledNodes. Every Tag cast relies on the item holding a CommandID before the first click or
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Tools;


namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	/// <summary>
	/// A control for displaying the structure of a report and for interacting with it.
	/// </summary>
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(CommonResources), "CommonResources.ReportExplorer.bmp")]
	[LocalizedDescription("Desc_ReportExplorer")]
	public class ReportExplorer : ReportExplorerInternal
	{
		/// <summary>
		/// Initializes new instance of a <see cref="ReportExplorer"/> class.
		/// </summary>
		public ReportExplorer()
		{
			// Runs first so the explorer and toolbar fields are non-null before model binding and
			// toolbar setup. Availability is refreshed last, once a model is bound.
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			BindToModel();
			InitializeToolbar();
			UpdateToolbarCommandsAvailability();
		}

		/// <summary>
		/// Runs once for the type, before the first instance is built.
		/// </summary>
		static ReportExplorer()
		{
			EmbeddedResourceManager.InjectTo(typeof(CommonResources));
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			// The explorer can still be null if BackColor changes during base construction, before
			// InitializeComponent has assigned it.
			if (explorer != null)
			{
				explorer.SetTreeViewBackColor(BackColor);
			}

			base.OnBackColorChanged(e);
		}

		private void toolbarToolStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// A Tag that is not a CommandID throws InvalidCastException here. A null Tag passes
			// null on to ExecuteCommand.
			CommandID commandID = (CommandID)e.ClickedItem.Tag;
			ExecuteCommand(commandID);
		}

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public override IEnumerable<ColorableElement> GetElements()
		{
			// The Add drop-down's elements come first, followed by the toolbar's.
			return tsddbAdd.GetComponentElements().Concat(toolbarToolStrip.GetComponentElements());
		}

		internal override void UpdateToolbarCommandsAction()
		{
			// With the placeholder model, every toolbar item is hidden and nothing else is
			// recomputed.
			if (Model == ReportExplorerInternal.DummyModel.Instance)
			{
				CollectionHelper2.ForEach(toolbarToolStrip.Items.Cast<ToolStripItem>(), item => item.Visible = false);
				return;
			}
			CollectionHelper2.ForEach(toolbarToolStrip.Items.Cast<ToolStripItem>(), item => item.Visible = true);
			addParameterToolStripMenuItem.Enabled = EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters);
			addSlicerToolStripMenuItem.Enabled = Model.SlicersNodeEnabled;
			addDataSourceToolStripMenuItem.Enabled = EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources);
			// Example: the item is shown for a data set with no SharedDataSet, or for a data
			// source whose Valid is true. It is hidden when nothing is selected.
			addDataSetToolStripMenuItem.Visible = Model.SelectedItem != null && (Model.SelectedItem.Tag is IDataSet && ((IDataSet)Model.SelectedItem.Tag).SharedDataSet == null || Model.SelectedItem.Tag is DataSource && Model.SelectedItem.Valid);
			tsbEdit.Enabled = IsCommandButtonEnabled((CommandID)tsbEdit.Tag);
			tsbDelete.Enabled = IsCommandButtonEnabled((CommandID)tsbDelete.Tag);
			// This is false whenever Model is not a DataSetTree.
			var masterReportIsSelected = Model is DataSetTree md && md.IsSelectedItemFromMasterReport;
			// Sharing is offered only for an embedded data source (empty DataSourceReference) that
			// does not come from the master report.
			tsbShareDataSource.Visible = Model.SelectedItem != null && Model.SelectedItem.Tag is DataSource && !masterReportIsSelected && string.IsNullOrEmpty(((DataSource)Model.SelectedItem.Tag).DataSourceReference);
			tsbEditSharedDataSource.Visible = IsCommandButtonVisible((CommandID)tsbEditSharedDataSource.Tag);
			// Both sharing buttons follow the DataSources flag for Enabled. Their visibility is
			// decided separately above.
			tsbShareDataSource.Enabled = tsbEditSharedDataSource.Enabled = EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources);
			tsbAddDataDisplayRegion.Enabled = IsCommandButtonEnabled((CommandID)tsbAddDataDisplayRegion.Tag);
			tsbAddDataDisplayRegion.Visible = IsCommandButtonVisible((CommandID)tsbAddDataDisplayRegion.Tag);
			// Only DataSetTree models override this menu item's visibility. Other models keep
			// whatever SetAddDataSourceMenuVisibility last set.
			if (Model is DataSetTree model)
			{
				addDataSourceToolStripMenuItem.Visible = model.CanUseLocalDataSources;
			}
		}

		internal override void SetToolbarVisibility(bool value)
		{
			toolbarToolStrip.Visible = value;
		}

		internal override void SetAddDataSourceMenuVisibility(bool value)
		{
			addDataSourceToolStripMenuItem.Visible = value;
		}

		internal override void SetAddParameterMenuVisibility(bool value)
		{
			addParameterToolStripMenuItem.Visible = value;
		}

		internal override void SetAddSlicerMenuVisibility(bool value)
		{
			addSlicerToolStripMenuItem.Visible = value;
		}

		/// <summary>
		/// Factory for the model type that receives this control.
		/// </summary>
		internal override ActiveReportsModel CreateARModel(CredentialsService credentialsService, IUIThreadInvokerFactory invokerFactory) => new ActiveReportsModel(this, credentialsService, invokerFactory);

		internal override DataSetTree CreateDDRModel(CredentialsCacheService credentialsCache) => new DataSetTree(credentialsCache);

		internal ExplorerModel FOR_TESTS_ONLY_CurrentModel => Model;

		internal bool FOR_TESTS_ONLY_ToolbarToolStripVisible => toolbarToolStrip.Visible;

		/// <summary>
		/// Available reports the item's own visibility setting, while Visible would read false
		/// whenever the drop-down is closed.
		/// </summary>
		internal bool FOR_TESTS_ONLY_AddDataSetButtonVisible => addDataSetToolStripMenuItem.Available;

		internal bool FOR_TESTS_ONLY_AddDataSourceButtonVisible => addDataSourceToolStripMenuItem.Available;

		internal bool FOR_TESTS_ONLY_AddEmbeddedImageButtonVisible => addEmbeddedImageToolStripMenuItem.Available;

		internal bool FOR_TESTS_ONLY_AddParameterButtonVisible => addParameterToolStripMenuItem.Available;

		internal bool FOR_TESTS_ONLY_EditButtonEnabled => tsbEdit.Enabled;

		internal bool FOR_TESTS_ONLY_DeleteButtonEnabled => tsbDelete.Enabled;

		internal bool FOR_TESTS_ONLY_ShareDataSourceVisible => tsbShareDataSource.Visible;

		internal ExplorerControl FOR_TESTS_ONLY_GenericExplorer => explorer!;

		/// <summary>
		/// Disposes the components container, if there is one, before the base cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


        /// <summary>
        /// The AddRange calls fix the order of the toolbar buttons and drop-down items. Layout is
        /// suspended so that resource application and control addition trigger a single layout pass
        /// at the end.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = 
                new ComponentResourceManager(typeof(GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorer));
            this.explorer = new ExplorerControl();
            this.toolbarToolStrip = new ToolStrip();
            this.tsddbAdd = new ToolStripDropDownButton();
            this.addDataSourceToolStripMenuItem = new ToolStripMenuItem();
            this.addDataSetToolStripMenuItem = new ToolStripMenuItem();
            this.addParameterToolStripMenuItem = new ToolStripMenuItem();
            this.addSlicerToolStripMenuItem = new ToolStripMenuItem();
            this.addEmbeddedImageToolStripMenuItem = new ToolStripMenuItem();
            this.addEmbeddedStylesheetToolStripMenuItem = new ToolStripMenuItem();
            this.tsbAddDataDisplayRegion = new ToolStripButton();
            this.tsbEdit = new ToolStripButton();
            this.tsbDelete = new ToolStripButton();
            this.tsbShareDataSource = new ToolStripButton();
            this.tsbEditSharedDataSource = new ToolStripButton();
            toolbarToolStrip.SuspendLayout();
            SuspendLayout();
            resources.ApplyResources(this.explorer, "genericExplorer1");
            explorer.Name = "genericExplorer1";
            explorer.RightToLeft = RightToLeft;
            explorer.AutoScaleMode = AutoScaleMode.Dpi;
            explorer.AutoScaleDimensions = new SizeF(96F, 96F);
            toolbarToolStrip.Items.AddRange(new ToolStripItem[] {
                this.tsddbAdd,
                this.tsbEdit,
                this.tsbDelete,
                this.tsbAddDataDisplayRegion,
                this.tsbShareDataSource,
                this.tsbEditSharedDataSource});
            resources.ApplyResources(this.toolbarToolStrip, "toolbarToolStrip");
            toolbarToolStrip.Name = "toolbarToolStrip";
            toolbarToolStrip.ItemClicked += new ToolStripItemClickedEventHandler(this.toolbarToolStrip_ItemClicked);
            this.tsddbAdd.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsddbAdd.DropDownItems.AddRange(new ToolStripItem[] {
                this.addDataSourceToolStripMenuItem,
                this.addDataSetToolStripMenuItem,
                this.addParameterToolStripMenuItem,
                this.addSlicerToolStripMenuItem,
                this.addEmbeddedImageToolStripMenuItem,
                this.addEmbeddedStylesheetToolStripMenuItem});
            resources.ApplyResources(this.tsddbAdd, "tsddbAdd");
            this.tsddbAdd.Name = "tsddbAdd";
            this.addDataSourceToolStripMenuItem.Name = "addDataSourceToolStripMenuItem";
            resources.ApplyResources(this.addDataSourceToolStripMenuItem, "addDataSourceToolStripMenuItem");
            this.addDataSetToolStripMenuItem.Name = "addDataSetToolStripMenuItem";
            resources.ApplyResources(this.addDataSetToolStripMenuItem, "addDataSetToolStripMenuItem");
            this.addParameterToolStripMenuItem.Name = "addParameterToolStripMenuItem";
            resources.ApplyResources(this.addParameterToolStripMenuItem, "addParameterToolStripMenuItem");
            this.addSlicerToolStripMenuItem.Name = "addSlicerToolStripMenuItem";
            resources.ApplyResources(this.addSlicerToolStripMenuItem, "addSlicerToolStripMenuItem");
            this.addEmbeddedImageToolStripMenuItem.Name = "addEmbeddedImageToolStripMenuItem";
            resources.ApplyResources(this.addEmbeddedImageToolStripMenuItem, "addEmbeddedImageToolStripMenuItem");
            this.addEmbeddedStylesheetToolStripMenuItem.Name = "addEmbeddedStylesheetToolStripMenuItem";
            resources.ApplyResources(this.addEmbeddedStylesheetToolStripMenuItem, "addEmbeddedStylesheetToolStripMenuItem");
            this.tsbEdit.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbEdit, "tsbEdit");
            this.tsbEdit.Name = "tsbEdit";
            this.tsbDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbDelete, "tsbDelete");
            this.tsbDelete.Name = "tsbDelete";
            this.tsbAddDataDisplayRegion.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbAddDataDisplayRegion, "tsbAddDataDisplayRegion");
            this.tsbAddDataDisplayRegion.Name = "tsbAddDataDisplayRegion";
            this.tsbShareDataSource.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShareDataSource, "tsbShareDataSource");
            this.tsbShareDataSource.Name = "tsbShareDataSource";
            this.tsbEditSharedDataSource.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbEditSharedDataSource, "tsbEditSharedDataSource");
            this.tsbEditSharedDataSource.Name = "tsbEditSharedDataSource";
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(this.explorer);
            Controls.Add(this.toolbarToolStrip);
            Name = "ReportExplorer";
            toolbarToolStrip.ResumeLayout(false);
            toolbarToolStrip.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

        }

		/// <summary>
		/// Drop-down item clicks do not reach toolbarToolStrip.ItemClicked. Each of these handlers
		/// therefore runs the command stored in its own item's Tag.
		/// </summary>
		private void addDataSetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ExecuteCommand((CommandID)addDataSetToolStripMenuItem.Tag);
		}

		private void addDataSourceToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ExecuteCommand((CommandID)addDataSourceToolStripMenuItem.Tag);
		}

		private void addEmbeddedImageToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ExecuteCommand((CommandID)addEmbeddedImageToolStripMenuItem.Tag);
		}

		private void addEmbeddedStylesheetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ExecuteCommand((CommandID)addEmbeddedStylesheetToolStripMenuItem.Tag);
		}

		private void addParameterToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ExecuteCommand((CommandID)addParameterToolStripMenuItem.Tag);
		}

		private void addSlicerToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ExecuteCommand((CommandID)addSlicerToolStripMenuItem.Tag);
		}
	}
}
