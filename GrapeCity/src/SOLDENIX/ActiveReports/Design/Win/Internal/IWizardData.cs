/*
 * Gives wizard code the data sets and parameters to work with, each as a read-only sequence.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface IWizardData
    {
        IEnumerable<IDataSetItem> DataSets { get; }
        IEnumerable<IParameterViewModel> Parameters { get; }
    }
}
