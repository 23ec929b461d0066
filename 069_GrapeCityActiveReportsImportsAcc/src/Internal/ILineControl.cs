/*
 * Line contract; LineSlant is cast to a boolean from the COM value.
 */
namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    internal interface ILineControl : IControl
    {
        bool LineSlant { get; }
    }
}
