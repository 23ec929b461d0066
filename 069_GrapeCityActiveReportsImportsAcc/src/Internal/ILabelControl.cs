/*
 * Text control contract that adds the label's displayed Caption string.
 */
namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    internal interface ILabelControl : ITextControl
    {
        string Caption { get; }
    }
}
