/*
 * Holds the wizard's editable list of page datasets and exposes its items to the wizard through
 * the dataset-provider interface. Each new item comes from a factory that hands on the validator,
 * parameter picker, provider name and query-validation settings.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DataSetsViewModel : ActiveModel, WizardModel2.IDataSetsProvider
    {
        IEnumerable<IDataSetInfo> WizardModel2.IDataSetsProvider.DataSets => DataSets?.Items;

        public DataSetCollection2<PageDataSetItem> DataSets { get; }

        public DataSetsViewModel(IDataSetValidator validator,
            Action<Action<ParameterInfo>, string> selectParameterFn,
            string providerName, Func<Query, WizardModel2.QueryValidationSettings> getQueryValidationSettings)
        {
            DataSets = new DataSetCollection2<PageDataSetItem>(
                () => new PageDataSetItem(validator, selectParameterFn, providerName, getQueryValidationSettings));
            // Runs the add command once so the list does not start empty; when AddCommand is null,
            // nothing is added.
            DataSets.AddCommand?.Execute(null);
        }
    }
}
