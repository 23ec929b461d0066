/*
 * Builds the column grouping step with one ColumnGrouping2 per selected field, in field order, and
 * exposes them to WizardManager through IGroupingsProvider. The collection only allows moving
 * items. Any new item comes from a factory that gives it the full list of selected fields.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ColumnGroupingsViewModel: ActiveModel, WizardManager.IGroupingsProvider
    {
        public GroupingCollection<ColumnGrouping2> Groupings { get; }

        IEnumerable<IGroupingItem> WizardManager.IGroupingsProvider.Groupings => Groupings?.Items;

        public ColumnGroupingsViewModel(ICollection<ISchemaField> selectedFields, IAlertManager alertManager)
        {
            Groupings = new GroupingCollection<ColumnGrouping2>(
                () => new ColumnGrouping2(selectedFields, alertManager),
                CollectionEditorAction.Move,
                ConvertFieldsToViewModels(selectedFields, alertManager));
        }

        private IList<ColumnGrouping2> ConvertFieldsToViewModels(ICollection<ISchemaField> selectedFields, IAlertManager alertManager)
        {
            var groupings = new List<ColumnGrouping2>();
            foreach (var field in selectedFields)
            {
                // Header text is the title-cased field name, while the group and source field
                // names are the raw name. This lets each column's field type resolve to its own
                // field.
                groupings.Add(new ColumnGrouping2(selectedFields, alertManager)
                {
                    HeaderText = TitleCaseConverter.Convert(field.Name),
                    GroupName = field.Name,
                    SourceFieldName = field.Name
                });
            }
            return groupings;
        }
    }
}
