/*
 * Fills a Tablix body with its value rows. The row and column group trees returned by TablixGroups
 * go into TablixValuesMap, which yields a grid of TablixValue cells. ValueRowsLayoutBuilder turns
 * that grid into TablixRows, which are appended to the body in order. The builder is returned as
 * an IStylePatch, which is null when the builder does not implement that interface.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Builders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Builders.DesignTimeBuilders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TablixGenerator.Core;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixWizardGenerators.Core
{
    internal class TablixValues
    {
        internal static IStylePatch SetValues(Tablix tablix, GroupValue rowGroupsHierarchy, GroupValue columnGroupsHierarchy, IEnumerable<TablixValue> tablixValues,
            TypeOrderGroup typeOrderGroup, Length rowHeight, TablixElementsFactory factory)
        {

           var valuesMap =  new TablixValuesMap(tablixValues, tablix.Name, rowGroupsHierarchy, columnGroupsHierarchy, typeOrderGroup);
            
            ITablixBuilder<IEnumerable<TablixRow>> valuesLayoutBuilder = new ValueRowsLayoutBuilder(valuesMap.Build(), rowHeight, factory);
            // ToList runs the row builder once, so the loop below indexes a fixed list instead of
            // re-running a lazy sequence.
            var rows = valuesLayoutBuilder.Build().ToList();
            for (int i = 0; i < rows.Count(); i++)
            {
                tablix.TablixBody.TablixRows.Add(rows.ElementAt(i));
            }

            return valuesLayoutBuilder as IStylePatch;
        }
    }
}
