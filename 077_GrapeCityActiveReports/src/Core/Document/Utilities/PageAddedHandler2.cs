/*
 * Declares five callback signatures: the page added and page removed callbacks carry
 * TableCellEventArgs, while the item fetched, cache cleared and view refresh callbacks carry plain
 * EventArgs.
 */
namespace GrapeCity.ActiveReports.Core.Document.Utilities
{
    using System;

    internal delegate void PageAddedHandler2(object sender, TableCellEventArgs e);

    internal delegate void PageRemovedHandler(object sender, TableCellEventArgs e);

    internal delegate void ItemFetchedHandler(object sender, EventArgs e);

    internal delegate void CacheClearedHandler(object sender, EventArgs e);

    internal delegate void ViewRefreshHandler(object sender, EventArgs e);
}
