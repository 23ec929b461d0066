/*
 * Shared base for the matrix smart-panel pages. It keeps the matrix designer, the designer's
 * report item and a property provider built from that item, and exposes them to derived pages.
 * Because these fields are set before derived constructor bodies run, derived pages can build
 * their editors from them.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    internal partial class MatrixPageBase : DesignerActionPage
    {
        protected MatrixPageBase(MatrixDesigner rd, string title)
            : this(rd, true, title)
        {
        }

        protected MatrixPageBase(MatrixDesigner rd, bool useLayout, string title)
            : base(rd.Component.Site, title)
        {
            _matrixDesigner = rd;
            _matrix = rd.ReportItem;
            _properties = PropertyItemProvider.Create(_matrix);
            // When useLayout is true, a vertical stack layout manager is attached and added to
            // ComponentsToDispose so it is disposed with the page. The two-argument constructor
            // always passes true.
            if (useLayout)
            {
                StackLayoutManager slm = new StackLayoutManager(this, ServiceProvider);
                slm.Direction = StackLayoutDirection.Vertical;
                ComponentsToDispose.Add(slm);
            }
        }

        public GrapeCity.ActiveReports.PageReportModel.Matrix Matrix => _matrix;

        protected MatrixDesigner MatrixDesigner => _matrixDesigner;

        protected PropertyItemProvider Properties => _properties;
    }
}
