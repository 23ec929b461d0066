/*
 * Sidebar panel for search. Its visibility, enabled state and title live in
 * ViewerViewModel.Sidebar and its search pane, so the panel only forwards them. The constructor
 * sets the resource title, Clear runs the pane's clear command, and the property grid shows the
 * panel as "(SearchPanel)".
 */
using System.ComponentModel;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    [TypeConverter(typeof(LabelStubConverter<SearchPanel>))]
    [ToolboxItem(false)]
    public sealed class SearchPanel : SidebarPanel
    {
        internal SearchPanel(ViewerViewModel viewerViewModel, System.ComponentModel.Component viewer) : base(viewerViewModel, viewer)
        {
            Text = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.SearchPane_Title;
        }

        protected override bool VisibleRuntime
        {
            get => ViewerViewModel.Sidebar.SearchPanelVisible;
            set => ViewerViewModel.Sidebar.SearchPanelVisible = value;
        }

        protected override bool EnabledRuntime
        {
            get => ViewerViewModel.Sidebar.SearchPanelEnabled;
            set => ViewerViewModel.Sidebar.SearchPanelEnabled = value;
        }

        /// <summary>
        /// The pane's Clear member is cast to the common ICommand interface and executed with a
        /// null parameter.
        /// </summary>
        public override void Clear()
        {
            ((GrapeCity.Viewer.Common.ICommand)ViewerViewModel.Sidebar.SearchPane.Clear).Execute(null);
        }


        [DefaultValue("")]
        [LocalizedDescription("Desc_SearchPaneTitle")]
        public override string Text
        {
            get => ViewerViewModel.Sidebar.SearchPane.Text;
            set => ViewerViewModel.Sidebar.SearchPane.Text = value;
        }
    }
}
