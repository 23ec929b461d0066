/*
 * Data region kinds in the wizard, Table, Tablix and Chart, numbered 0 to 2.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal enum DataRegionType
    {
        Table,
        Tablix,
        Chart
    }
}
