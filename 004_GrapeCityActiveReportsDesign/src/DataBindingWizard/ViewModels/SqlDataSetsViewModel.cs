/*
 * Wizard step holding SQL data sets. Every new entry is a SqlDataSetViewModel that shares the
 * given validator, parameter picker, provider name and validation settings lookup, and the
 * constructor runs the collection's AddCommand once, when present.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Viewer.Common.Model;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal sealed class SqlDataSetsViewModel : ActiveModel, IStepWithDataSets
	{
		/// <summary>
		/// Null when DataSets is null, otherwise its items.
		/// </summary>
		IEnumerable<IDataSetViewModel> IStepWithDataSets.DataSets => DataSets?.Items;

		public DataSetsViewModel<SqlDataSetViewModel> DataSets { get; }
		public SqlDataSetsViewModel(
			IValidator validator, 
			Action<Action<ParameterInfo>, string> selectParameterFn,
			string providerName,
			Func<PageReportModel.Query, QueryValidationSettings> getQueryValidationSettings)
		{
			DataSets = new DataSetsViewModel<SqlDataSetViewModel>(() => new SqlDataSetViewModel(validator, selectParameterFn, providerName, getQueryValidationSettings));
			DataSets.AddCommand?.Execute(null);
		}
	}
}
