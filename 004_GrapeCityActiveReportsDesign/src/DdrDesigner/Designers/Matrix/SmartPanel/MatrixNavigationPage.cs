/*
 * Smart-panel page for a matrix that holds one fill-docked editor for the matrix's document map
 * label and bookmark id. The base constructor sets Matrix and ServiceProvider first, so this
 * page's setup can use them.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    internal sealed partial class MatrixNavigationPage : MatrixPageBase
    {
        public MatrixNavigationPage(MatrixDesigner rd)
            : base(rd, "Navigation_Panel")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _navigationEditor = new DocumentMapLabelAndBookmarkId(ServiceProvider, Matrix);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _navigationEditor.Dock = System.Windows.Forms.DockStyle.Fill;
                Controls.Add(_navigationEditor);
                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
            }
        }

        public override Guid UserContext => SmartPanelContexts.MatrixSPNavigationContext;
    }
}
