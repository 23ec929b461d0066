/*
 * Binds the smart-panel type editor to the EditFilters command for any type argument T that
 * implements IComponent, so one generic class covers every such target type.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class FiltersUiTypeEditor<T> : SmartPanelUiTypeEditor<T> where T : IComponent
    {
        public FiltersUiTypeEditor() : base(DataExplorerCommands.EditFilters) { }
    }
}
