/*
 * Indentable layout container that exposes the controls at its top and its bottom.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
    internal interface ILayoutContainer : ILayoutIndentable
    {
        Control TopControl { get;}

        Control BottomControl { get;}
    }
}
