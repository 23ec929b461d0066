/*
 * Visibility, name and special effect shared by controls and sections.
 */
namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    internal interface IVisibleItem
    {
        bool Visible { get; }

        string Name { get; }

        byte SpecialEffect { get; }
    }
}
