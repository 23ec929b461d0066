/*
 * Declares types nested in the table designer: callbacks for a column added or removed at an index
 * and for a resize that carries the new column widths, the numbered smart panel pages, and an
 * action applied to one row of a row collection.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    public sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridDesigner, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
    {
        public delegate void AddedColumnHandler(int index);
        public delegate void RemovedColumnHandler(int index);
        public delegate void ResizedTableHandler(IList<Length> columnWidths);
        /// <summary>
        /// Each page has a fixed number from 0 to 4, so the values can be used as page positions.
        /// </summary>
        private enum SmartPanelPage
        {
            HomePage = 0,
            TableGroups = 1,
            DetailGroup = 2,
            Filters = 3,
            ActionPage = 4,
        }

        private delegate void RowPatchAction(TableRowCollection rows, int rowIndex);
    }
}
