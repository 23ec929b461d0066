/*
 * Builds the table's detail section from the wizard settings. It copies the configured columns,
 * then puts one converted column per grouping in front of them, with merging always on. It returns
 * null when neither list has entries, and otherwise hands the combined list to the elements
 * factory.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal;

using System.Collections.Generic;
using System.Linq;
using PageReportModel;

internal static class DetailsBuilder
{
    public static Details Build(
        TableSettingsModel tableWizardSettings,
        PageReportModel.Report report,
        Table table,
        Length initialWidth,
        TableElementsFactory tableElementsFactory)
    {
        var columnsSettings = new List<ColumnSetting>();
        if (tableWizardSettings.TableColumnsSettings?.Columns != null)
        {
            columnsSettings.AddRange(tableWizardSettings.TableColumnsSettings.Columns);
        }

        // Walking the groupings from last to first while inserting at index 0 keeps them in their
        // original order ahead of the columns. For groupings A, B and column X the list becomes A,
        // B, X.
        for (int i = tableWizardSettings.TableGroupingsSettings.TableGroupings.Count() - 1; i >= 0; i--)
        {
            columnsSettings.Insert(0, (ColumnSetting)GroupingColumnConverter.Convert(tableWizardSettings.TableGroupingsSettings.TableGroupings.ElementAt(i), MergePolicy.Always));
        }

        // Null is returned only when there are no columns and no groupings.
        return columnsSettings.Count <= 0 ?
            null :
            tableElementsFactory.CreateTableDetails(table, columnsSettings, report, initialWidth);
    }
}

/// <summary>
/// A column setting that also carries the merge policy given at construction.
/// </summary>
internal sealed class MergePolicyColumn : ColumnSetting
{
    public MergePolicyColumn(MergePolicy mergePolicy)
    {
        MergePolicy = mergePolicy;
    }

    internal MergePolicy MergePolicy { get; }
}
