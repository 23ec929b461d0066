/*
 * Two ways the tablix generator can order groups, Hierarchical or Sequential; Hierarchical is the
 * zero value and so the default.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Model;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups
{
    internal enum TypeOrderGroup
    {
        Hierarchical,
        Sequential
    }
}
