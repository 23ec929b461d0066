using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;

using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
    /// <summary>
    /// Designer for Matrix object.
    /// </summary>
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    partial class MatrixDesigner: ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
    {
        /// <summary>
        /// The list of grid cells of the Matrix.
        /// </summary>
        private sealed class MatrixCells : ItemListBase
        {
            /// <summary>
            /// Gets the Matrix cell correspondent to the specified Matrix component.
            /// </summary>
            /// <param name="component">The Matrix component</param>
            /// <returns>The Matrix cell.</returns>
            public GridCell GetCell(ReportItem component)
            {
                // Null entries are skipped by the null checks and never match.
                foreach (GridCell cell in this)
                {
                    System.ComponentModel.IComponent designatedItem = (cell != null) ? cell.DesignatedItem : null;
                    // DesignatedItem is preferred. The designer's component is used only when
                    // DesignatedItem is null. The first match wins and null is returned when none
                    // match.
                    if (designatedItem == null)
                    {
                        designatedItem = cell?.Designer?.Component;
                    }

                    if (designatedItem == component)
                    {
                        return cell;
                    }
                }

                return null;
            }
        }
    }
}
