/*
 * Encoding choices: Default is zero and Quotes is one.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common
{
    internal enum EncodingParameters
    {
        Default = 0,
        Quotes = 1
    }
}
