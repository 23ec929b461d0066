/*
 * Check box contract that adds the bound field, read from ControlSource.
 */
namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    internal interface ICheckBoxControl : IControl
    {
        string ControlSource { get; }
    }
}
