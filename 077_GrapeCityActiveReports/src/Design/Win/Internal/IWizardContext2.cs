/*
 * Gives a wizard the data sets and named parameters it can use.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    interface IWizardContext2
    {
        IEnumerable<IDataSetInfo> DataSets { get; }
        IEnumerable<INamedItem> Parameters { get; }
    }
}
