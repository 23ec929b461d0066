/*
 * Describes a text item with bounds that carries a link string and a flag marking hyperlinks.
 */
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal interface ITextLinkItem
    {
        bool IsHyperLink { get; }

        string Link { get; } // or Id (link or hyperlink)

        Rect Bounds { get; }

        string Text { get; }
    }
}
