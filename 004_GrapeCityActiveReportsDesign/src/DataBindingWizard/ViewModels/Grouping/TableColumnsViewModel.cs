/*
 * Sets up the table-columns step. It creates one TableColumnViewModel per selected field, in the
 * collection's enumeration order, and wraps them in a GroupingsViewModel limited to Move actions.
 * That collection's factory can still build further columns. The step interface sees the same
 * items through an explicit Groupings implementation.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.CamelCaseConverter;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping
{
    internal class TableColumnsViewModel : ActiveModel, WizardManager.IStepWithGroupings
    {
        public GroupingsViewModel<TableColumnViewModel> Groupings { get; }

        IEnumerable<IGroupingViewModel> WizardManager.IStepWithGroupings.Groupings => Groupings?.Items;

        public TableColumnsViewModel(ICollection<ISchemaField> selectedFields, IAlertManager alertManager)
        {
            Groupings = new GroupingsViewModel<TableColumnViewModel>(() => new TableColumnViewModel(selectedFields, alertManager),
                CollectionEditorAction.Move, ConvertFieldsToViewModels(selectedFields, alertManager));
        }

        private IList<TableColumnViewModel> ConvertFieldsToViewModels(ICollection<ISchemaField> selectedFields, IAlertManager alertManager)
        {
            var result = new List<TableColumnViewModel>();
            for (int index = 0; index < selectedFields.Count; index++)
            {
                // ICollection has no indexer, so ElementAt fetches each field by position.
                var selectedField = selectedFields.ElementAt(index);
                var columnViewModel = new TableColumnViewModel(selectedFields, alertManager);
                // Only the header is converted. GroupName and SourceFieldName keep the raw field
                // name, so the base class's name lookup for SourceFieldType finds the field.
                columnViewModel.HeaderText = CamelCaseConverter.Convert(selectedField.Name);
                columnViewModel.GroupName = selectedField.Name;
                columnViewModel.SourceFieldName = selectedField.Name;
                result.Add(columnViewModel);
            }

            return result;
        }
    }
}
