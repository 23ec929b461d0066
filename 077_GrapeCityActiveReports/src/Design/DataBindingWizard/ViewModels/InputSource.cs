/*
 * Origin of a change, Programmatic or Interactive; Programmatic is the zero default.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.DataSource;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal enum InputSource
    {
        Programmatic,
        Interactive
    }
}
