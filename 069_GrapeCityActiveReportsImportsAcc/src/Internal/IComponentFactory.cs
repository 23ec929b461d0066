/*
 * Creates a component of the requested type T from a name.
 */
namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    internal interface IComponentFactory
    {
        T CreateComponent<T>(string name);
    }
}
