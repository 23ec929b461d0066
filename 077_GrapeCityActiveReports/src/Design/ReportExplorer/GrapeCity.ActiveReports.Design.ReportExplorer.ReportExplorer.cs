/*
 * A WinForms designer control that pairs an explorer tree with a toolbar for adding, editing,
 * deleting and sharing report data items. Each toolbar button and Add-menu entry stores a
 * CommandID in its Tag, and a click sends that ID to ExecuteCommand from the base class. The
 * constructor builds the controls first, then calls BindToModel, and only then InitializeToolbar,
 * because InitializeToolbar reads Model.SlicersNodeVisible. UpdateToolbarCommandsAction recomputes
 * visibility and enabled state from the current Model, its selected item and EnabledNodes. The
 * factory overrides build the presenter and model objects that the base class uses.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	[ToolboxItem(true), Win.Internal.DescriptionResource("Desc_ReportExplorer"), ToolboxBitmap(typeof(GrapeCity.ActiveReports.Design.Resources.CommonResources), "CommonResources.ReportExplorer.bmp")]
	public partial class ReportExplorer : ReportExplorerInternal
	{
		/// <summary>
		/// Runs once, before the first instance or static member of the type is used, so
		/// CommonResources is handed to EmbeddedResourceManager before any toolbar image below is
		/// loaded.
		/// </summary>
		static ReportExplorer()
		{
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(Design.Resources.CommonResources));
		}

		public ReportExplorer()
		{
			InitializeComponent();
			// This is set after InitializeComponent, so it replaces any font that
			// resources.ApplyResources gave the control.
			Font = DefaultFontFactory.ApplicationDefaultFont;
			BindToModel();
			InitializeToolbar();
			UpdateToolbarCommandsAvailability();
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			// The event can be raised before InitializeComponent has created explorer, so the tree
			// is recoloured only once it exists.
			if (explorer != null)
			{
				explorer.SetTreeViewBackColor(this.BackColor);
			}
			base.OnBackColorChanged(e);
		}

		private void toolbarToolStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// ItemClicked fires only for items placed directly on the strip, so the Add menu
			// entries rely on their own Click handlers. tsddbAdd has a null Tag, so clicking it
			// passes a null command here.
			var command = (CommandID)e.ClickedItem.Tag;
			ExecuteCommand(command);
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override IEnumerable<ColorableElement> GetElements()
		{
			// Supplies the drop-down button's and the toolbar's colorable elements together, so a
			// theme can style both.
			return tsddbAdd.GetComponentElements().Concat(toolbarToolStrip.GetComponentElements());
		}

		internal override void InitializeToolbar()
		{
			// The toolbar's initial visibility comes from ToolbarVisible; SetToolbarVisibility can
			// change it later.
			toolbarToolStrip.Visible = ToolbarVisible;

			tsddbAdd.Image = Design.Resources.CommonSmartPanel.Add;
			tsddbAdd.ToolTipText = Design.Resources.ExplorerResources.DataExplorerAdd;
			// The Add button only opens its menu and has no command of its own.
			tsddbAdd.Tag = null;

			// The data set and data source icons go through MakeTransparentCopy; the other icons
			// are used as loaded.
			addDataSetToolStripMenuItem.Image = Win.Internal.ImageHelper2.MakeTransparentCopy(Design.Resources.ExplorerResources.dataset_16px);
			addDataSetToolStripMenuItem.ToolTipText = Resources.ExplorerResources.DataExplorerAddDataSet;
			addDataSetToolStripMenuItem.Text = Resources.ExplorerResources.DataExplorerAddDataSet;
			addDataSetToolStripMenuItem.Tag = Win.Internal.ReportDesignerCommands.DataExplorerAddDataSet;
			// The lambda reads Tag when the click happens rather than capturing it now, so
			// changing Tag later changes the command that runs.
			addDataSetToolStripMenuItem.Click += (s, e) =>
			{
				ExecuteCommand((CommandID)addDataSetToolStripMenuItem.Tag);
			};

			addDataSourceToolStripMenuItem.Image = Win.Internal.ImageHelper2.MakeTransparentCopy(Design.Resources.ExplorerResources.CoreDataExplorerDataSource_16px);
			addDataSourceToolStripMenuItem.ToolTipText = Resources.ExplorerResources.DataExplorerAddDataSource;
			addDataSourceToolStripMenuItem.Text = Resources.ExplorerResources.DataExplorerAddDataSource;
			addDataSourceToolStripMenuItem.Tag = Win.Internal.ReportDesignerCommands.DataExplorerAddDataSource;
			addDataSourceToolStripMenuItem.Click += (s, e) =>
			{
				ExecuteCommand((CommandID)addDataSourceToolStripMenuItem.Tag);
			};

			addEmbeddedImageToolStripMenuItem.Image = Resources.Images.CmdEmbededImages;
			addEmbeddedImageToolStripMenuItem.ToolTipText = Resources.ExplorerResources.DataExplorerAddEmbeddedImage;
			addEmbeddedImageToolStripMenuItem.Text = Resources.ExplorerResources.DataExplorerAddEmbeddedImage;
			addEmbeddedImageToolStripMenuItem.Tag = Win.Internal.ReportDesignerCommands.DataExplorerAddEmbeddedImage;
			addEmbeddedImageToolStripMenuItem.Click += (s, e) =>
			{
				ExecuteCommand((CommandID)addEmbeddedImageToolStripMenuItem.Tag);
			};

			addEmbeddedStylesheetToolStripMenuItem.Image = Resources.ExplorerResources.EmbeddedStyleSheets_16px;
			addEmbeddedStylesheetToolStripMenuItem.ToolTipText = Resources.ExplorerResources.DataExplorerAddEmbeddedStyleSheet;
			addEmbeddedStylesheetToolStripMenuItem.Text = Resources.ExplorerResources.DataExplorerAddEmbeddedStyleSheet;
			addEmbeddedStylesheetToolStripMenuItem.Tag = Win.Internal.ReportDesignerCommands.DataExplorerAddEmbeddedStyleSheet;
			addEmbeddedStylesheetToolStripMenuItem.Click += (s, e) =>
			{
				ExecuteCommand((CommandID)addEmbeddedStylesheetToolStripMenuItem.Tag);
			};

			addParameterToolStripMenuItem.Image = Design.Resources.ExplorerResources.ReportSmartPanelParametersIconSmall_16px;
			addParameterToolStripMenuItem.ToolTipText = Resources.ExplorerResources.DataExplorerAddParameter;
			addParameterToolStripMenuItem.Text = Resources.ExplorerResources.DataExplorerAddParameter;
			addParameterToolStripMenuItem.Tag = Win.Internal.ReportDesignerCommands.DataExplorerAddParameter;
			addParameterToolStripMenuItem.Click += (s, e) =>
			{
				ExecuteCommand((CommandID)addParameterToolStripMenuItem.Tag);
			};

			addSlicerToolStripMenuItem.Image = Design.Resources.ExplorerResources.ReportSmartPanelSlicersIconSmall_16px;
			addSlicerToolStripMenuItem.ToolTipText = Resources.ExplorerResources.DataExplorerAddSlicer;
			addSlicerToolStripMenuItem.Text = Resources.ExplorerResources.DataExplorerAddSlicer;
			addSlicerToolStripMenuItem.Tag = Win.Internal.ReportDesignerCommands.DataExplorerAddSlicer;
			// This value is read only once here; afterwards only SetAddSlicerMenuVisibility
			// changes it.
			addSlicerToolStripMenuItem.Visible = Model.SlicersNodeVisible;
			addSlicerToolStripMenuItem.Click += (s, e) =>
			{
				ExecuteCommand((CommandID)addSlicerToolStripMenuItem.Tag);
			};

			tsbEdit.Image = Design.Resources.CommonResources.EditDataElement;
			tsbEdit.ToolTipText = Design.Resources.ExplorerResources.DataExplorerEdit;
			tsbEdit.Tag = Win.Internal.ReportDesignerCommands.DataExplorerEdit;

			tsbDelete.Image = Design.Resources.Images.CmdDelete;
			tsbDelete.ToolTipText = Design.Resources.ExplorerResources.DataExplorerRemove;
			tsbDelete.Tag = Win.Internal.ReportDesignerCommands.DataExplorerRemove;

			tsbShareDataSource.Image = Design.Resources.ExplorerResources.SharedDataSource_16px;
			tsbShareDataSource.ToolTipText = Resources.ExplorerResources.DataExplorerShareDataSource;
			tsbShareDataSource.Tag = Win.Internal.ReportDesignerCommands.DataExplorerShareDataSource;

			tsbEditSharedDataSource.ToolTipText = Resources.ExplorerResources.DataExplorerEditSharedDataSource;
			tsbEditSharedDataSource.Image = Design.Resources.ExplorerResources.EditSharedDataSource_16px;
			tsbEditSharedDataSource.Tag = Win.Internal.ReportDesignerCommands.DataExplorerEditSharedDataSource;

			// Unlike the other buttons, this one gets no image here, so its picture comes only
			// from the resources applied in InitializeComponent.
			tsbAddDataDisplayRegion.Tag = Win.Internal.ReportDesignerCommands.DataExplorerAddDataDisplayControl;
			tsbAddDataDisplayRegion.ToolTipText = Resources.ExplorerResources.DataExplorerAddDataDisplayControl;
		}

		internal override void UpdateToolbarCommandsAction()
		{
			// A DummyModel hides every top-level toolbar item, which leaves an empty strip.
			if (Model is DummyModel)
			{
				toolbarToolStrip.Items.Cast<ToolStripItem>().ForEach(x => x.Visible = false);
			}
			else
			{
				// All top-level items are shown first; the share, edit-shared and data-region
				// buttons are then switched off again below where their own rules apply.
				toolbarToolStrip.Items.Cast<ToolStripItem>().ForEach(x => x.Visible = true);

				addParameterToolStripMenuItem.Enabled = EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters);
				addSlicerToolStripMenuItem.Enabled = Model.SlicersNodeEnabled;
				addDataSourceToolStripMenuItem.Enabled = EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources);
				// The data set entry is shown for a data set that has no SharedDataSet, or for a
				// valid data source. For example, selecting a data set bound to a shared data set
				// hides the entry, and so does selecting nothing.
				addDataSetToolStripMenuItem.Visible = (Model.SelectedItem != null) && ((Model.SelectedItem.Tag is PageReportModel.IDataSet && ((PageReportModel.IDataSet)Model.SelectedItem.Tag).SharedDataSet == null) || ((Model.SelectedItem.Tag is PageReportModel.DataSource) && Model.SelectedItem.Valid));
				tsbEdit.Enabled = IsCommandButtonEnabled((CommandID)tsbEdit.Tag);
				tsbDelete.Enabled = IsCommandButtonEnabled((CommandID)tsbDelete.Tag);
				// This is false for any model that is not a ReportExplorer2.
				var isSelectedItemFromMasterReport = (Model is Win.Internal.ReportExplorer2)
					&& (Model as Win.Internal.ReportExplorer2).IsSelectedItemFromMasterReport;
				// Sharing is offered only for a local data source, meaning one with an empty
				// DataSourceReference, that does not come from the master report.
				tsbShareDataSource.Visible = Model.SelectedItem != null &&
					Model.SelectedItem.Tag is PageReportModel.DataSource &&
					!isSelectedItemFromMasterReport &&
					string.IsNullOrEmpty(((PageReportModel.DataSource)Model.SelectedItem.Tag).DataSourceReference);
				tsbEditSharedDataSource.Visible = IsCommandButtonVisible((CommandID)tsbEditSharedDataSource.Tag);

				// Both shared-data-source buttons are enabled or disabled together by the
				// DataSources flag.
				tsbShareDataSource.Enabled = tsbEditSharedDataSource.Enabled = EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources);

				tsbAddDataDisplayRegion.Enabled = IsCommandButtonEnabled((CommandID)tsbAddDataDisplayRegion.Tag);
				tsbAddDataDisplayRegion.Visible = IsCommandButtonVisible((CommandID)tsbAddDataDisplayRegion.Tag);

				// With a ReportExplorer2 model, CanUseLocalDataSources overrides on every refresh
				// whatever SetAddDataSourceMenuVisibility set; other models keep that setting.
				if (Model is Win.Internal.ReportExplorer2)
				{
					addDataSourceToolStripMenuItem.Visible = (Model as Win.Internal.ReportExplorer2).CanUseLocalDataSources;
				}
			}
		}

		internal override void SetToolbarVisibility(bool placementVisible)
		{
			toolbarToolStrip.Visible = placementVisible;
		}

		internal override void SetAddDataSourceMenuVisibility(bool visible)
		{ 
			addDataSourceToolStripMenuItem.Visible = visible;
		}

		internal override void SetAddParameterMenuVisibility(bool visible)
		{
			addParameterToolStripMenuItem.Visible = visible;
		}

		internal override void SetAddSlicerMenuVisibility(bool visible)
		{
			addSlicerToolStripMenuItem.Visible = visible;
		}

		/// <summary>
		/// The presenter receives this control as its view, together with the credentials service
		/// and the UI-thread invoker factory.
		/// </summary>
		internal override Win.Internal.ReportExplorerPresenter CreateARModel(Win.Internal.CredentialsService data, DdrDesigner.Tools.IUIThreadInvokerFactory invoker)
		{
			return new Win.Internal.ReportExplorerPresenter(this, data, invoker);
		}

		internal override Win.Internal.ReportExplorer2 CreateDDRModel(Win.Internal.CredentialsCache2 options)
		{
			return new Win.Internal.ReportExplorer2(options);
		}

		//
		// FOR TEST ONLY
		//

		internal Win.Internal.ReportExplorerBase FOR_TESTS_ONLY_CurrentModel
		{
			get { return Model; }
		}

		internal bool FOR_TESTS_ONLY_ToolbarToolStripVisible
		{
			get { return toolbarToolStrip.Visible; }
		}

		/// <summary>
		/// Available reports the item's own setting; Visible would read false whenever the
		/// drop-down menu is closed.
		/// </summary>
		internal bool FOR_TESTS_ONLY_AddDataSetButtonVisible
		{
			get { return addDataSetToolStripMenuItem.Available; }
		}

		internal bool FOR_TESTS_ONLY_AddDataSourceButtonVisible
		{
			get { return addDataSourceToolStripMenuItem.Available; }
		}

		internal bool FOR_TESTS_ONLY_AddEmbeddedImageButtonVisible
		{
			get { return addEmbeddedImageToolStripMenuItem.Available; }
		}

		internal bool FOR_TESTS_ONLY_AddParameterButtonVisible
		{
			get { return addParameterToolStripMenuItem.Available; }
		}

		internal bool FOR_TESTS_ONLY_EditButtonEnabled
		{
			get { return tsbEdit.Enabled; }
		}

		internal bool FOR_TESTS_ONLY_DeleteButtonEnabled
		{
			get { return tsbDelete.Enabled; }
		}

		/// <summary>
		/// Visible reads false while the toolbar itself is hidden, even if the button's own setting
		/// is on.
		/// </summary>
		internal bool FOR_TESTS_ONLY_ShareDataSourceVisible
		{
			get { return tsbShareDataSource.Visible; }
		}

		internal Win.Internal.ExplorerTreeControl FOR_TESTS_ONLY_GenericExplorer
		{
			get { return explorer; }
		}
	}
}
