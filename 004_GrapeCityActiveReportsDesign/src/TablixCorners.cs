/*
 * Builds a corner layout from the row-group and column-level counts with CornerRowsLayoutBuilder
 * and sets it on the given tablix.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TablixGenerator.Core;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Builders;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;

internal static class TablixCorners
{
    internal static void AddTablixCorner(Tablix tablix, int rowGroupsCount, int columnsLevelCount, string dataSetName, TablixElementsFactory factory = null)
    {
        // The builder is called through ITablixBuilder<TablixCorner>, so Build returns a
        // TablixCorner; a null factory is passed on as is.
        var tablixCorner = ((ITablixBuilder<TablixCorner>)new CornerRowsLayoutBuilder(dataSetName, rowGroupsCount, columnsLevelCount, factory))
            .Build();
        // Replaces any corner the tablix already had.
        tablix.TablixCorner = tablixCorner;
    }
}
