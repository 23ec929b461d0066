/*
 * Read-only contract: a Count plus IIndexedItem elements fetched by int index.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal interface IIndexedCollection
    {
        IIndexedItem this[int index] { get; }
        int Count { get; }
    }
}
