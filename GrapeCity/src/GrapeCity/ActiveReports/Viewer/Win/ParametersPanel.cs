/*
 * Exposes the report parameters sidebar pane. Its visibility, enabled state, title and refresh all
 * pass straight through to the viewer's sidebar view model, so the panel keeps no state of its
 * own.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.Design;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// A pane for the report parameters.
	/// </summary>
	[TypeConverter(typeof(LabelStubConverter<ParametersPanel>))]
	[ToolboxItem(false)]
	public sealed class ParametersPanel: SidebarPanel
	{
		internal ParametersPanel(ViewerViewModel viewModel, Component control): base(viewModel, control)
		{
			// Text forwards to ParamsViewModel.Text, so this line places the localized title in
			// the view model.
			Text = Properties.Resources.ParametersPane_Title;
		}

		protected override bool VisibleRuntime
		{
			get { return ViewerViewModel.Sidebar.ParamsPanelVisible; }
			set { ViewerViewModel.Sidebar.ParamsPanelVisible = value; }
		}

		protected override bool EnabledRuntime
		{
			get { return ViewerViewModel.Sidebar.ParamsPanelEnabled; }
			set { ViewerViewModel.Sidebar.ParamsPanelEnabled = value; }
		}

		/// <summary>
		/// Force-updates all child parts on this pane.
		/// </summary>
		public override void Refresh()
		{
			// Only the parameters view model is refreshed; base.Refresh is not called.
			ViewerViewModel.Sidebar.ParamsViewModel.Refresh();
		}

		/// <summary>
		/// The window title.
		/// </summary>
		[DefaultValue("")]
		[DescriptionRes("Desc_ParametersPaneTitle")]
		public override string Text
		{
			get { return ViewerViewModel.Sidebar.ParamsViewModel.Text; }
			set { ViewerViewModel.Sidebar.ParamsViewModel.Text = value; }
		}
	}
}
