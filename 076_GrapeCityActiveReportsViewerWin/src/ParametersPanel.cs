/*
 * Sidebar panel for report parameters. Its visibility, enabled state and title live in
 * ViewerViewModel.Sidebar and its parameters view model, so the panel only forwards them. The
 * constructor sets the resource title, and the property grid shows the panel as
 * "(ParametersPanel)".
 */
using System.ComponentModel;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    [TypeConverter(typeof(LabelStubConverter<ParametersPanel>))]
    [ToolboxItem(false)]
    public sealed class ParametersPanel : SidebarPanel
    {
        internal ParametersPanel(ViewerViewModel viewerViewModel, System.ComponentModel.Component viewer) : base(viewerViewModel, viewer)
        {
            Text = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.ParametersPane_Title;
        }

        protected override bool VisibleRuntime
        {
            get => ViewerViewModel.Sidebar.ParamsPanelVisible;
            set => ViewerViewModel.Sidebar.ParamsPanelVisible = value;
        }

        protected override bool EnabledRuntime
        {
            get => ViewerViewModel.Sidebar.ParamsPanelEnabled;
            set => ViewerViewModel.Sidebar.ParamsPanelEnabled = value;
        }

        public override void Refresh()
        {
            // The base Refresh is not called; only the parameters view model is refreshed.
            ViewerViewModel.Sidebar.ParamsViewModel.Refresh();
        }

        /// <summary>
        /// The default is empty while the constructor assigns the resource title, so the designer
        /// treats that title as changed.
        /// </summary>
        [DefaultValue("")]
        [LocalizedDescription("Desc_ParametersPaneTitle")]
        public override string Text
        {
            get => ViewerViewModel.Sidebar.ParamsViewModel.Text;
            set => ViewerViewModel.Sidebar.ParamsViewModel.Text = value;
        }
    }
}
