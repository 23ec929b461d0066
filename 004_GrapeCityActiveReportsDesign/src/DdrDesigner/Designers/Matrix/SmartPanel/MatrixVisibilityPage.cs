/*
 * Smart-panel page for a matrix that hosts one visibility editor. The editor works on the matrix's
 * Visibility value, wrapped together with the matrix itself.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    internal sealed partial class MatrixVisibilityPage : MatrixPageBase
    {
        public MatrixVisibilityPage(MatrixDesigner rd)
            : base(rd, "Visibility_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs from the constructor after the base has set Matrix, so Matrix.Visibility is read
        /// once, at that moment, when the wrapper is built.
        /// </summary>
        private void InitializeComponent()
        {
            _visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(Matrix.Visibility, Matrix));
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _visibilityEditor.Dock = System.Windows.Forms.DockStyle.Fill;
                Controls.Add(_visibilityEditor);
                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
            }
        }

        public override Guid UserContext => SmartPanelContexts.MatrixSPVisibilityContext;
    }
}
