/*
 * Describes one item on a rendered page: its kind, its text, its float bounds and its layout area.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Viewer.Common.Rdlx;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal interface IPageDataItem
    {
        // text
        PageDataItemTypes Type { get; }

        string GetText();

        RectangleF Bounds { get; }

        ILayoutArea Area { get; }
    }
}
