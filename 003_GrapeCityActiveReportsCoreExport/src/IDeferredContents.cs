// Written for the build: the store of areas whose rendering is deferred (declared in no version of the tree); the
// members its callers use, as DeferredContentStore implements them.
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Elements;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    internal interface IDeferredContents
    {
        IDictionary<int, Dictionary<string, Tuple<ILayoutArea, RenderFlags>>> Content { get; }

        string Add(ILayoutArea layoutArea, RenderFlags renderInfo, int pageNumber);

        int Count(int pageNumber);
    }
}
