/*
 * Generic smart-panel type editor for any IComponent type T, built solely by passing the
 * EditFilters report command.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class FiltersUiTypeEditor<T> : SmartPanelUiTypeEditor<T>
        where T : IComponent
    {
        public FiltersUiTypeEditor() : base(ReportCommands.EditFilters) { }
    }
}
