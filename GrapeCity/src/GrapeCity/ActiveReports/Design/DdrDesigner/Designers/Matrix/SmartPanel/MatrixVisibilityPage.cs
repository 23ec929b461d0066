/*
 * Smart panel page that fills its whole area with a single visibility editor bound to the matrix's
 * Visibility settings, and registers a stack layout manager for disposal.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    internal sealed class MatrixVisibilityPage : MatrixPageBase
    {
        private VisibilityEditor _visibilityEditor;

        public MatrixVisibilityPage(MatrixDesigner designer):base(designer,"Visibility_Panel")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(Matrix.Visibility, Matrix));

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _visibilityEditor.Dock = DockStyle.Fill;
                Controls.Add(_visibilityEditor);
                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
            }
        }

        /// <summary>
        /// Links this page to the matrix visibility smart panel context.
        /// </summary>
        public override Guid UserContext => SmartPanelContexts.MatrixSPVisibilityContext;
    }
}
