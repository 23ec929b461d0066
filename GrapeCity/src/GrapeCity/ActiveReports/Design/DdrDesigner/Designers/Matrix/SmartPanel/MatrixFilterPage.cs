/*
 * Filters page for a matrix: passes the matrix report item's site and a default filter property
 * provider to the shared filters page base, under a fixed matrix filters context.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    using System;
    using Services.UI.DesignerActionUI;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    internal sealed class MatrixFilterPage : FiltersPageBase
    {
        public MatrixFilterPage(MatrixDesigner matrixDesigner)
            : base(matrixDesigner.ReportItem.Site, new DefaultFiltersPropertyProvider(matrixDesigner.ReportItem))
        {
        }

        public override Guid UserContext => SmartPanelContexts.MatrixSPFiltersContext;
    }
}
