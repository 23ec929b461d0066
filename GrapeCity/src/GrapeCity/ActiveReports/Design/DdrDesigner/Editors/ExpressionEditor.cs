/*
 * Declares the expression editor control and the values its other part shares: the expression
 * prefix, the bare line feed that the Expression setter converts to the platform newline, and the
 * report designer.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors
{
    internal sealed partial class ExpressionEditor : UserControl
    {
        /// <summary>
        /// An empty Expression resets to this, with the caret placed after it; Replace prepends it.
        /// </summary>
        private const string DefaultExpressionText = "=";
        private const string RichTextBoxNewLine = "\n";

        /// <summary>
        /// Set by the host-based Initialize overloads; the Slicers node is added only when this is
        /// non-null with slicers enabled.
        /// </summary>
        private ReportDesigner _reportDesigner;

    }
}
