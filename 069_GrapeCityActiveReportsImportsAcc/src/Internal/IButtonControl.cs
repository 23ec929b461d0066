/*
 * Exposes an item name; GenericControl returns the wrapped COM object's runtime type name.
 */
namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    internal interface IButtonControl : IControl
    {
        string AccessItemName { get; }
    }
}
