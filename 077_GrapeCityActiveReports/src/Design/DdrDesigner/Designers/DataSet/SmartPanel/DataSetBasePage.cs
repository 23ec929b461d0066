/*
 * Base for data-set smart-panel pages that share one data set, its designer and an optional
 * message service. The constructor rejects a null data set and gets the designer through
 * DataSetWizard.EnsureDataSetDesigner, throwing if none comes back. It then stacks the page's
 * controls vertically. GetPage lets a page reach sibling pages, such as the fields and parameters
 * pages, in the same wizard step group.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
	internal class DataSetBasePage : DesignerActionPage
	{
		private readonly DataSetDesigner _designer;
		private readonly IDataSet _dataSet;
		private readonly IUserMessageProvider _userMessageProvider;

		protected DataSetBasePage(
			IServiceProvider serviceProvider,
			IDataSet dataSet,
			string pageName)
			: base(serviceProvider, pageName)
		{
			if (dataSet == null)
				throw new ArgumentNullException(nameof(dataSet));

			_dataSet = dataSet;
			_designer = DataSetWizard.EnsureDataSetDesigner(serviceProvider, dataSet);
			if (_designer == null)
				throw new InvalidOperationException("Can't get IDesigner for data set smart panel");

			// The lookup uses as, so UserMessageProvider is null when the service is absent, and
			// subclasses must check it before use.
			_userMessageProvider = serviceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;

			var layoutManager = new StackLayoutManager(this, serviceProvider) { Direction = StackLayoutDirection.Vertical };
			ComponentsToDispose.Add(layoutManager);
		}

		protected DatasetFieldsListPage FieldsPage => GetPage<DatasetFieldsListPage>();

		protected DataSetParametersPage ParametersPage => GetPage<DataSetParametersPage>();

		/// <summary>
		/// Returns the first page of type T among the steps of this page's group, or null if none
		/// matches. Cast throws if any step is not a WizardStep.
		/// </summary>
		private T GetPage<T>() where T : DataSetBasePage
		{
			return Step.Group.Steps
				.Cast<WizardStep>()
				.Select(step => step.Page)
				.FirstOrDefault(page => page is T)
				as T;
		}

		protected DataSetDesigner Designer => _designer;
		protected IDataSet DataSet => _dataSet;
		protected IUserMessageProvider UserMessageProvider => _userMessageProvider;
	}
}
