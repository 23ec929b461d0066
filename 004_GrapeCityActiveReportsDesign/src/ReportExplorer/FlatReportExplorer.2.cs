/*
 * A flat-styled report explorer control that shows a tree view under a toolbar of hover buttons.
 * The buttons' visibility and enabled state are recomputed from the current explorer model. The
 * constructor builds the controls, tooltips and add popup panel before the first toolbar update.
 * UpdateToolbarCommandsAction rebuilds the add drop-down and sets each button's state. The click
 * handlers either run the CommandID stored in a button's Tag or act directly on the
 * ArExplorerModel selection.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	/// <summary>
	/// Provides a flat-styled report explorer with a toolbar.
	/// </summary>
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FlatReportExplorer : ReportExplorerInternal
	{
		[DllImport("user32.dll")]
		private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		/// <summary>
		/// Draws a one-pixel light gray line along the toolbar's bottom edge, inset 4 px on the
		/// left and 2 px on the right, on a DC for this control's window. With a panel at Left 0,
		/// Right 200 and Bottom 30, the line runs from (4,29) to (198,29).
		/// </summary>
		private void OnPaint(object sender, PaintEventArgs e)
		{
			var clr = Color.FromArgb(224, 224, 224);
			var flags = DeviceContextValues.LockWindowUpdate | DeviceContextValues.Cache | DeviceContextValues.Window;
			// This is a window handle, not a DC, and it is passed as the hWnd to both GetDCEx and
			// ReleaseDC.
			var hdc = this.Handle;
			var dc = GetDCEx(hdc, IntPtr.Zero, (int)flags);
			try
			{
				using (var g = Graphics.FromHdc(dc))
				using (var p = new Pen(clr, 1))
				{
					g.DrawLine(p,
						new Point(toolbarPanel.Left + 4, toolbarPanel.Bottom - 1),
						new Point(toolbarPanel.Right - 2, toolbarPanel.Bottom - 1)
					);
				}
			}
			finally
			{
				// Runs even if drawing throws, so the DC obtained above is always released.
				ReleaseDC(hdc, dc);
			}
		}

		/// <summary>
		/// Creates a new instance of the <see cref="FlatReportExplorer">FlatReportExplorer</see> control.
		/// </summary>
		public FlatReportExplorer()
		{
			// These offsets position the drop-down built in UpdateToolbarCommandsAction, so they
			// must be set before that method runs.
			addPanelVerticalOffset = 5;
			addPanelHorizontalOffset = 4;
			InitializeComponent();
			InitializeToolbar();
			BindToModel();
			InitTooltips();
			// Must exist before UpdateToolbarCommandsAction runs, because that method dereferences
			// _addPanel without a null check.
			_addPanel = new FlatReportExplorerAddPopupPanel(null);
			toolbarPanel.Paint += OnPaint;
			UpdateToolbarCommandsAvailability();
		}

		/// <summary>
		/// Requests from the base class are ignored here; button visibility comes only from
		/// UpdateToolbarCommandsAction.
		/// </summary>
		internal override void SetToolbarVisibility(bool v) { }

		internal override void SetAddDataSourceMenuVisibility(bool v) { }

		internal override void SetAddParameterMenuVisibility(bool v) { }

		internal override void SetAddSlicerMenuVisibility(bool v) { }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override IEnumerable<ColorableElement> GetElements()
		{
			// Supplies the elements that theming recolors, taken from both the toolbar and the add
			// popup panel.
			return toolbarPanel.GetComponentElements()
				.Concat(_addPanel.GetComponentElements());
		}
		internal override ActiveReportsExplorerModel CreateARModel()
		{
			return new ArExplorerModel(this);
		}

		internal override DataWizardRunner CreateDDRModel()
		{
			return new DataExplorerModel();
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

		private void CloseAddDropDown()
		{
			_addDropDown.Close();
		}

		internal override void UpdateToolbarCommandsAction()
		{
			// With the null model nothing is touched, so _addDropDown keeps its previous value,
			// possibly null, which bAdd_Click checks for.
			if (Model == NullReportExplorerModel.Instance) return;

			_addPanel.UpdateModel(Model);

			_addDropDown = new PopUpDropDown(_addPanel, addPanelVerticalOffset, addPanelHorizontalOffset)
			{
				IsDropDown = true
			};
			_addPanel.ClickAction += CloseAddDropDown;
			bAdd.Visible = Model != NullReportExplorerModel.Instance && ContentsVisible;
			bEdit.Visible = bRemove.Visible = ToolbarVisible;
			SetButtonEnabling(bEdit);
			SetButtonEnabling(bRemove);

			// Delete applies only to ArExplorerModel. With no selection, bDelete stays visible but
			// keeps its previous Enabled value.
			var deArM = Model as ArExplorerModel;
			bDelete.Visible = deArM != null;
			if (deArM?.SelectedItem != null)
				bDelete.Enabled = deArM.CanDelete(deArM.SelectedItem);

			// Visible only for a DataWizardRunner whose selected item is a data source that is not
			// from the master report and has a null or empty DataSourceReference.
			bShareDS.Visible = Model is DataWizardRunner
			&& Model.SelectedItem != null
				&& Model.SelectedItem.Tag is PageReportModel.DataSource
				&& !(Model as DataWizardRunner).IsSelectedItemFromMasterReport
				&& string.IsNullOrEmpty((Model.SelectedItem.Tag as PageReportModel.DataSource).DataSourceReference);
			if (bShareDS.Visible)
			{
				bShareDS.Enabled = EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources);
			}
			SetButtonVisibility(bEditSharedDS);
		}

		private void bAdd_Click(object sender, EventArgs e)
		{
			if (_addDropDown != null)
				_addDropDown.Show(bAdd);
		}

		private void ExecuteButtonCommand(object sender, EventArgs e)
		{
			var button = sender as Button;
			if (button == null) return;
			// The Tag must hold a CommandID, or the cast throws.
			ExecuteCommand((CommandID)button.Tag);
		}

		private void SetButtonVisibility(Button button)
		{
			// A button with a null Tag keeps its current visibility.
			var id = (CommandID)button.Tag;
			if (id == null) return;
			button.Visible = IsCommandButtonVisible(id);
		}

		private void SetButtonEnabling(Button button)
		{
			var id = (CommandID)button.Tag;
			if (id == null) return;
			button.Enabled = IsCommandButtonEnabled(id);
		}

		private void DeleteExplorerItem(object sender, EventArgs e)
		{
			var deArM = Model as ArExplorerModel;

			if (deArM?.SelectedItem != null)
				deArM.DeleteItem(deArM.SelectedItem);
		}

		/// <summary>
		/// Clean up any resources being used.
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			toolTip = new System.Windows.Forms.ToolTip(components);
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlatReportExplorer));
			explorer = new StyledTreeView();
			toolbarPanel = new TooltipPanel(toolTip);
			bRemove = new HoverButton();
			bDelete = new HoverButton();
			bEdit = new HoverButton();
			bAdd = new HoverButton();
			bShareDS = new HoverButton();
			bEditSharedDS = new HoverButton();
			toolbarPanel.SuspendLayout();
			SuspendLayout();
			//
			// explorer
			//
			explorer.BackColor = Color.FromArgb(241, 241, 241);
			resources.ApplyResources(explorer, "genericExplorer1");
			explorer.InvertIcon = null;
			explorer.Name = "genericExplorer1";
			explorer.ReApplyColors = null;
			explorer.RightToLeft = RightToLeft;
			//
			// toolbarPanel
			//
			resources.ApplyResources(toolbarPanel, "toolbarPanel");
			toolbarPanel.BackColor = Color.FromArgb(241, 241, 241);
			toolbarPanel.Controls.Add(bDelete);
			toolbarPanel.Controls.Add(bEditSharedDS);
			toolbarPanel.Controls.Add(bShareDS);
			toolbarPanel.Controls.Add(bRemove);
			toolbarPanel.Controls.Add(bEdit);
			toolbarPanel.Controls.Add(bAdd);
			toolbarPanel.Name = "toolbarPanel";
			//
			// bRemove
			//
			bRemove.Active = false;
			bRemove.ActiveColor = Color.Empty;
			bRemove.ActiveFontColor = Color.Empty;
			resources.ApplyResources(bRemove, "bRemove");
			bRemove.FlatAppearance.BorderSize = 0;
			bRemove.HoverColor = Color.Empty;
			bRemove.HoverFontColor = Color.Empty;
			bRemove.IsTextShown = false;
			bRemove.Name = "bRemove";
			bRemove.NonActiveColor = Color.Empty;
			bRemove.NonActiveFontColor = Color.Empty;
			bRemove.UseVisualStyleBackColor = false;
			//
			// bEdit
			//
			bEdit.Active = false;
			bEdit.ActiveColor = Color.Empty;
			bEdit.ActiveFontColor = Color.Empty;
			resources.ApplyResources(bEdit, "bEdit");
			bEdit.FlatAppearance.BorderSize = 0;
			bEdit.HoverColor = Color.Empty;
			bEdit.HoverFontColor = Color.Empty;
			bEdit.IsTextShown = false;
			bEdit.Name = "bEdit";
			bEdit.NonActiveColor = Color.Empty;
			bEdit.NonActiveFontColor = Color.Empty;
			bEdit.UseVisualStyleBackColor = false;
			//
			// bAdd
			//
			bAdd.Active = false;
			bAdd.ActiveColor = Color.Empty;
			bAdd.ActiveFontColor = Color.Empty;
			resources.ApplyResources(bAdd, "bAdd");
			bAdd.FlatAppearance.BorderSize = 0;
			bAdd.HoverColor = Color.Empty;
			bAdd.HoverFontColor = Color.Empty;
			bAdd.IsTextShown = false;
			bAdd.Name = "bAdd";
			bAdd.NonActiveColor = Color.Empty;
			bAdd.NonActiveFontColor = Color.Empty;
			bAdd.UseVisualStyleBackColor = false;
			//
			// bShareDS
			//
			bShareDS.Active = false;
			bShareDS.ActiveColor = Color.Empty;
			bShareDS.ActiveFontColor = Color.Empty;
			resources.ApplyResources(bShareDS, "bShareDS");
			bShareDS.FlatAppearance.BorderSize = 0;
			bShareDS.HoverColor = Color.Empty;
			bShareDS.HoverFontColor = Color.Empty;
			bShareDS.IsTextShown = false;
			bShareDS.Name = "bShareDS";
			bShareDS.NonActiveColor = Color.Empty;
			bShareDS.NonActiveFontColor = Color.Empty;
			bShareDS.UseVisualStyleBackColor = false;
			//
			// bEditSharedDS
			//
			bEditSharedDS.Active = false;
			bEditSharedDS.ActiveColor = Color.Empty;
			bEditSharedDS.ActiveFontColor = Color.Empty;
			resources.ApplyResources(bEditSharedDS, "bEditSharedDS");
			bEditSharedDS.FlatAppearance.BorderSize = 0;
			bEditSharedDS.HoverColor = Color.Empty;
			bEditSharedDS.HoverFontColor = Color.Empty;
			bEditSharedDS.IsTextShown = false;
			bEditSharedDS.Name = "bEditSharedDS";
			bEditSharedDS.NonActiveColor = Color.Empty;
			bEditSharedDS.NonActiveFontColor = Color.Empty;
			bEditSharedDS.UseVisualStyleBackColor = false;
			//
			// bDelete
			//
			bDelete.Active = false;
			bDelete.ActiveColor = Color.Empty;
			bDelete.ActiveFontColor = Color.Empty;
			resources.ApplyResources(bDelete, "bDelete");
			bDelete.FlatAppearance.BorderSize = 0;
			bDelete.HoverColor = Color.Empty;
			bDelete.HoverFontColor = Color.Empty;
			bDelete.IsTextShown = false;
			bDelete.Name = "bDelete";
			bDelete.NonActiveColor = Color.Empty;
			bDelete.NonActiveFontColor = Color.Empty;
			bDelete.UseVisualStyleBackColor = false;
			//
			// this
			//
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			BackColor = Color.FromArgb(241, 241, 241);
			Controls.Add(explorer);
			Controls.Add(toolbarPanel);
			Name = "FlatReportExplorer";
			toolbarPanel.ResumeLayout(false);
			ResumeLayout(false);
		}

		#endregion

	}
}
