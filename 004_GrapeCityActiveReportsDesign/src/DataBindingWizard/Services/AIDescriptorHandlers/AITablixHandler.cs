/*
 * Turns tablix definitions into TablixWizardModel instances bound to the given source fields, and
 * keeps only those whose values pass TablixValuesValidator. CreateTablixViewModels drives the loop
 * and CreateReportWizardViewModel builds each model. It copies the description and maps each
 * value's aggregate and format through CommonAggregationMapper and FormatTypeMapper. It then
 * resolves the fields of values, column groupings and row groupings by exact name against
 * sourceFields.Fields. Each model gets non-null, possibly empty lists for values and both grouping
 * kinds, kept in the definition's order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TablixDefinition = GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder.TablixDefinition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Tablix;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixGrouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers
{
    internal static class AITablixHandler
    {
        /// <summary>
        /// Runs lazily as an iterator, so no model is built until the result is enumerated. A
        /// mapper's ArgumentException surfaces during enumeration, and enumerating twice builds new
        /// models. A definition whose model fails validation is dropped silently, so the output can
        /// be shorter than the input.
        /// </summary>
        public static IEnumerable<TablixWizardModel> CreateTablixViewModels(IEnumerable<TablixDefinition> tablixDefinitions, FieldsSettingsModel sourceFields)
        {
            foreach (var tablixDef in tablixDefinitions)
            {
                var model = CreateReportWizardViewModel(tablixDef, sourceFields);

                if (TablixValuesValidator.ValidateValuesContent(model, sourceFields))
                {
                    yield return model;
                }
            }
        }

        /// <summary>
        /// The model is given sourceFields as its FieldsSettings, and the same object is used for
        /// every field lookup below.
        /// </summary>
        private static TablixWizardModel CreateReportWizardViewModel(TablixDefinition tablixDefinition, FieldsSettingsModel sourceFields)
        {
            var model = new TablixWizardModel();
            model.Description = tablixDefinition.Description;
            model.FieldsSettings = sourceFields;

            var values = new TablixValuesSettingsModel();
            var valueSettings = new List<TablixValueSettingsModel>();
            // A null or empty value list still leaves ValuesSettings holding an empty list rather
            // than null.
            if (tablixDefinition.TablixValuesSettings != null && tablixDefinition.TablixValuesSettings.Any())
            {
                foreach (var value in tablixDefinition.TablixValuesSettings)
                {
                    // The field match is exact and case-sensitive. A name not found among the
                    // source fields leaves SourceFieldName null, and the entry is still added.
                    var descValueSettings = new TablixValueSettingsModel()
                    {
                        AggregateType = CommonAggregationMapper.Map(value.AggregateType),
                        FormatType = FormatTypeMapper.Map(value.FormatType),
                        SourceFieldName = sourceFields.Fields.FirstOrDefault(x => x.SourceFieldName == value.FieldValue.FieldName)?.SourceFieldName,
                    };
                    valueSettings.Add(descValueSettings);
                }
            }

            values.TablixValuesSettings = valueSettings;
            model.ValuesSettings = values;

            var columnGroupings = new TablixGroupingsSettings();
            var groupings = new List<TablixGroupingSettings>();
            // The block runs if at least one grouping has a field, and the loop then visits only
            // the groupings that have a FieldValue.
            if (tablixDefinition.ColumnGroupingsSettings != null && tablixDefinition.ColumnGroupingsSettings.Count(x => x.FieldValue != null) > 0)
            {
                foreach (var grouing in tablixDefinition.ColumnGroupingsSettings.Where(x => x.FieldValue != null))
                {
                    // As with values, an unmatched name leaves both SourceFieldName and
                    // SourceFieldType null, while IncludeTotalRow is still copied from the
                    // definition.
                    var field = sourceFields.Fields.FirstOrDefault(x => x.SourceFieldName == grouing.FieldValue.FieldName);
                    var descColumnGrouping = new TablixGroupingSettings()
                    {
                        SourceFieldName = field?.SourceFieldName,
                        SourceFieldType = field?.Type,
                        IncludeTotalRow = grouing.IncludeTotal
                    };
                    groupings.Add(descColumnGrouping);
                }
            }
            // Assigned even when nothing was added, so ColumnGroupingsSettings.Groupings is never
            // null.
            columnGroupings.Groupings = groupings;
            model.ColumnGroupingsSettings = columnGroupings;

            var rows = new TablixRowGroupingsSettings();
            var rowGroupings = new List<TablixGroupingSettings>();
            // Same rule as for column groupings: one non-null field enables the loop over the
            // entries that have a field.
            if (tablixDefinition.RowGroupingsSettings != null && tablixDefinition.RowGroupingsSettings.Count(x => x.FieldValue != null) > 0)
            {
                foreach (var grouing in tablixDefinition.RowGroupingsSettings.Where(x => x.FieldValue != null))
                {
                    var field = sourceFields.Fields.FirstOrDefault(x => x.SourceFieldName == grouing.FieldValue.FieldName);

                    var descRowGrouping = new TablixGroupingSettings()
                    {
                        SourceFieldName = field?.SourceFieldName,
                        SourceFieldType = field?.Type,
                        IncludeTotalRow = grouing.IncludeTotal
                    };
                    rowGroupings.Add(descRowGrouping);
                }
            }
            // Row groupings keep the definition's order and the same null handling as column
            // groupings. For example, two row entries whose second names a field absent from
            // sourceFields give two groupings, the second with null name and type.
            rows.Groupings = rowGroupings;
            model.RowGroupingsSettings = rows;

            return model;
        }
    }
}
