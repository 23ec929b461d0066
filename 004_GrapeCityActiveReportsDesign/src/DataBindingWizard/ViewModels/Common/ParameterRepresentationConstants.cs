/*
 * Composite format patterns for a parameter name: formatted with "Amount", they give "{Amount}"
 * and "Parameters!Amount.Value".
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common
{
    internal static class ParameterRepresentationConstants
    {
        internal const string UserInterfacePattern = "{{{0}}}";
        internal const string CommonParameterPattern = "Parameters!{0}.Value";
    }
}
