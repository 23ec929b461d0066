using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    /// <summary>
    /// Provides the basic page for the data region navigation smart tag page
    /// </summary>
    internal class TableNavigationPage : TablePageBase
    {
        private DocumentMapLabelAndBookmarkId _navigationEditor;

        /// <summary>
        /// Constructs the page for the designer
        /// </summary>
        /// <param name="designer">DataRegionDesigner</param>
        public TableNavigationPage(TableDesigner designer)
            : base(designer, "Navigation_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates the default layout
        /// </summary>
        private void InitializeComponent()
        {
            _navigationEditor = new DocumentMapLabelAndBookmarkId(ServiceProvider, Table);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _navigationEditor.Dock = DockStyle.Fill;

                Controls.Add(_navigationEditor);
                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
            }
        }

        /// <summary>
        /// Returns the user context of the page
        /// </summary>
        public override Guid UserContext => SmartPanelContexts.TableSPNavigationContext;

    }
}
