/*
 * Defines the collection-change callback signature and an interface exposing an event of that
 * type.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal delegate void CollectionChangedHandler(object sender, CollectionChangedArgs e);
    internal interface ICollectionNotifier
    {
        event CollectionChangedHandler CollectionChanged;
    }
}
