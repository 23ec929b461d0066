/*
 * Maps wizard value settings onto TablixValue instances, treating a null setting as an all-default
 * TablixValue. ExpressionValue starts out holding the raw source field name. TablixValuesMap later
 * replaces ExpressionValue on cloned values with a built aggregate expression. The sequence
 * overload converts lazily, item by item, as it is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixWizardGenerators.Converters
{
    internal static class TablixValueConverter
    {
        internal static TablixValue Convert(TablixValueSettingsModel type)
        {
            if (type == null)
            {
                return new TablixValue();
            }

            return new TablixValue()
            {
                AggregateType = type.AggregateType,
                DisplayType = type.DisplayType,
                ExpressionValue = type.SourceFieldName,
                FormatType = type.FormatType
            };
        }

        internal static IEnumerable<TablixValue> Convert(IEnumerable<TablixValueSettingsModel> types)
        {
            for (int i = 0; i < types.Count(); i++)
            {
                yield return Convert(types.ElementAt(i));
            }
        }
    }
}
