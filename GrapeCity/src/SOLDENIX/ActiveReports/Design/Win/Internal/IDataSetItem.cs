/*
 * Exposes only the name of a data set, as read-only text.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface IDataSetItem
    {
        string DataSetName { get; }
    }
}
