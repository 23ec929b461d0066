/*
 * Subform contract; SubformControl reads the name from the COM sourceObject property.
 */
namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    internal interface ISubformControl : IControl
    {
        string SourceObjectName { get; }
    }
}
