using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.Design;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// A pane for searching text in a report.
	/// </summary>
	[TypeConverter(typeof(LabelStubConverter<SearchPanel>))]
	[ToolboxItem(false)]
	public sealed class SearchPanel: SidebarPanel
	{
		internal SearchPanel(ViewerViewModel viewModel, Component control): base(viewModel, control)
		{
			// Text writes into the search pane view model, so the title is stored there and not on
			// the control.
			Text = Properties.Resources.SearchPane_Title;
		}

		/// <summary>
		/// Visible and enabled state are read from and written to the sidebar view model, not kept
		/// on the pane.
		/// </summary>
		protected override bool VisibleRuntime
		{
			get { return ViewerViewModel.Sidebar.SearchPanelVisible; }
			set { ViewerViewModel.Sidebar.SearchPanelVisible = value; }
		}

		protected override bool EnabledRuntime
		{
			get { return ViewerViewModel.Sidebar.SearchPanelEnabled; }
			set { ViewerViewModel.Sidebar.SearchPanelEnabled = value; }
		}

		/// <summary>
		/// Forces the pane to reset the user interface.
		/// </summary>
		public override void Clear()
		{
			// Runs the search pane's Clear command with a null parameter, without checking
			// CanExecute first.
			ViewerViewModel.Sidebar.SearchPane.Clear.Execute(null);
		}

		/// <summary>
		/// The window title.
		/// </summary>
		[DefaultValue("")]
		[DescriptionRes("Desc_SearchPaneTitle")]
		public override string Text
		{
			get { return ViewerViewModel.Sidebar.SearchPane.Text; }
			set { ViewerViewModel.Sidebar.SearchPane.Text = value; }
		}
	}
}
