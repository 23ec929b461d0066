/*
 * Creates one value descriptor per tablix value, with both the column name and the parent column
 * name set to the tablix scope name.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixWizardGenerators.Core;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TablixWizardBuilders.Core.TablixValuesBuilders.FlatGroupsBuilders
{
    static internal class FlatValuesBuilder
    {
        private static IEnumerable<ValueDescriptor> CreateFlatValuesMap(IEnumerable<TablixValue> tablixValues, string tablixScopeName)
        {
            // The sequence is produced lazily by yield, so nothing runs until enumeration, and
            // each enumeration builds new descriptor objects.
            for (int i = 0; i < tablixValues.Count(); ++i)
            {
                yield return new ValueDescriptor
                {
                    ColumnName = tablixScopeName,
                    ParentColumnName = tablixScopeName,
                    Value = tablixValues.ElementAt(i),
                };
            }
        }

        public static IEnumerable<ValueDescriptor> Build(IEnumerable<TablixValue> tablixValues, string tablixScopeName)
        {
            return CreateFlatValuesMap(tablixValues, tablixScopeName);
        }
    }
}
