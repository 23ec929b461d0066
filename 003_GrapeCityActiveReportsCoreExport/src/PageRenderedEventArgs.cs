// Written for the build: the event data of HtmlRendering.PageRendered (declared in no version of the tree).
using System;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    public sealed class PageRenderedEventArgs : EventArgs
    {
        public PageRenderedEventArgs(int pageNumber, bool isLast)
        {
            PageNumber = pageNumber;
            IsLast = isLast;
        }

        public int PageNumber { get; }

        public bool IsLast { get; }
    }
}
