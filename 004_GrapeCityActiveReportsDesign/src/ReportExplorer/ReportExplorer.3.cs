/*
 * Builds the report explorer control: a tree view of report elements (ExplorerView) with a toolbar
 * above it. Toolbar buttons and the Add drop-down items each keep a CommandID in their Tag, and
 * every click is passed to ExecuteCommand. The constructor creates the controls, binds to a model,
 * sets up the toolbar and then sets item state. UpdateToolbarCommandsAction recomputes which items
 * are visible or enabled from the current Model and EnabledNodes. Factory methods supply the two
 * model kinds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	/// <summary>
	/// Provides information about all elements of the currently-open report in a hierarchical format similar to the Visual Studio Solution Explorer.
	/// </summary>
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(CommonResources), "CommonResources.ReportExplorer.bmp")]
	[LocalizedDescription("Desc_ReportExplorer")]
	public class ReportExplorer : ReportExplorerInternal
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorer"/> class.
		/// </summary>
		public ReportExplorer()
		{
			// Must run first: until it runs, every control field is null, and the later steps work
			// with those controls.
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			BindToModel();
			InitializeToolbar();
			UpdateToolbarCommandsAvailability();
		}

		/// <summary>
		/// Raises the BackColorChanged event.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnBackColorChanged(EventArgs e)
		{
			// explorer stays null until InitializeComponent assigns it, so a back color change
			// raised before that point only reaches the base class.
			if (explorer != null) explorer.SetTreeViewBackColor(this.BackColor);
			base.OnBackColorChanged(e);
		}

		#region user events
		private void toolbarToolStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// Casts the clicked item's Tag to CommandID. An item whose Tag holds another type
			// throws InvalidCastException here.
			var id = (CommandID)e.ClickedItem.Tag;
			ExecuteCommand(id);
		}
		#endregion

		#region GetControls
		/// <summary>
		/// For theming purposes. Returns inner controls that are referenced by the theme. Not supposed to be called by user.
		/// </summary>
		/// <returns><see cref="IEnumerable{ColorableElement}"/></returns>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override IEnumerable<ColorableElement> GetElements()
		{
			// Returns the drop-down button's elements first, then the toolbar's.
			return tsddbAdd.GetComponentElements().Concat(toolbarToolStrip.GetComponentElements());
		}
		#endregion
		#region update
		internal override void UpdateToolbarCommandsAction()
		{
			// With the null model, every toolbar item is hidden and the method returns early. The
			// enabled states set below keep their previous values.
			if (Model == NullReportExplorerModel.Instance)
			{
				EnumerableExtensions2.ForEach(toolbarToolStrip.Items.Cast<ToolStripItem>(), a => a.Visible = false);
				return;
			}
			// Touches only the top-level toolbar items. The Add menu entries are drop-down items
			// of tsddbAdd, so each one is set individually below.
			EnumerableExtensions2.ForEach(toolbarToolStrip.Items.Cast<ToolStripItem>(), a => a.Visible = true);
			addParameterToolStripMenuItem.Enabled = EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters);
			addSlicerToolStripMenuItem.Enabled = Model.SlicersNodeEnabled;
			addDataSourceToolStripMenuItem.Enabled = EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources);
			// Add DataSet is shown only when the selection is a data set with no SharedDataSet, or
			// a DataSource that is Valid. For example, a selected invalid DataSource hides it.
			addDataSetToolStripMenuItem.Visible = Model.SelectedItem != null &&
												  ((Model.SelectedItem.Tag is IDataSet && ((IDataSet)Model.SelectedItem.Tag).SharedDataSet == null) ||
												   (Model.SelectedItem.Tag is DataSource && Model.SelectedItem.Valid));

			tsbEdit.Enabled = IsCommandButtonEnabled((CommandID)tsbEdit.Tag);
			tsbDelete.Enabled = IsCommandButtonEnabled((CommandID)tsbDelete.Tag);
			bool selectedItemFromMaster = Model is DataWizardRunner && ((DataWizardRunner)Model).IsSelectedItemFromMasterReport;
			// Overrides the visibility set above. Share is offered only for a selected DataSource
			// outside the master report whose DataSourceReference is null or empty.
			tsbShareDataSource.Visible = Model.SelectedItem != null && Model.SelectedItem.Tag is DataSource &&
				!selectedItemFromMaster && string.IsNullOrEmpty(((DataSource)Model.SelectedItem.Tag).DataSourceReference);
			tsbEditSharedDataSource.Visible = IsCommandButtonVisible((CommandID)tsbEditSharedDataSource.Tag);
			// Both shared-data-source buttons are enabled or disabled together, based only on the
			// DataSources flag.
			tsbShareDataSource.Enabled = tsbEditSharedDataSource.Enabled =
				EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources);
			if (Model is DataWizardRunner)
			{
				// Runs after the other settings, so for a DataWizardRunner model this decides Add
				// DataSource visibility, replacing any value given through
				// SetAddDataSourceMenuVisibility.
				addDataSourceToolStripMenuItem.Visible = ((DataWizardRunner)Model).CanUseLocalDataSources;
			}
		}

		internal override void SetToolbarVisibility(bool value)
		{
			// Hides the whole strip, which is separate from the per-item visibility set by
			// UpdateToolbarCommandsAction.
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
		#endregion
		internal override ActiveReportsExplorerModel CreateARModel()
		{
			// The explorer model gets a reference back to this control; the wizard model below is
			// created without one.
			return new ActiveReportsExplorerModel(this);
		}

		internal override DataWizardRunner CreateDDRModel()
		{
			return new DataWizardRunner();
		}
		internal ExplorerModel FOR_TESTS_ONLY_CurrentModel => Model;
		internal bool FOR_TESTS_ONLY_ToolbarToolStripVisible => toolbarToolStrip.Visible;
		/// <summary>
		/// Available reports the item's own visibility setting, while Visible returns false
		/// whenever the parent drop-down is closed, so tests read Available.
		/// </summary>
		internal bool FOR_TESTS_ONLY_AddDataSetButtonVisible => addDataSetToolStripMenuItem.Available;
		internal bool FOR_TESTS_ONLY_AddDataSourceButtonVisible => addDataSourceToolStripMenuItem.Available;
		internal bool FOR_TESTS_ONLY_AddEmbeddedImageButtonVisible => addEmbeddedImageToolStripMenuItem.Available;
		internal bool FOR_TESTS_ONLY_AddParameterButtonVisible => addParameterToolStripMenuItem.Available;
		internal bool FOR_TESTS_ONLY_EditButtonEnabled => tsbEdit.Enabled;
		internal bool FOR_TESTS_ONLY_DeleteButtonEnabled => tsbDelete.Enabled;
		internal bool FOR_TESTS_ONLY_ShareDataSourceVisible => tsbShareDataSource.Visible;
		internal ExplorerView FOR_TESTS_ONLY_GenericExplorer => explorer;

		#region Designer
		/// <summary>
		/// Designer generated code
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					// Disposes components held in the designer container; child controls are
					// disposed by the base call.
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout is suspended while the controls are configured, then resumed at the end. Text,
		/// images and sizes come from the resources under each control's name.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportExplorer));
			this.explorer = new ExplorerView();
			this.toolbarToolStrip = new ToolStrip();
			this.tsddbAdd = new ToolStripDropDownButton();
			this.addDataSourceToolStripMenuItem = new ToolStripMenuItem();
			this.addDataSetToolStripMenuItem = new ToolStripMenuItem();
			this.addParameterToolStripMenuItem = new ToolStripMenuItem();
			this.addSlicerToolStripMenuItem = new ToolStripMenuItem();
			this.addEmbeddedImageToolStripMenuItem = new ToolStripMenuItem();
			this.addEmbeddedStylesheetToolStripMenuItem = new ToolStripMenuItem();
			this.tsbEdit = new ToolStripButton();
			this.tsbDelete = new ToolStripButton();
			this.tsbShareDataSource = new ToolStripButton();
			this.tsbEditSharedDataSource = new ToolStripButton();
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
			this.toolbarToolStrip.Items.AddRange(new ToolStripItem[] {
			this.tsddbAdd,
			this.tsbEdit,
			this.tsbDelete,
			this.tsbShareDataSource,
			this.tsbEditSharedDataSource});
			resources.ApplyResources(this.toolbarToolStrip, "toolbarToolStrip");
			this.toolbarToolStrip.Name = "toolbarToolStrip";
			this.toolbarToolStrip.ItemClicked += new ToolStripItemClickedEventHandler(this.toolbarToolStrip_ItemClicked);
			// 
			// tsddbAdd
			// 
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
			this.tsbEdit.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbEdit, "tsbEdit");
			this.tsbEdit.Name = "tsbEdit";
			// 
			// tsbDelete
			// 
			this.tsbDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbDelete, "tsbDelete");
			this.tsbDelete.Name = "tsbDelete";
			// 
			// tsbShareDataSource
			// 
			this.tsbShareDataSource.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbShareDataSource, "tsbShareDataSource");
			this.tsbShareDataSource.Name = "tsbShareDataSource";
			// 
			// tsbEditSharedDataSource
			// 
			this.tsbEditSharedDataSource.DisplayStyle = ToolStripItemDisplayStyle.Image;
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
		private void addDataSetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Each Add menu handler runs the command from its own item's Tag, not from the sender.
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
