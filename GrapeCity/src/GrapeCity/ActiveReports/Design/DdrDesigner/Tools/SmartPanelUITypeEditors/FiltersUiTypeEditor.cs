/*
 * Filters editor for any component type; its only behavior is passing the edit-filters command to
 * its smart-panel base.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class FiltersUiTypeEditor<T> : SmartPanelUiTypeEditor<T> where T : IComponent
    {
        public FiltersUiTypeEditor() : base(ReportDesignerCommands.EditFilters)
        {
        }
    }
}
