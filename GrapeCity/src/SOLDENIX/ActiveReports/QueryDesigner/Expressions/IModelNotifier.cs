/*
 * Exposes a parameterless event that subscribers receive when the model changes.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal interface IModelNotifier
    {
        event System.Action ModelChanged;
    }
}
