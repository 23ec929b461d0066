/*
 * Sidebar panel for the interactivity pane. Its visibility, enabled state and title are read from
 * and written to ViewerViewModel.Sidebar, so the panel keeps no copy of them. The constructor sets
 * the resource title, Clear runs the pane's reset-all command, and the property grid shows the
 * panel as "(InteractivityPanel)".
 */
using System.ComponentModel;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    [TypeConverter(typeof(LabelStubConverter<InteractivityPanel>))]
    [ToolboxItem(false)]
    public sealed class InteractivityPanel : SidebarPanel
    {
        internal InteractivityPanel(ViewerViewModel viewerViewModel, System.ComponentModel.Component viewer) : base(viewerViewModel, viewer)
        {
            Text = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.InteractivityPane_Title;
        }

        protected override bool VisibleRuntime
        {
            get => ViewerViewModel.Sidebar.InteractivityPanelVisible;
            set => ViewerViewModel.Sidebar.InteractivityPanelVisible = value;
        }

        protected override bool EnabledRuntime
        {
            get => ViewerViewModel.Sidebar.InteractivityPanelEnabled;
            set => ViewerViewModel.Sidebar.InteractivityPanelEnabled = value;
        }

        public override void Clear()
        {
            ViewerViewModel.Sidebar.InteractivityPane.ResetAllCommand.Execute(null);
        }

        /// <summary>
        /// The default is empty while the constructor assigns the resource title, so the designer
        /// treats any non-empty title as changed.
        /// </summary>
        [DefaultValue("")]
        [LocalizedDescription("Desc_InteractivityPaneTitle")]
        public override string Text
        {
            get => ViewerViewModel.Sidebar.InteractivityPane.Text;
            set => ViewerViewModel.Sidebar.InteractivityPane.Text = value;
        }
    }
}
