/*
 * Enums for designer actions: which action lists to take (all, component or service), horizontal
 * and vertical alignment, and whether action lists were added or removed. Only
 * ComponentActionsType is public, and it is hidden from editor completion.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum ComponentActionsType
    {
        All = 0,
        Component = 1,
        Service = 2
    }

    internal enum ComponentAlignment
    {
        General = 0,
        Left = 1,
        Right = 2,
        Center = 3,
        Justify = 4
    }

    internal enum ComponentVerticalAlignment
    {
        Top = 0,
        Middle = 1,
        Bottom = 2
    }

    internal enum DesignerActionListsChangedType
    {
        ActionListsAdded = 0,
        ActionListsRemoved = 1
    }
}
