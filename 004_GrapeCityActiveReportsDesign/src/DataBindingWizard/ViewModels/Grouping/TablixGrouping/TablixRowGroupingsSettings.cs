/*
 * Extends the tablix grouping list with a flag for a stepped row-group layout.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixGrouping
{
    internal class TablixRowGroupingsSettings : TablixGroupingsSettings
    {
        internal bool SteppedRowGroups { get; set; }
    }
}
