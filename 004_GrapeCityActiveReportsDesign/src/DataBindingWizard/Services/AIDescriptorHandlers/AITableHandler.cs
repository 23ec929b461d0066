/*
 * Turns table definitions from the AI data-region builder into table wizard models.
 * CreateTableViewModels builds one model per definition through CreateReportWizardViewModel and
 * yields only the models TableWizardModelValidator accepts; as an iterator, it does this lazily on
 * each enumeration. Building fills in the description, the full source field set, one column per
 * body entry with its format, alignment and summary flags, and one grouping per table group.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TableGroupings;
using ColumnSettings = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.ColumnSettings;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers
{
    /// <summary>
    /// AI table handler.
    /// </summary>
    internal static class AITableHandler
    {
        /// <summary>
        /// Creates the report wizard view models.
        /// </summary>
        /// <param name="tableDefinitions">The table descriptor.</param>
        /// <param name="sourceFields">The source fields.</param>
        /// <returns>Table wizard choose view model.</returns>
        public static IEnumerable<TableWizardModel> CreateTableViewModels(IEnumerable<TableDefinition> tableDefinitions, FieldsSettingsModel sourceFields)
        {
            foreach (var tableDefinition in tableDefinitions)
            {
                var tableWizardModel = CreateReportWizardViewModel(tableDefinition, sourceFields);

                if (TableWizardModelValidator.Validate(tableWizardModel, sourceFields))
                {
                    yield return tableWizardModel;
                }
            }
        }

        private static TableWizardModel CreateReportWizardViewModel(TableDefinition tableAIDefinition, FieldsSettingsModel sourceFields)
        {
            var tableWizardModel = new TableWizardModel();

            tableWizardModel.Description = tableAIDefinition.Description;

            // The whole FieldsSettingsModel is attached, not only the fields the columns use, and
            // the validator receives this same object.
            tableWizardModel.TableFieldsSettings = sourceFields;

            var columnSettings = new List<ColumnSettings>();

            if (tableAIDefinition.Body is not null && tableAIDefinition.Body.Any())
            {
                foreach (var field in tableAIDefinition.Body)
                {
                    // Columns are matched to source fields by exact SourceFieldName. When there is
                    // no match, fieldData is null, so the column keeps its header and flags but
                    // gets a null SourceFieldName and SourceFieldType, and it is still added.
                    var fieldData = sourceFields.Fields.FirstOrDefault(x => x.SourceFieldName == field.Field.FieldName);

                    var columnSetting = new ColumnSettings()
                    {
                        SourceFieldName = fieldData?.SourceFieldName, 
                        SourceFieldType = fieldData?.Type,
                        HeaderText = field.HeaderText,
                        FormatType = FormatTypeMapper.Map(field.FormatType),
                        IncludeAverage = field.IncludeAverage,
                        IncludeCount = field.IncludeCount,
                        IncludeSum = field.IncludeSum,
                        IncludeMax = field.IncludeMax,
                        IncludeMin = field.IncludeMin,
                        AlignmentType = AlignmentTypeMapper.Map(field.AlignmentType)
                    };

                    columnSettings.Add(columnSetting);
                }
            }

            // Columns keep the order of the definition's Body, and an absent or empty Body gives
            // an empty column list.
            var tableColumnsSettings = new ColumnsSettings() { Columns = columnSettings };

            tableWizardModel.TableColumnsSettings = tableColumnsSettings;

            var tableGroupings = new List<TableGroupingSettings>();

            // isRowGroup is not changed below, so every grouping gets a header that repeats and
            // can expand or collapse, and the layout is reported as rows.
            bool isRowGroup = true;

            if (tableAIDefinition.TableGroups is not null && tableAIDefinition.TableGroups.Any())
            {
                foreach (var group in tableAIDefinition.TableGroups)
                {
                    // Each group, whatever its field, also gets a repeating footer and starts on a
                    // new page. A grouping field with no match leaves SourceFieldName null.
                    var tableGrouping = new TableGroupingSettings()
                    {
                        SourceFieldName = sourceFields.Fields.FirstOrDefault(x => x.SourceFieldName == group.Grouping.FieldName)?.SourceFieldName,
                        IncludeGroupFooter = true,
                        IncludeGroupHeader = isRowGroup,
                        RepeatGroupFooter = true,
                        RepeatGroupHeader = isRowGroup,
                        StartGroupOnNewPage = true,
                        ExpandCollapseGroup = isRowGroup,
                    };

                    tableGroupings.Add(tableGrouping);
                }
            }

            // Groupings keep the order of TableGroups; when none are given the list is empty, but
            // IsRowsLayout is still true.
            var groupingSettings = new TableGroupingsSettingsModel()
            {
                IsRowsLayout = isRowGroup,
                TableGroupings = tableGroupings
            };

            tableWizardModel.TableGroupingsSettings = groupingSettings;

            return tableWizardModel;
        }
    }
}
