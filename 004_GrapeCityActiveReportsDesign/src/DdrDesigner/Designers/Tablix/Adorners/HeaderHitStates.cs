/*
 * The Tablix header hit states, with the same names and values as the grid's enum but declared in
 * their own namespace.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Adorners
{
    internal enum HeaderHitStates
    {
        Normal,
        InsertColumn,
        InsertRow,
        Resize,
        Empty
    }
}
