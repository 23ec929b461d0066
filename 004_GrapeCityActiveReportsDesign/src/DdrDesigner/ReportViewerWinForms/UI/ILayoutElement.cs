/*
 * Measures an element: given the available size, it returns the size the element wants.
 */
using System.Drawing;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface ILayoutElement
    {
        Size GetDesiredSize(Size availableSize);
    }
}
